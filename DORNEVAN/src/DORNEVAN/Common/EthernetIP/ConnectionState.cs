/*
 * Names the states a connection can be in and sorts some of them into connected and disconnected
 * sets through extension methods.
 */
using System.Runtime.CompilerServices;
using DORNEVAN.Common.EthernetIP;

namespace DORNEVAN.Common.EthernetIP
{
    public enum ConnectionState
    {
        /// <summary>
        /// First member, so it is zero and is the value of a default ConnectionState.
        /// </summary>
        None,
        Opening,
        SessionRegistering,
        SessionRegistered,
        HandshakingWithController,
        Connected,
        Closing,
        Aborting,
        Closed,
        Crashed
    }
}

namespace DORNEVAN.Common
{
    public static class ConnectionStateExtensions
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsConnected(this ConnectionState self)
        {
            return self is
                ConnectionState.HandshakingWithController or
                ConnectionState.Connected;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsDisconnected(this ConnectionState self)
        {
            // Closing falls in neither set, nor do None, Opening and the two session stages, so
            // both checks can be false at once.
            return self is
                ConnectionState.Aborting or
                ConnectionState.Closed or
                ConnectionState.Crashed;
        }
    }
}
