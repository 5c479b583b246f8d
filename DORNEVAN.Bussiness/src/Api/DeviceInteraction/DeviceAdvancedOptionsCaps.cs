using DotNext;
using System.Runtime.CompilerServices;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction
{
    /// <summary>
    /// Members are single bits, so combined values are valid at runtime even without a Flags
    /// attribute.
    /// </summary>
    public enum DeviceAdvancedOptionsCaps
    {
        NoCaps = 0b_0000_0000, // 0
        ResetAllSettings = 0b_0000_0001, // 1
        ResetUserSettings = 0b_0000_0010, // 2
        KeyFobsPairing = 0b_0000_0100, // 4
        ServiceMode = 0b_0000_1000, // 8
        LearningMode = 0b_0001_0000, // 16
        PanicButton = 0b_0010_0000, // 32
        PhonesPairing = 0b_0100_0000, // 64
        UserWarningButton = 0b_1000_0000, // 128
        ModernPairinig = 0b_1_0000_0000, // 256
        DFUMode = 0b_10_0000_0000, // 512
        SirenPairing = 0b_100_0000_0000, // 1024
        TorBtPairing = 0b_1000_0000_0000, // 2048
        // Names the app (DORNEVAN.Presentation.Wpf) uses
        KeyFobPairing = KeyFobsPairing,
        ModernPairing = ModernPairinig,
        StaySilentSevices = ServiceMode,
        StaySilentButtons = LearningMode,
        Sos = PanicButton,
        IgnoreButton = UserWarningButton,
        DeviceFirmwareUpdate = DFUMode,
    }

    public static class DeviceAdvancedOptionsCapsExtensions
    {
        /// <summary>
        /// Order matches EnumerationValues entry for entry, so index i names value i; keep both
        /// lists aligned when adding members.
        /// </summary>
        private static readonly string[] EnumerationNames =
        [
            nameof(DeviceAdvancedOptionsCaps.NoCaps), // 0
            nameof(DeviceAdvancedOptionsCaps.DFUMode), // 512
            nameof(DeviceAdvancedOptionsCaps.ServiceMode), // 8
            nameof(DeviceAdvancedOptionsCaps.PanicButton), // 32
            nameof(DeviceAdvancedOptionsCaps.LearningMode), // 16
            nameof(DeviceAdvancedOptionsCaps.SirenPairing), // 1024
            nameof(DeviceAdvancedOptionsCaps.TorBtPairing), // 2048
            nameof(DeviceAdvancedOptionsCaps.PhonesPairing), // 64
            nameof(DeviceAdvancedOptionsCaps.KeyFobsPairing), // 4
            nameof(DeviceAdvancedOptionsCaps.ModernPairinig), // 256
            nameof(DeviceAdvancedOptionsCaps.ResetAllSettings), // 1
            nameof(DeviceAdvancedOptionsCaps.ResetUserSettings), // 2
            nameof(DeviceAdvancedOptionsCaps.UserWarningButton), // 128
        ];

        private static readonly DeviceAdvancedOptionsCaps[] EnumerationValues =
        [
            DeviceAdvancedOptionsCaps.NoCaps, // 0
            DeviceAdvancedOptionsCaps.DFUMode, // 512
            DeviceAdvancedOptionsCaps.ServiceMode, // 8
            DeviceAdvancedOptionsCaps.PanicButton, // 32
            DeviceAdvancedOptionsCaps.LearningMode, // 16
            DeviceAdvancedOptionsCaps.SirenPairing, // 1024
            DeviceAdvancedOptionsCaps.TorBtPairing, // 2048
            DeviceAdvancedOptionsCaps.PhonesPairing, // 64
            DeviceAdvancedOptionsCaps.KeyFobsPairing, // 4
            DeviceAdvancedOptionsCaps.ModernPairinig, // 256
            DeviceAdvancedOptionsCaps.ResetAllSettings, // 1
            DeviceAdvancedOptionsCaps.ResetUserSettings, // 2
            DeviceAdvancedOptionsCaps.UserWarningButton, // 128
        ];

        /// <summary>
        /// Counts named members, not possible combinations; NoCaps is included.
        /// </summary>
        public static int Count() => EnumerationValues.Length;

        /// <summary>
        /// True when every bit of flag is set in e; a zero flag such as NoCaps always gives true.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static bool HasFlagFast(this DeviceAdvancedOptionsCaps e, DeviceAdvancedOptionsCaps flag)
            => (e & flag) == flag;

        /// <summary>
        /// Takes the addresses of the by-value copies, so only locals are read and nothing escapes
        /// the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static unsafe bool HasFlagFastUnsafe(this DeviceAdvancedOptionsCaps e, DeviceAdvancedOptionsCaps flag)
            => HasFlagFastUnsafe(&e, &flag);

        /// <summary>
        /// Reads both values as int, which holds because the enum's underlying type is int; both
        /// pointers must be valid.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static unsafe bool HasFlagFastUnsafe(DeviceAdvancedOptionsCaps* e, DeviceAdvancedOptionsCaps* flag)
            => (*(int*)e & *(int*)flag) == *(int*)flag;

        /// <summary>
        /// Returns the shared array itself, so a caller that writes into it changes what every
        /// later caller sees.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static string[] GetNamesFast() => EnumerationNames;


        /// <summary>
        /// Same sharing as GetNamesFast: the stored array is returned, not a copy.
        /// </summary>
        public static DeviceAdvancedOptionsCaps[] GetValuesFast() => EnumerationValues;

        /// <summary>
        /// Only exact single members count; a combination like ResetAllSettings | ResetUserSettings
        /// (3) gives false.
        /// </summary>
        public static bool IsDefinedFast(DeviceAdvancedOptionsCaps value)
            => value switch
            {
                DeviceAdvancedOptionsCaps.NoCaps => true,
                DeviceAdvancedOptionsCaps.DFUMode => true,
                DeviceAdvancedOptionsCaps.ServiceMode => true,
                DeviceAdvancedOptionsCaps.PanicButton => true,
                DeviceAdvancedOptionsCaps.LearningMode => true,
                DeviceAdvancedOptionsCaps.SirenPairing => true,
                DeviceAdvancedOptionsCaps.TorBtPairing => true,
                DeviceAdvancedOptionsCaps.PhonesPairing => true,
                DeviceAdvancedOptionsCaps.KeyFobsPairing => true,
                DeviceAdvancedOptionsCaps.ModernPairinig => true,
                DeviceAdvancedOptionsCaps.ResetAllSettings => true,
                DeviceAdvancedOptionsCaps.ResetUserSettings => true,
                DeviceAdvancedOptionsCaps.UserWarningButton => true,
                _ => false,
            };

        /// <summary>
        /// Any int casts without checks, so out-of-range input simply reaches the default arm and
        /// gives false.
        /// </summary>
        public static bool IsDefinedFast(int value)
            => IsDefinedFast((DeviceAdvancedOptionsCaps)value);

        /// <summary>
        /// Matching is case-sensitive and ordinal; null and unknown names both give false.
        /// </summary>
        public static bool IsDefinedFast(string value)
            => value switch
            {
                "NoCaps" => true,
                "DFUMode" => true,
                "ServiceMode" => true,
                "PanicButton" => true,
                "LearningMode" => true,
                "SirenPairing" => true,
                "TorBtPairing" => true,
                "PhonesPairing" => true,
                "KeyFobsPairing" => true,
                "ModernPairinig" => true,
                "ResetAllSettings" => true,
                "ResetUserSettings" => true,
                "UserWarningButton" => true,
                null => false,
                _ => false,
            };


        /// <summary>
        /// Combined or unknown values fall through to an empty string rather than a joined name or
        /// a number.
        /// </summary>
        public static string GetNameFast(this DeviceAdvancedOptionsCaps e)
            => e switch
            {
                DeviceAdvancedOptionsCaps.NoCaps => "NoCaps",
                DeviceAdvancedOptionsCaps.DFUMode => "DFUMode",
                DeviceAdvancedOptionsCaps.ServiceMode => "ServiceMode",
                DeviceAdvancedOptionsCaps.PanicButton => "PanicButton",
                DeviceAdvancedOptionsCaps.LearningMode => "LearningMode",
                DeviceAdvancedOptionsCaps.SirenPairing => "SirenPairing",
                DeviceAdvancedOptionsCaps.TorBtPairing => "TorBtPairing",
                DeviceAdvancedOptionsCaps.PhonesPairing => "PhonesPairing",
                DeviceAdvancedOptionsCaps.KeyFobsPairing => "KeyFobsPairing",
                DeviceAdvancedOptionsCaps.ModernPairinig => "ModernPairinig",
                DeviceAdvancedOptionsCaps.ResetAllSettings => "ResetAllSettings",
                DeviceAdvancedOptionsCaps.ResetUserSettings => "ResetUserSettings",
                DeviceAdvancedOptionsCaps.UserWarningButton => "UserWarningButton",
                _ => "",
            };

        /// <summary>
        /// Reinterprets the bits with no range check, so 3 becomes ResetAllSettings |
        /// ResetUserSettings and undefined bits are kept.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static DeviceAdvancedOptionsCaps ToEnum(this int self)
            => Unsafe.As<int, DeviceAdvancedOptionsCaps>(ref Unsafe.AsRef(in self));

        /// <summary>
        /// Inverse of ToEnum; relies on the enum and int having the same size.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static int ToUnderlying(this DeviceAdvancedOptionsCaps self)
            => Unsafe.As<DeviceAdvancedOptionsCaps, int>(ref Unsafe.AsRef(in self));
    }

}
