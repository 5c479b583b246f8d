/*
 * V1 start of the STM learn process: sends the two-byte key of the panic learn command parameter
 * followed by byte 1, and expects a start result that wraps an IgnoreModeStartStatus.
 */
using System;
using Author.GlobalConf;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Details;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v1;

// this is not public for security consideration
internal sealed class IgnoreModeStartRequestV1 : AbstractRequestV1<
    IgnoreModeStartResponseV1, IgnoreModeStartResult<IgnoreModeStartStatus>>
{
    public IgnoreModeStartRequestV1() 
        : base(SERVER_CODE_TYPE.SERVER_STM, COMMAND_CODE_TYPE.COMMAND_UPLOAD_INFO)
    {
        // do nothing
    }

    protected override void AddData(ICommandByteArrayBuilder commandByteArrayBuilder)
    {
        // Key bytes stay in host order; they are not reversed as in the generic event request.
        var paramKey = BitConverter.GetBytes((ushort) (PARAM_ID_TYPE.PARAM_ID_PANIC_CFG_LEARN_CMD));

        commandByteArrayBuilder
            .AddRawBytes(paramKey)
            .AddSingleRawByte(1);
    }
}
