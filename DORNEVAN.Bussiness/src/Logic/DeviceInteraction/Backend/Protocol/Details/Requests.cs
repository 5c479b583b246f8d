using System.Diagnostics.CodeAnalysis;

using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Details
{	
	/// <summary>
	/// These values are explicit, so they must not be renumbered.
	/// </summary>
	public enum AlarmButtonLearnStatus
	{
		SuccessfullyDone = 0x01,
		InvalidStatus = 0x03,
	}

	/// <summary>
	/// The ignore-mode requests send these values as the last payload byte, so the numbers are on
	/// the wire.
	/// </summary>
	enum IgnoreModeStartInput : byte
	{
		RequireStatus = 0,    // return status and timeout to start ignore mode
		RequireActivation = 1,    // switch on an ignore mode
		RequireDeactivation = 2,    // switch off
	}
	public enum IgnoreModeStartStatus : byte
	{
		InvalidState = 0,    // ignore mode can only be changed when system is disabled!
		ActivationDone = 1,    // can be returned only by request for IgnoreModeRequireActivation
		DeactivationDone = 2,    // can be returned only by request for IgnoreModeRequireDeactivation
	}

	public enum FOpenMode
	{
		WriteBinary,
		ReadBinary,
	}

	/// <summary>
	/// An input selector with explicit byte values.
	/// </summary>
	public enum ClearIgnoreListInput : byte
	{
		InvalidState = 0,    // can only be started when system is disabled!
		RequireClearList = 1,
	}

	/// <summary>
	/// A result with explicit byte values.
	/// </summary>
	public enum ClearIgnoreListStatus : byte
	{
		NotUsed = 0,
		ClearListDone = 1,
	}
}
