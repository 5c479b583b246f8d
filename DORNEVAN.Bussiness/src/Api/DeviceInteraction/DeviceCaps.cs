/*
 * Device capability bit flags; each member is a distinct bit, so members combine with bitwise OR.
 */
using System;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction
{
    [Flags]
    public enum DeviceCaps
    {
        /// <summary>
        /// Zero means no capability; HasFlag(NoCaps) is true for any value, so only an equality
        /// test detects it.
        /// </summary>
        NoCaps = 0x0,
        Settings = 0x1,
        KeyCalculation = 0x2,
        AdvancedOptions = 0x4,
        KeyCalculationLearningMode = 0x8,
    }
}
