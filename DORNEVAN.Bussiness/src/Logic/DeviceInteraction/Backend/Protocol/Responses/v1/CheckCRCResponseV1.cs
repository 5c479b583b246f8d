/*
 * Binds the shared CRC reply parser to the check-CRC command header.
 */
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1
{
    public class CheckCRCResponseV1 : CRCResponseV1 
    {
        public CheckCRCResponseV1() : base(COMMAND_CODE_TYPE.CMD_CODE_CHECKCRC)
        {
        }
    }
}
