/*
 * Validates a version 1 version reply and hands the payload to a subclass. Parse runs its checks
 * in a fixed order: empty data, the subclass's length rule, the header against the destination
 * chosen for the target with command CMD1, and then the target byte. The first failure comes back
 * as an invalid result with a matching status code and message. Only when every check passes does
 * ParseExact decode the payload. The length check must come before the header and target checks
 * because those index into the data.
 */
using System;
using System.Linq;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.Utils;
using DORNEVAN.Common.Text;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.Utils;

internal abstract class GetVersionReplyParserV1Base<TResult> where TResult: class
{
    /// <summary>
    /// Byte 3 holds the target type, and the version starts at byte 4 of the reply.
    /// </summary>
    protected const Int32 VersionStartIndex = 4;
    protected const Int32 TargetTypeIndex = 3;


    protected abstract ProtocolResult<TResult> ParseExact();
    protected abstract Boolean IsValidHeaderLength { get; }
    protected abstract String InvalidHeaderLengthMessage { get; }

    protected GetVersionReplyParserV1Base(FW_VERSION_TYPE target, ReadOnlyMemory<byte> data)
    {
        Target = target;
        Data = data;
    }

    public FW_VERSION_TYPE Target { get; }

    public ReadOnlyMemory<Byte> Data { get; }

    public ProtocolResult<TResult> Parse()
    {
        var responseData = Data.Span;

        // Empty response data
        if (responseData.IsEmpty)
        {
            return ProtocolResult<TResult>.InvalidResult(
                    ProtocolVersion.v1,
                    ProtocolStatusCode.ErrorEmptyInput,
                    responseData.MakeErrorDescriptionForEmptyMessage()
                );
        }

        // Invalid header bytes count
        if (!IsValidHeaderLength)
        {
            return ProtocolResult<TResult>.InvalidResult(
                    ProtocolVersion.v1,
                    ProtocolStatusCode.ErrorInvalidMessageSize,
                    InvalidHeaderLengthMessage
                );
        }

        var destination = GetVersionDestinationSelector.ClientCodeTypeByTarget(Target);
        var cmdcode = COMMAND_CODE_TYPE.CMD1;

        // Igla's reply header mismatch (source should match destination, destination - current client, command code - CMD1)
        if (!responseData.CheckValidIglaHeader(destination, cmdcode))
        {
            return ProtocolResult<TResult>.InvalidResult(
                    ProtocolVersion.v1, 
                    ProtocolStatusCode.ErrorInvalidHeader,
                    responseData.MakeErrorDescriptionForIglaHeader(destination, cmdcode)
                );
        }

        // Target in response is not defined in [FW_VERSION_TYPE]
        var tgtAsByte = (short)responseData[TargetTypeIndex];
        // The target byte reaches this check widened to short. Enum.IsDefined throws
        // ArgumentException if that type differs from the enum's underlying type, so the cast has
        // to keep matching it.
        if (!Enum.IsDefined(typeof(FW_VERSION_TYPE), tgtAsByte))
        {
            return ProtocolResult<TResult>.InvalidResult(
                    ProtocolVersion.v1, 
                    ProtocolStatusCode.ErrorInvalidData,
                    ZeroString.Format(
                        "Invalid target type in response: unable to convert to [{0}]. " +
                        "Target type from data: [{1}]",
                        nameof(FW_VERSION_TYPE), 
                        tgtAsByte)
                );
        }

        var tgt = (FW_VERSION_TYPE)tgtAsByte;
        // A defined target that differs from the requested one is still rejected as invalid data.
        if (tgt != Target)
        {
            return ProtocolResult<TResult>.InvalidResult(
                    ProtocolVersion.v1, 
                    ProtocolStatusCode.ErrorInvalidData,
                    ZeroString.Format(
                        "Invalid target type in response: required [{0}]; actual [{1}]",
                        Target, tgt)
                );
        }

        return ParseExact();
    }
}


/// <summary>
/// Parses the revision reply for the IGLA target. The reply must be exactly 8 bytes, which leaves
/// bytes 4 to 7, after the header and target bytes, for the date version.
/// </summary>
internal class GetRevisionReplyParserV1: GetVersionReplyParserV1Base<IglaLib.STMFirmwareDateVersion>
{
    public GetRevisionReplyParserV1(ReadOnlyMemory<byte> data): base(
        Author.GlobalConf.FW_VERSION_TYPE.IGLA, data)
    {
    }


    protected override ProtocolResult<IglaLib.STMFirmwareDateVersion> ParseExact()
    {
        // Copies the reply into an array because FromBluetoothData takes a byte array and a start
        // index.
        var bytes = this.Data.ToArray();
        var version = IglaLib.STMFirmwareDateVersion.FromBluetoothData(bytes, VersionStartIndex);
        return ProtocolResult<IglaLib.STMFirmwareDateVersion>.ValidResult(ProtocolVersion.v1, version);
    }

    private const Int32 MessageSizeStmFirmware = 8;

    protected override bool IsValidHeaderLength => this.Data.Length == MessageSizeStmFirmware;
    protected override string InvalidHeaderLengthMessage => this.Data.Span.MakeErrorDescriptionForInvalidMessageLength(MessageSizeStmFirmware);
}
