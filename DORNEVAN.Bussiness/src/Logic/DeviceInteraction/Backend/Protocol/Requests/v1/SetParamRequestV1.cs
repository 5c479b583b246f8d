using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses;

using System.Collections.Generic;
using System.Linq;
using static Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v1
{
    /// <summary>
    /// Builds the v1 request that sets a parameter on a node chosen by the caller. It uses the same
    /// command code as ResetAlarmButtonRequestV1.
    /// </summary>
    public sealed class SetParamRequestV1 : AbstractRequestV1<Responses.v1.SetParamResponseV1, GetSetParamResult>
    {
        public PARAM_ID_TYPE ParamId { get; }
        public IEnumerable<byte> ParamData { get; }

        public SetParamRequestV1(SERVER_CODE_TYPE node, PARAM_ID_TYPE paramId, IEnumerable<byte> paramData) : base(node, COMMAND_CODE_TYPE.CT_COM_TO_NRF_DEVICE_SET_ALARM_NEW)
        {
            ParamId = paramId;
            ParamData = paramData;
        }

        protected override void AddData(ICommandByteArrayBuilder commandByteArrayBuilder)
        {
            // Null or empty data writes only the parameter id. Any() and AddRawBytes each
            // enumerate ParamData, so a lazy sequence runs twice. For example, data {0x01, 0x02}
            // writes the id followed by those two bytes.
            bool hasParamData = ParamData != null && ParamData.Any();

            commandByteArrayBuilder.AddParamId(ParamId);

            if (hasParamData)
            {
                commandByteArrayBuilder.AddRawBytes(ParamData);
            }
        }
    }
}
