/*
 * Sends the STM node a parameter key built from a fixed numeric id, followed by a single byte 1,
 * and expects a boolean reply.
 */
using System;
using Author.GlobalConf;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v1;

public sealed class ClearIgnoreListRequestV1 : AbstractRequestV1<ClearIgnoreListResponseV1, bool>
{
    /// <summary>
    /// Used as a raw number rather than a PARAM_ID_TYPE member; it becomes two bytes in host order.
    /// </summary>
    private const ushort ClearIgnoreListParamId = 4452;

    public ClearIgnoreListRequestV1() : base(SERVER_CODE_TYPE.SERVER_STM, COMMAND_CODE_TYPE.COMMAND_UPLOAD_INFO)
    {
        // do nothing
    }

    protected override void AddData(ICommandByteArrayBuilder commandByteArrayBuilder)
    {
        var paramKey = BitConverter.GetBytes(ClearIgnoreListParamId);

        commandByteArrayBuilder
            .AddRawBytes(paramKey)
            .AddSingleRawByte(1);
    }
}
