/*
 * Sets up the CRCResponseV1 base with the MODEM_WRITE_CRC command code and adds nothing else.
 */
using Author;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1
{
    public sealed class WriteCRCResponseV1 : CRCResponseV1
    {
        public WriteCRCResponseV1() : base(GlobalConf.COMMAND_CODE_TYPE.MODEM_WRITE_CRC)
        {
        }
    }
}
