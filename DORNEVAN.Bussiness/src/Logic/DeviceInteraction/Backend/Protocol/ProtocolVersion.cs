/*
 * The two protocol versions, v1 and v2.
 */
using HexLib;


namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol
{
    public enum ProtocolVersion
    {
        v1,
        v2
    }
}
