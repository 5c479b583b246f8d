/*
 * Builds a request to the STM node that carries the two-byte key for the panic learn result
 * parameter, followed by a single byte 1, and expects a boolean reply.
 */
using System;
using Author.GlobalConf;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v1;

public sealed class AlarmButtonLearnRequestV1 : AbstractRequestV1<AlarmButtonLearnResponseV1, bool>
{
    public AlarmButtonLearnRequestV1() : base(SERVER_CODE_TYPE.SERVER_STM, COMMAND_CODE_TYPE.COMMAND_UPLOAD_INFO)
    {
        // do nothing
    }

    protected override void AddData(ICommandByteArrayBuilder commandByteArrayBuilder)
    {
        // Key bytes come in host byte order from BitConverter and are not reversed.
        var paramKey = BitConverter.GetBytes((ushort)PARAM_ID_TYPE.PARAM_ID_PANIC_CFG_LEARN_RESULT);

        commandByteArrayBuilder
            .AddRawBytes(paramKey)
            .AddSingleRawByte(1);
    }
}
