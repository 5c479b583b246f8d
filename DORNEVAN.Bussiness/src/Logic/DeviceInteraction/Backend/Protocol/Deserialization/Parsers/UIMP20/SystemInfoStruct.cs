/*
 * Packs four 2-bit fields into one byte: the bootloader status in bits 0–1, the application status
 * in bits 2–3 and two reserved fields in bits 4–7. Each shift is the previous shift plus the
 * previous width, and each mask is the width's all-ones pattern moved to that shift. Getters mask
 * and shift down; setters clear the field and OR in the new value shifted up and masked, so
 * oversized input is truncated instead of spilling into neighbouring fields.
 */
using System.Runtime.CompilerServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;

/// <summary>
/// Status struct as part of <see cref="SystemInfoParser20"/>
/// </summary>
internal struct SystemInfoStruct
{
    private byte value;

    public SystemInfoStruct(byte value) => this.value = value;

    public byte Value
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        get => this.value;
    }

    /// <summary>
    /// Every member equals 2 because each one is a bit width, not a distinct code; changing one
    /// width moves the shift and mask of every later field.
    /// </summary>
    private enum BitFields
        : int
    {
        BootloaderStatus = 2,
        ApplicationStatus = 2,
        Reserved0 = 2,
        Reserved1 = 2
    }

    private const int BootloaderStatusShift = 0;
    private const byte BootloaderStatusMask = (byte)((1 << (int)BitFields.BootloaderStatus) - 1);
    public byte BootloaderStatus
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        get => (byte)((this.value & BootloaderStatusMask) >> BootloaderStatusShift);

        // Example: setting 5 on 0b1111_1100 keeps the upper bits and stores 5 & 3 = 1, giving
        // 0b1111_1101.
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        set => this.value = (byte)((this.value & ~BootloaderStatusMask) | ((value << BootloaderStatusShift) & BootloaderStatusMask));
    }

    private const int ApplicationStatusShift = BootloaderStatusShift + (int)BitFields.BootloaderStatus;
    /// <summary>
    /// Example: shift 0 + 2 = 2 and mask 3 &lt;&lt; 2 = 0b0000_1100; for 0b0110_1001 the getter
    /// returns 0b1000 &gt;&gt; 2 = 2.
    /// </summary>
    private const byte ApplicationStatusMask = (byte)(((1 << (int)BitFields.ApplicationStatus) - 1) << ApplicationStatusShift);
    public byte ApplicationStatus
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        get => (byte)((this.value & ApplicationStatusMask) >> ApplicationStatusShift);

        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        set => this.value = (byte)((this.value & ~ApplicationStatusMask) | ((value << ApplicationStatusShift) & ApplicationStatusMask));
    }

    private const int Reserved0Shift = ApplicationStatusShift + (int)BitFields.ApplicationStatus;
    private const byte Reserved0Mask = (byte)(((1 << (int)BitFields.Reserved0) - 1) << Reserved0Shift);
    public byte Reserved0
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        get => (byte)((this.value & Reserved0Mask) >> Reserved0Shift);

        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        set => this.value = (byte)((this.value & ~Reserved0Mask) | ((value << Reserved0Shift) & Reserved0Mask));
    }

    private const int Reserved1Shift = Reserved0Shift + (int)BitFields.Reserved0;
    /// <summary>
    /// Reserved1 sits at shift 6 with mask 0b1100_0000, so the four fields fill the byte exactly
    /// with no spare bits.
    /// </summary>
    private const byte Reserved1Mask = (byte)(((1 << (int)BitFields.Reserved1) - 1) << Reserved1Shift);
    public byte Reserved1
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        get => (byte)((this.value & Reserved1Mask) >> Reserved1Shift);

        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        set => this.value = (byte)((this.value & ~Reserved1Mask) | ((value << Reserved1Shift) & Reserved1Mask));
    }
}
