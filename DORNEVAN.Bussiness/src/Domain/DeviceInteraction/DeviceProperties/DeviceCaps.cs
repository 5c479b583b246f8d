/*
 * Core capability bit flags, bits 0 to 4, combined per device; NoCaps means none.
 */
using System;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;

[Flags]
public enum DeviceCaps
{
    NoCaps = 0,
    Settings = 1 << 0x0,
    KeyCalculation = 1 << 0x1,
    AdvancedOptions = 1 << 0x2,
    KeyCalculationLearningMode = 1 << 0x3,
    SupportsDescriptionConfig = 1 << 0x4,
}
