/*
 * Distinguishes CAN data frames from remote frames, using a uint-backed value of 0 or 1.
 */
using DORNEVAN.Transport.Can.Internal.Utils;
using DORNEVAN.Transport.Can.CanProg.IWM;
using Author.GlobalConf;

namespace DORNEVAN.Transport.Can.CanProg.Internal
{
    internal enum CanFrameType : uint
    {
        DataFrame = 0,
        RemoteFrame = 1
    }

}
