/*
 * Requests a file-system read of a given number of bytes from the STM node; the count is the only
 * payload, and the reply is a byte array.
 */
using System;
using Author.GlobalConf;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v2;

public sealed class FReadRequestV2 : AbstractRunCommandRequestV2<FReadResponseV2, byte[], CMD_FS_ID>
{
    private readonly uint bytesToRead;

    public FReadRequestV2(uint bytesToRead) 
        : base(SERVER_CODE_TYPE.SERVER_STM, CMD_GROUP_ID.CMD_GROUP_FS, CMD_FS_ID.CMD_FS_ID_READ)
    {
        this.bytesToRead = bytesToRead;
    }

    protected override void AddData(ICommandByteArrayBuilder commandByteArrayBuilder)
    {
        // we expect a little-endian system so the bytes already are in intended order
        byte[] readCountBytes = BitConverter.GetBytes(bytesToRead);

        // The uint always takes four bytes: a count of 256 goes out as 00 01 00 00.
        commandByteArrayBuilder.AddRawBytes(readCountBytes);
    }
}
