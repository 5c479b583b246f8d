/*
 * Writes the panic learn start parameter on the STM node through the set-param base, with a
 * one-byte value of 0xFF; the reply carries an empty result.
 */
using Author.GlobalConf;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v2;

public sealed class ResetAlarmButtonRequestV2 
    : AbstractSetParamRequestV2<ResetAlarmButtonResponseV2, EmptyResult>
{
    private const byte StartResetData = 0xFF;

    public ResetAlarmButtonRequestV2() : base(SERVER_CODE_TYPE.SERVER_STM, PARAM_ID_TYPE.PARAM_ID_PANIC_CFG_LEARN_START)
    {
        // do nothing
    }

    protected override void AddData(ICommandByteArrayBuilder commandByteArrayBuilder)
    {
        // This byte is the only payload added here.
        commandByteArrayBuilder.AddSingleRawByte(StartResetData);
    }
}
