/*
 * Decodes a system info reply into SystemInfoStatus by viewing its first byte as SystemInfoStruct,
 * a wrapper that splits one byte into four two-bit fields. The parser checks the application field
 * first, so a byte that reports both a running application and a bootloader yields Application.
 * The bootloader field is consulted only when the application field is not 1. SystemInfoStruct
 * keeps no state beyond its single byte, and each setter rewrites only its own two bits.
 */
using DORNEVAN.Common;
using Author.GlobalConf;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20
{
    [StructLayout(LayoutKind.Auto)]
    internal readonly struct SystemInfoParser20 : IUserDataProcessor<SystemInfoStatus>
    {
        public Result<SystemInfoStatus> Execute(ReadOnlySpan<byte> bytes)
        {
            if (bytes.Length < sizeof(CMD_STATUS))
                return new InvalidOperationException($"Insufficient length [{bytes.Length}] for system info response; awaiting [{sizeof(CMD_STATUS)}]");

            // SystemInfoStruct holds a single byte, so this views the first byte of the reply in
            // place.
            ref var cmdReference = ref Unsafe.As<byte, SystemInfoStruct>(ref MemoryMarshal.GetReference(bytes));

            var boot = (TRG)cmdReference.BootloaderStatus;

            // For example, 0b_0000_0100 has ApplicationStatus 1 and returns Application whatever
            // the low two bits are. With ApplicationStatus other than 1, the low two bits are cast
            // to TRG and must equal TRG_TRUE, or the reply is rejected.
            if (cmdReference.ApplicationStatus == 1)
                return SystemInfoStatus.Application;

            if (boot == TRG.TRG_TRUE)
                return SystemInfoStatus.Bootloader;

            return new InvalidOperationException("Invalid status for application or/and bootloader");
        }
    }

    /// <summary>
    /// Wraps one byte as four two-bit fields, lowest bits first: BootloaderStatus in bits 0-1,
    /// ApplicationStatus in bits 2-3, then Reserved0 in bits 4-5 and Reserved1 in bits 6-7.
    /// </summary>
    internal struct SystemInfoStruct
    {
        private byte value;

        /// <summary>
        /// These shift and mask constants match the literals written in the properties below, but
        /// the properties use the literals directly, so changing a constant alone does not change
        /// any property.
        /// </summary>
        private const int BootloaderStatusShift = 0;
        private const byte BootloaderStatusMask = 0b_0000_0011;
        private const int ApplicationStatusShift = 2;
        private const byte ApplicationStatusMask = 0b_0000_1100;
        private const int Reserved0Shift = 4;
        private const byte Reserved0Mask = 0b_0011_0000;
        private const int Reserved1Shift = 6;
        private const byte Reserved1Mask = 0b_1100_0000;

        public SystemInfoStruct(byte value)
        {
            this.value = value;
        }

        public byte Value
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
            get => value;
        }

        public byte BootloaderStatus
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
            get => (byte)(value & 0b_0000_0011);
            [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
            set => this.value = (byte)((this.value & ~0b_0000_0011) | (value & 0b_0000_0011));
        }

        public byte ApplicationStatus
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
            get => (byte)((value & 0b_0000_1100) >> 2);
            [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
            set => this.value = (byte)((this.value & ~0b_0000_1100) | ((value << 2) & 0b_0000_1100));
        }

        public byte Reserved0
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
            get => (byte)((value & 0b_0011_0000) >> 4);
            [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
            set => this.value = (byte)((this.value & ~0b_0011_0000) | ((value << 4) & 0b_0011_0000));           
        }

        public byte Reserved1
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
            get => (byte)((value & 0b_1100_0000) >> 6);
            [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
            set => this.value = (byte)((this.value & ~0b_1100_0000) | ((value << 6) & 0b_1100_0000));
        }

        /// <summary>
        /// Every member has the value 2, the width in bits of the field it names, so the four
        /// members compare equal to each other.
        /// </summary>
        private enum BitFields
        {
            BootloaderStatus = 2,
            ApplicationStatus = 2,
            Reserved0 = 2,
            Reserved1 = 2,
        }
    }
}
