/*
 * Declares the error codes that the parser passes to pending commands, and the Normal, Silent and
 * Unknown modes sent with speed requests.
 */
using System.Runtime.CompilerServices;
using DORNEVAN.Common.Buffers;
using DORNEVAN.Common.Utils;
using Author.GlobalConf;

namespace DORNEVAN.Transport.Can.CanProg.Internal
{

    internal enum ErrorStatus
    {
        Mode = 0,
        Send = 1,
        BufferRx = 2,
        BufferTx = 3,
        Speed = 4,
        Filter = 5,
        Cmd = 6,
        Unkown = 7,
    }

    internal enum DirectStatus
    {
        Normal = 0,
        Silent = 1,
        Unknown = 2,
    }

}
