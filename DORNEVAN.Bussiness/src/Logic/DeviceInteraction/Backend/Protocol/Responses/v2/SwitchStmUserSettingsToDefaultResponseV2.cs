/*
 * Parses the reply to the STM restore-factory command and returns its status byte unchanged. It
 * checks empty input, size and header first, and any failure becomes an invalid v2 result. Unlike
 * the NRF version, it does not reduce the status to a flag.
 */
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2;

using Author.GlobalConf;

using IglaLibAF.Gen.v2.Responses.Codes.rw.b_180.l_2.g_3.i_3;

public sealed class SwitchStmUserSettingsToDefaultResponseV2 : IProtocolResponse<CMD_STATUS>
{
    private const CLIENT_CODE_TYPE Client = CLIENT_CODE_TYPE.CMD_CLIENT_AGENT;
    private const COMMAND_CODE_TYPE Command = COMMAND_CODE_TYPE.CMD_WRITE_RESTORE;
    private const CMD_GROUP_ID Group = CMD_GROUP_ID.CMD_GROUP_STM_ID;
    private const CMD_STM_ID Id = CMD_STM_ID.CMD_STM_ID_RESTORE_FACTORY;
    /// <summary>
    /// The body is one status code, sized by the underlying type of the status enum.
    /// </summary>
    private const int AdditionalDataLength = sizeof(CMD_STATUS);

    /// <inheritdoc cref="IProtocolResponse{T}"/>
    public ProtocolResult<CMD_STATUS> FromByteArray(byte[] input)
    {
        // EmptyInput
        ReadOnlySpan<byte> data = input;
        if (data.IsEmpty)
        {
            return ProtocolResult<CMD_STATUS>.InvalidResult(
                ProtocolVersion.v2,
                ProtocolStatusCode.ErrorEmptyInput,
                data.MakeErrorDescriptionForEmptyMessage());
        }

        // ErrorInvalidMessageSize
        if (!data.CheckForDataLengthIglaX(AdditionalDataLength))
        {
            return ProtocolResult<CMD_STATUS>.InvalidResult(
                ProtocolVersion.v2,
                ProtocolStatusCode.ErrorInvalidMessageSize,
                data.MakeErrorForDataLengthIglaX(AdditionalDataLength));
        }

        // ErrorInvalidHeader
        if (!data.CheckValidIglaXHeader(Client, Command, Group, Id))
        {
            return ProtocolResult<CMD_STATUS>.InvalidResult(
                ProtocolVersion.v2,
                ProtocolStatusCode.ErrorInvalidHeader,
                data.MakeErrorDescriptionForIglaXHeader(Client, Command, Group, Id));
        }

        // Parse
        var body = data.SkipIglaXHeader();
        // Only the first byte after the header is used; the caller interprets the status.
        var status = (CMD_STATUS)body[0];
        return ProtocolResult<CMD_STATUS>.ValidResult(ProtocolVersion.v2, status);
    }
}
