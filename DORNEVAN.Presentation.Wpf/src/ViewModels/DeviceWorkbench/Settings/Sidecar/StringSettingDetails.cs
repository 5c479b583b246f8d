/*
 * Provides three shared string details, one for each byte-array string converter: zero-terminated,
 * plain and default. The constructor is private, so the static Create methods are the only source.
 * Each method returns the same instance on every call.
 */
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar.SettingConverters;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar
{
	public class StringSettingDetails : BaseSettingDetails
	{
		/// <summary>
		/// These instances are static and shared by every setting that uses them; their Type and
		/// Converter are read-only, so sharing exposes no changing state.
		/// </summary>
		private static readonly StringSettingDetails zeroTerminatedStringSettingDetails = new StringSettingDetails(ByteArrayZeroTerminatedStringConverter.Default);
		private static readonly StringSettingDetails plainStringSettingDetails = new StringSettingDetails(ByteArrayPlainStringConverter.Default);
		private static readonly StringSettingDetails stringSettingDetails = new StringSettingDetails(ByteArrayStringConverter.Default);

		private StringSettingDetails(ISettingsHelperConverter converter) : base(PresentAsDataType.String, converter)
		{
		}

		public static StringSettingDetails CreateZeroTerminate()
		{
			return zeroTerminatedStringSettingDetails;
		}

		public static StringSettingDetails CreatePlain()
		{
			return plainStringSettingDetails;

		}
		public static StringSettingDetails Create()
		{
			return stringSettingDetails;
		}
	}
}
