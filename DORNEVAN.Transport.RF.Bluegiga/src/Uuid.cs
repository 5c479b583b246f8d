using System;
using System.Runtime.CompilerServices;
using JALTENIX.Peripheral.BLE;

namespace DORNEVAN.Transport.RF.Bluegiga
{
    internal static class Uuid
    {
        /// <summary>
        /// Builds a stable Guid from a device address, so one address always gives the same ID.
        /// </summary>
        public static Guid FromBLEAddress(in RFDeviceAddress input)
        {
            // Reads the address as 8 raw bytes, which needs RFDeviceAddress to be at least 8 bytes
            // long.
            ref var asUINT64 = ref Unsafe.As<RFDeviceAddress, ulong>(ref Unsafe.AsRef(in input));
            uint inLow = (uint)(asUINT64 & 0xFFFFFFFFu);
            // The high 32 bits fill the two 16-bit fields below; the remaining 8 bytes are fixed.
            uint inHigh = (uint)((asUINT64 >> 0x20) & 0xFFFFFFFFu);

            return new Guid(
                inLow,  // "time low" UInt32
                unchecked((ushort)inHigh),  // "time mid" UInt16
                unchecked((ushort)(inHigh >> 0x10)),  // "time and version" UInt16
                0x36,  // UInt8
                0x98,  // UInt8
                0x00,  // UInt8
                0x00,  // UInt8
                0x00,  // UInt8
                0x00,  // UInt8
                0x82,  // UInt8
                0x00   // UInt8
            );
        }
    }
}
