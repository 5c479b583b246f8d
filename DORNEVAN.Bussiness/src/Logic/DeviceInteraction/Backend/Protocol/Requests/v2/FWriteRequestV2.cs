/*
 * Sends a file-system write to the STM node; the caller's byte array is the payload, and the reply
 * is an int.
 */
using Author.GlobalConf;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v2;

public sealed class FWriteRequestV2 : AbstractRunCommandRequestV2<FWriteResponseV2, int, CMD_FS_ID>
{
    private readonly byte[] data;

    public FWriteRequestV2(byte[] data) 
        : base(SERVER_CODE_TYPE.SERVER_STM, CMD_GROUP_ID.CMD_GROUP_FS, CMD_FS_ID.CMD_FS_ID_WRITE)
    {
        this.data = data;
    }

    protected override void AddData(ICommandByteArrayBuilder commandByteArrayBuilder)
    {
        // No length field is added here; the bytes follow the header unchanged.
        commandByteArrayBuilder.AddRawBytes(data);
    }
}
