using System.Runtime.CompilerServices;

namespace DORNEVAN.Driver.ComPort
{
    /// <summary>
    ///     Describes the data exchange of a port
    /// </summary>
    public class CommunicationDescription
    {
        /// <summary>
        /// The default uses packet size 0, which means no packet splitting.
        /// </summary>
        private readonly static CommunicationDescription instance = new(0);
        private readonly int packetSize;
        /// <summary>
        ///     Exchange packet size
        /// </summary>
        public int PacketSize
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)] get => packetSize;
        }
        
        /// <summary>
        ///     Default instance
        /// </summary>
        public static CommunicationDescription Default
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)] get => instance;
        }

        /// <summary>
        ///     Create a new instance
        /// </summary>
        /// <param name="packetSize">Exchange packet size</param>
        public CommunicationDescription(int packetSize)
        {
            // Zero or negative values turn off packet-sized reads in CommSerialPort.
            this.packetSize = packetSize;
        }
    }
}
