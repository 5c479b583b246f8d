/*
 * Parses the reply to the NRF restore-factory command into a success flag. It validates empty
 * input, size and header in turn, then reads one status byte. "Updated" and "no update needed"
 * both count as success.
 */
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2;

using Author.GlobalConf;

using IglaLibAF.Gen.v2.Responses.Codes.rw.b_180.l_2.g_2.i_6;

public sealed class SwitchNRFUserSettingsToDefaultResponseV2 : IProtocolResponse<bool>
{
    private const CLIENT_CODE_TYPE Client = CLIENT_CODE_TYPE.CMD_CLIENT_NRF;
    private const COMMAND_CODE_TYPE Command = COMMAND_CODE_TYPE.CMD_WRITE_RESTORE;
    private const CMD_GROUP_ID Group = CMD_GROUP_ID.CMD_GROUP_NRF_ID;
    private const CMD_NRF_ID Id = CMD_NRF_ID.CMD_NRF_ID_RESTORE_FACTORY;
    /// <summary>
    /// The NRF reply body holds a status code, so its length is sized by the status enum.
    /// </summary>
    private const int AdditionalDataLength = sizeof(CMD_STATUS);

    /// <inheritdoc cref="IProtocolResponse{T}"/>
    public ProtocolResult<bool> FromByteArray(byte[] input)
    {
        // EmptyInput
        ReadOnlySpan<byte> data = input;
        if (data.IsEmpty)
        {
            return ProtocolResult<bool>.InvalidResult(
                ProtocolVersion.v2,
                ProtocolStatusCode.ErrorEmptyInput,
                data.MakeErrorDescriptionForEmptyMessage());
        }

        // ErrorInvalidMessageSize
        if (!data.CheckForDataLengthIglaX(AdditionalDataLength))
        {
            return ProtocolResult<bool>.InvalidResult(
                ProtocolVersion.v2,
                ProtocolStatusCode.ErrorInvalidMessageSize,
                data.MakeErrorForDataLengthIglaX(AdditionalDataLength));
        }

        // ErrorInvalidHeader
        if (!data.CheckValidIglaXHeader(Client, Command, Group, Id))
        {
            return ProtocolResult<bool>.InvalidResult(
                ProtocolVersion.v2,
                ProtocolStatusCode.ErrorInvalidHeader,
                data.MakeErrorDescriptionForIglaXHeader(Client, Command, Group, Id));
        }

        // Parse
        var body = data.SkipIglaXHeader();
        // A status that fails to match below still gives a valid result, just with false.
        var status = (CMD_STATUS)body[0];
        // False here means the device replied but reported some other status. An invalid result
        // means the reply itself could not be parsed.
        var isSuccessful = status is CMD_STATUS.CMD_STATUS_UPDATE_SUCCESSFUL or CMD_STATUS.CMD_STATUS_NO_NEED_UPDATE;
        return ProtocolResult<bool>.ValidResult(ProtocolVersion.v2, isSuccessful);
    }
}
