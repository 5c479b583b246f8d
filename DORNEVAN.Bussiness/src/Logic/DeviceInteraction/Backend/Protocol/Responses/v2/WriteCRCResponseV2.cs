/*
 * Parses the reply to a boot CRC write and reports whether the device's checksum equals the one
 * given to the constructor. After the empty, size and header checks, fields are read from fixed
 * offsets in the body. A mismatch gives a valid result of false, not an error.
 */
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2;

using System.Buffers.Binary;

using Author.GlobalConf;

using GlobalConf.Core;

using IglaLibAF.Gen.v2.Responses.Codes.rw.b_180.l_2.g_8.i_1;

public sealed class WriteCRCResponseV2 : IProtocolResponse<bool>
{
    private const CLIENT_CODE_TYPE Client = CLIENT_CODE_TYPE.CMD_CLIENT_AGENT;
    private const COMMAND_CODE_TYPE Command = COMMAND_CODE_TYPE.CMD_WRITE_RESTORE;
    private const CMD_GROUP_ID Group = CMD_GROUP_ID.CMD_GROUP_BOOT;
    private const CMD_BOOT_ID Id = CMD_BOOT_ID.CMD_BOOT_ID_WRITE_CRC_R;
    /// <summary>
    /// 4 + 4 + 1 + 2 = 11 body bytes: two 32-bit values, one byte, then a 16-bit checksum.
    /// </summary>
    private const int AdditionalDataLength = sizeof(uint) + sizeof(uint) + sizeof(byte) + sizeof(ushort);

    private uint begin;
    private uint end;
    /// <summary>
    /// The expected checksum that the reply is compared against.
    /// </summary>
    private ushort crc;

    public WriteCRCResponseV2(uint begin, uint end, ushort crc)
    {
        this.begin = begin;
        this.end = end;
        this.crc = crc;
    }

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

        var body = data.SkipIglaXHeader();
        // The 32-bit fields are little-endian, at body offsets 0 and 4.
        var receivedBegin = BinaryPrimitives.ReadUInt32LittleEndian(body.Slice(0, 4));
        var receivedEnd = BinaryPrimitives.ReadUInt32LittleEndian(body.Slice(4, 4));
        // Offset 9 steps over 4 + 4 + 1 bytes. For example, bytes 0x34 then 0x12 at offsets 9 and
        // 10 read as 0x1234.
        var crc = BinaryPrimitives.ReadUInt16LittleEndian(body.Slice(9, 2));
        // Comparing only the checksum makes the boolean result depend on these two bytes alone.
        var crcIsEqual = this.crc == crc;
        return ProtocolResult<bool>.ValidResult(ProtocolVersion.v2, crcIsEqual);
    }
}
