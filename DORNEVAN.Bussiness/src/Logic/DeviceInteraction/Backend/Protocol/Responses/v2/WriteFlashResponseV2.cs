/*
 * Validates the reply to a boot flash write and, on success, returns a fixed value of 0. It
 * expects the same client, command, group and id as the CRC reply. It differs only in requiring a
 * body two bytes shorter, with no checksum field.
 */
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2;

using Author.GlobalConf;

using GlobalConf.Core;

using IglaLibAF.Gen.v2.Responses.Codes.rw.b_180.l_2.g_8.i_1;

public sealed class WriteFlashResponseV2 : IProtocolResponse<ushort>
{
    private const CLIENT_CODE_TYPE Client = CLIENT_CODE_TYPE.CMD_CLIENT_AGENT;
    private const COMMAND_CODE_TYPE Command = COMMAND_CODE_TYPE.CMD_WRITE_RESTORE;
    private const CMD_GROUP_ID Group = CMD_GROUP_ID.CMD_GROUP_BOOT;
    /// <summary>
    /// This is the same header id WriteCRCResponseV2 uses, so the two replies are told apart only
    /// by expected length.
    /// </summary>
    private const CMD_BOOT_ID Id = CMD_BOOT_ID.CMD_BOOT_ID_WRITE_CRC_R;
    /// <summary>
    /// 4 + 4 + 1 = 9 body bytes.
    /// </summary>
    private const int AdditionalDataLength = sizeof(uint) + sizeof(uint) + sizeof(byte);

    /// <inheritdoc cref="IProtocolResponse{T}"/>
    public ProtocolResult<ushort> FromByteArray(byte[] input)
    {
        // EmptyInput
        ReadOnlySpan<byte> data = input;
        if (data.IsEmpty)
        {
            return ProtocolResult<ushort>.InvalidResult(
                ProtocolVersion.v2,
                ProtocolStatusCode.ErrorEmptyInput,
                data.MakeErrorDescriptionForEmptyMessage());
        }

        // ErrorInvalidMessageSize
        if (!data.CheckForDataLengthIglaX(AdditionalDataLength))
        {
            return ProtocolResult<ushort>.InvalidResult(
                ProtocolVersion.v2,
                ProtocolStatusCode.ErrorInvalidMessageSize,
                data.MakeErrorForDataLengthIglaX(AdditionalDataLength));
        }

        // ErrorInvalidHeader
        if (!data.CheckValidIglaXHeader(Client, Command, Group, Id))
        {
            return ProtocolResult<ushort>.InvalidResult(
                ProtocolVersion.v2,
                ProtocolStatusCode.ErrorInvalidHeader,
                data.MakeErrorDescriptionForIglaXHeader(Client, Command, Group, Id));
        }

        var body = data.SkipIglaXHeader();
        // The value returned on success is 0 whatever the body holds; only the length and header
        // checks look at the content.
        return ProtocolResult<ushort>.ValidResult(ProtocolVersion.v2, 0);
    }
}
