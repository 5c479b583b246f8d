/*
 * Bit flags for optional device features, one bit each from 0 to 13, with NoCaps as zero; a device
 * reports several at once by combining them.
 */
using System;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;

[Flags]
public enum DeviceAdvancedOptionsCaps
{
    NoCaps = 0,
    ResetAllSettings = 1 << 0,
    ResetUserSettings = 1 << 1,
    KeyFobsPairing = 1 << 2,
    ServiceMode = 1 << 3,
    LearningMode = 1 << 4,
    PanicButton = 1 << 5,
    PhonesPairing = 1 << 6,
    UserWarningButton = 1 << 7,
    ModernPairinig = 1 << 8,
    DFUMode = 1 << 9,
    SirenPairing = 1 << 10,
    TorBtPairing = 1 << 11,
    UserAlternativeServiceButton = 1 << 12,
    ResetAllSettingsV0 = 1 << 13,
}
