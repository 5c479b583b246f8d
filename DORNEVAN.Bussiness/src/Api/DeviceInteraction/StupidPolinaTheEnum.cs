/*
 * Gives each of seven enums a static helper class with the same surface: bit tests, stored name
 * and value lists, membership checks, name lookup, raw bit-for-bit casts and a member count. Every
 * answer comes from hard-coded switches and arrays, not reflection. Within a class, the two
 * arrays, the switches and the Count value must list the same members, so adding or removing a
 * member means editing all of them together. Most classes map a value to one name, while the two
 * button-mode classes join every matching member's name with semicolons.
 */
#nullable disable warnings
#pragma warning disable 1591

using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Text;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction
{
    #region Api.DeviceInteraction.ServiceModeType
    
    /// <summary>
    /// Helpers for ServiceModeType covering four members: Unknown, TransportMode, EnableServiceMode
    /// and DisableServiceMode. They appear in the same order in both arrays, the membership
    /// switches and the name switch, and Count returns their number.
    /// </summary>
    public static class ServiceModeTypeExtensions
    {
        #region Fast value manipulation API for System.Int32 underlying type

        /// <summary>
        /// Returns true only when every bit of flag is also set in e. A flag whose value is zero
        /// therefore reports true for any e, and a flag made of several bits needs all of them
        /// present, not just one.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static bool HasFlagFast(this ServiceModeType e, ServiceModeType flag)
        {
            return (e & flag) == flag;
        }

        /// <summary>
        /// Takes the addresses of its own by-value parameters. These are local copies on the stack,
        /// so no pinning is needed and the caller's variables are never touched.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static unsafe bool HasFlagFastUnsafe(this ServiceModeType e, ServiceModeType flag)
        {
            return HasFlagFastUnsafe(&e, &flag);
        }

        /// <summary>
        /// Reads both values through int pointers, so it relies on the enum being four bytes wide.
        /// The comparison is the same mask test as HasFlagFast. Both pointers must be valid,
        /// because they are dereferenced directly.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static unsafe bool HasFlagFastUnsafe(ServiceModeType* e, ServiceModeType* flag)
        {
            return (*(int*)e & *(int*)flag) == *(int*)flag;
        }

        #endregion

        #region Custom switching Read-only API for `ServiceModeType` type

        /// <summary>
        /// Index i here names the member at index i of EnumerationValues. Keep both arrays in the
        /// same order.
        /// </summary>
        private static readonly string[] EnumerationNames = { "Unknown", "TransportMode", "EnableServiceMode", "DisableServiceMode" };

        private static readonly ServiceModeType[] EnumerationValues =
        {
            ServiceModeType.Unknown,
            ServiceModeType.TransportMode,
            ServiceModeType.EnableServiceMode,
            ServiceModeType.DisableServiceMode
        };

        /// <summary>
        /// Returns the stored array itself, not a copy. Every caller gets the same instance, so a
        /// write into it changes what all later callers see.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static string[] GetNamesFast() => ServiceModeTypeExtensions.EnumerationNames;

        /// <summary>
        /// Shares its stored array the same way GetNamesFast does, so element writes by one caller
        /// reach every other caller.
        /// </summary>
        public static ServiceModeType[] GetValuesFast() => ServiceModeTypeExtensions.EnumerationValues;

        /// <summary>
        /// Matches only the four named members. Any other bit pattern, including an OR of two
        /// members that names no single member, falls to the discard and yields false.
        /// </summary>
        public static bool IsDefinedFast(ServiceModeType value)
        {
            return value switch
            {
                  ServiceModeType.Unknown
                  or ServiceModeType.TransportMode
                  or ServiceModeType.EnableServiceMode
                  or ServiceModeType.DisableServiceMode
                => true,
                _ => false
            };
        }

        /// <summary>
        /// The cast never throws and keeps the bits unchanged, so any int can be tested safely
        /// here. An int matching no member simply returns false.
        /// </summary>
        public static bool IsDefinedFast(int value)
        {
            return ServiceModeTypeExtensions.IsDefinedFast((ServiceModeType)value);
        }

        /// <summary>
        /// The constant patterns compare ordinally and case-sensitively, so "unknown" or "Unknown "
        /// returns false. A null string matches no constant and also returns false.
        /// </summary>
        public static bool IsDefinedFast(string value)
        {
            return value switch
            {
                  "Unknown"
                  or "TransportMode"
                  or "EnableServiceMode"
                  or "DisableServiceMode"
                => true,
                _ => false
            };
        }

        /// <summary>
        /// Maps each of the four members to its identifier text. Any other value returns an empty
        /// string rather than null or an exception.
        /// </summary>
        public static string GetNameFast(this ServiceModeType e)
        {
            return e switch
            {
                  ServiceModeType.Unknown
                => "Unknown",

                ServiceModeType.TransportMode
                => "TransportMode",

                ServiceModeType.EnableServiceMode
                => "EnableServiceMode",

                ServiceModeType.DisableServiceMode
                => "DisableServiceMode",

                _ => ""
            };
        }

        #endregion

        #region Explicit conversations Enum <-> Match API

        /// <summary>
        /// Reinterprets the int's bits as the enum with no range check, so undefined values come
        /// through unchanged; pair it with IsDefinedFast(int) for outside input. Other classes here
        /// also declare ToEnum(this int), so the extension-call form is ambiguous when several are
        /// in scope; call it through the class name instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static ServiceModeType ToEnum(this int self)
        {
            return Unsafe.As<int, ServiceModeType>(ref self);
        }

        /// <summary>
        /// Inverse of ToEnum. The bits are carried over untouched, so ToUnderlying(ToEnum(x))
        /// equals x for every int x.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static int ToUnderlying(this ServiceModeType self)
        {
            return Unsafe.As<ServiceModeType, int>(ref self);
        }

        #endregion

        #region Additional `.Count()` API provides a fast way to count enum values

        /// <summary>
        /// Hard-coded to the four members listed in the arrays above. Nothing derives it, so it
        /// must be edited whenever a member is added or removed.
        /// </summary>
        public static int Count() => 4;

        #endregion
    }

    #endregion

    #region Api.DeviceInteraction.SosButtonMode

    /// <summary>
    /// Helpers for SosButtonMode, laid out like the ServiceModeType class but covering only the two
    /// members Clear and Training.
    /// </summary>
    public static class SosButtonModeExtensions
    {
        #region Fast value manipulation API for System.Int32 underlying type

        /// <summary>
        /// A zero-valued flag always reports true, and a multi-bit flag needs every one of its bits
        /// set in e.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static bool HasFlagFast(this SosButtonMode e, SosButtonMode flag)
        {
            return (e & flag) == flag;
        }

        /// <summary>
        /// Passes the addresses of the parameter copies. Those are stack locals and need no fixed
        /// statement.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static unsafe bool HasFlagFastUnsafe(this SosButtonMode e, SosButtonMode flag)
        {
            return HasFlagFastUnsafe(&e, &flag);
        }

        /// <summary>
        /// Treats both enum values as four-byte ints. The enum's width must match, or the read
        /// covers the wrong bytes.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static unsafe bool HasFlagFastUnsafe(SosButtonMode* e, SosButtonMode* flag)
        {
            return (*(int*)e & *(int*)flag) == *(int*)flag;
        }

        #endregion

        #region Custom switching Read-only API for `SosButtonMode` type

        /// <summary>
        /// Kept in the same order as EnumerationValues below, so positions line up one to one.
        /// </summary>
        private static readonly string[] EnumerationNames = { "Clear", "Training" };

        private static readonly SosButtonMode[] EnumerationValues = { SosButtonMode.Clear, SosButtonMode.Training };

        /// <summary>
        /// Hands out the shared array instance, and changes made to it by a caller persist for the
        /// whole process.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static string[] GetNamesFast() => SosButtonModeExtensions.EnumerationNames;

        /// <summary>
        /// Returns the same shared array on every call rather than a fresh one.
        /// </summary>
        public static SosButtonMode[] GetValuesFast() => SosButtonModeExtensions.EnumerationValues;

        /// <summary>
        /// Only Clear and Training return true. Every other value, including combinations, falls to
        /// the discard.
        /// </summary>
        public static bool IsDefinedFast(SosButtonMode value)
        {
            return value switch
            {
                  SosButtonMode.Clear
                  or SosButtonMode.Training
                => true,
                _ => false
            };
        }

        /// <summary>
        /// The cast from int cannot fail, so out-of-range ints are simply reported as false.
        /// </summary>
        public static bool IsDefinedFast(int value)
        {
            return SosButtonModeExtensions.IsDefinedFast((SosButtonMode)value);
        }

        /// <summary>
        /// An exact, case-sensitive match on the two identifiers. Null, empty or differently cased
        /// text returns false.
        /// </summary>
        public static bool IsDefinedFast(string value)
        {
            return value switch
            {
                  "Clear"
                  or "Training"
                => true,
                _ => false
            };
        }

        /// <summary>
        /// Undefined values give an empty string, which a caller can test with
        /// string.IsNullOrEmpty.
        /// </summary>
        public static string GetNameFast(this SosButtonMode e)
        {
            return e switch
            {
                  SosButtonMode.Clear
                => "Clear",

                SosButtonMode.Training
                => "Training",

                _ => ""
            };
        }

        #endregion

        #region Explicit conversations Enum <-> Match API

        /// <summary>
        /// No validation on the way in. Another class here declares the same ToEnum(this int)
        /// signature, so qualify the call with SosButtonModeExtensions when both are in scope.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static SosButtonMode ToEnum(this int self)
        {
            return Unsafe.As<int, SosButtonMode>(ref self);
        }

        /// <summary>
        /// Returns the raw int unchanged, so a value from ToEnum round-trips exactly.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static int ToUnderlying(this SosButtonMode self)
        {
            return Unsafe.As<SosButtonMode, int>(ref self);
        }

        #endregion

        #region Additional `.Count()` API provides a fast way to count enum values

        /// <summary>
        /// Matches the two entries in each array above and must be updated with them.
        /// </summary>
        public static int Count() => 2;

        #endregion
    }

    #endregion

    #region Api.DeviceInteraction.TisListening

    /// <summary>
    /// Helpers for TisListening with two members, Stop and Start, built on the same int-based
    /// pattern as the classes above.
    /// </summary>
    public static class TisListeningExtensions
    {
        #region Fast value manipulation API for System.Int32 underlying type

        /// <summary>
        /// True when all bits of flag are present in e. If flag's value is zero, the result is true
        /// for every input.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static bool HasFlagFast(this TisListening e, TisListening flag)
        {
            return (e & flag) == flag;
        }

        /// <summary>
        /// Forwards to the pointer overload using addresses of the stack copies. The caller's own
        /// values are never changed.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static unsafe bool HasFlagFastUnsafe(this TisListening e, TisListening flag)
        {
            return HasFlagFastUnsafe(&e, &flag);
        }

        /// <summary>
        /// Dereferences both pointers as int, so the pointed-to enum values must each occupy four
        /// bytes.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static unsafe bool HasFlagFastUnsafe(TisListening* e, TisListening* flag)
        {
            return (*(int*)e & *(int*)flag) == *(int*)flag;
        }

        #endregion

        #region Custom switching Read-only API for `TisListening` type

        /// <summary>
        /// Stop comes first and Start second, the same order as EnumerationValues.
        /// </summary>
        private static readonly string[] EnumerationNames = { "Stop", "Start" };

        private static readonly TisListening[] EnumerationValues = { TisListening.Stop, TisListening.Start };

        /// <summary>
        /// No defensive copy is made; all callers share the one array.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static string[] GetNamesFast() => TisListeningExtensions.EnumerationNames;

        /// <summary>
        /// Shared array as well; treat its elements as fixed for the life of the process.
        /// </summary>
        public static TisListening[] GetValuesFast() => TisListeningExtensions.EnumerationValues;

        /// <summary>
        /// Only the two named members return true; anything else goes to the discard.
        /// </summary>
        public static bool IsDefinedFast(TisListening value)
        {
            return value switch
            {
                  TisListening.Stop
                  or TisListening.Start
                => true,
                _ => false
            };
        }

        /// <summary>
        /// Any int is accepted and cast without checking, and unknown bit patterns yield false.
        /// </summary>
        public static bool IsDefinedFast(int value)
        {
            return TisListeningExtensions.IsDefinedFast((TisListening)value);
        }

        /// <summary>
        /// Ordinal, case-sensitive comparison. "start" and null both return false.
        /// </summary>
        public static bool IsDefinedFast(string value)
        {
            return value switch
            {
                  "Stop"
                  or "Start"
                => true,
                _ => false
            };
        }

        /// <summary>
        /// Returns "Stop" or "Start", and an empty string for any other value.
        /// </summary>
        public static string GetNameFast(this TisListening e)
        {
            return e switch
            {
                  TisListening.Stop
                => "Stop",

                TisListening.Start
                => "Start",

                _ => ""
            };
        }

        #endregion

        #region Explicit conversations Enum <-> Match API

        /// <summary>
        /// The bits are copied as they are, with no range check. The ToEnum(this int) signature
        /// repeats across classes here, so call it by class name to avoid an ambiguous extension
        /// call.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static TisListening ToEnum(this int self)
        {
            return Unsafe.As<int, TisListening>(ref self);
        }

        /// <summary>
        /// Exact inverse of ToEnum for every int.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static int ToUnderlying(this TisListening self)
        {
            return Unsafe.As<TisListening, int>(ref self);
        }

        #endregion

        #region Additional `.Count()` API provides a fast way to count enum values

        /// <summary>
        /// Two members; update together with the arrays and switches.
        /// </summary>
        public static int Count() => 2;

        #endregion
    }

    #endregion

    #region Api.DeviceInteraction.UserAlternativeServiceButtonMode

    /// <summary>
    /// Helpers for UserAlternativeServiceButtonMode. Unlike the classes above, its GetNameFast
    /// treats a value as a set of bits and lists every member found in it.
    /// </summary>
    public static class UserAlternativeServiceButtonModeExtensions
    {
        #region Fast value manipulation API for System.Int32 underlying type

        /// <summary>
        /// GetNameFast below relies on this test. A member whose value is zero would pass for every
        /// e and always appear in the built name.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static bool HasFlagFast(this UserAlternativeServiceButtonMode e, UserAlternativeServiceButtonMode flag)
        {
            return (e & flag) == flag;
        }

        /// <summary>
        /// Uses the addresses of the parameter copies on the stack, so nothing needs pinning.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static unsafe bool HasFlagFastUnsafe(this UserAlternativeServiceButtonMode e, UserAlternativeServiceButtonMode flag)
        {
            return HasFlagFastUnsafe(&e, &flag);
        }

        /// <summary>
        /// Reads four bytes from each pointer, so the enum must be int-sized.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static unsafe bool HasFlagFastUnsafe(UserAlternativeServiceButtonMode* e, UserAlternativeServiceButtonMode* flag)
        {
            return (*(int*)e & *(int*)flag) == *(int*)flag;
        }

        #endregion

        #region Custom switching Read-only API for `UserAlternativeServiceButtonMode` type

        /// <summary>
        /// Order matches EnumerationValues. It is independent of the order GetNameFast appends
        /// names, although both currently run Erase, Status, Training.
        /// </summary>
        private static readonly string[] EnumerationNames = { "Erase", "Status", "Training" };

        private static readonly UserAlternativeServiceButtonMode[] EnumerationValues =
        {
            UserAlternativeServiceButtonMode.Erase,
            UserAlternativeServiceButtonMode.Status,
            UserAlternativeServiceButtonMode.Training
        };

        /// <summary>
        /// Returns the shared stored array, so edits by one caller are seen by all.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static string[] GetNamesFast() => UserAlternativeServiceButtonModeExtensions.EnumerationNames;

        /// <summary>
        /// Same shared-instance rule as GetNamesFast.
        /// </summary>
        public static UserAlternativeServiceButtonMode[] GetValuesFast() => UserAlternativeServiceButtonModeExtensions.EnumerationValues;

        /// <summary>
        /// True only for a value equal to one member. A combination such as Erase|Training returns
        /// false here, even though GetNameFast names both parts of it.
        /// </summary>
        public static bool IsDefinedFast(UserAlternativeServiceButtonMode value)
        {
            return value switch
            {
                  UserAlternativeServiceButtonMode.Erase
                  or UserAlternativeServiceButtonMode.Status
                  or UserAlternativeServiceButtonMode.Training
                => true,
                _ => false
            };
        }

        /// <summary>
        /// Casts without checking, so any int can be tested and combinations of members return
        /// false.
        /// </summary>
        public static bool IsDefinedFast(int value)
        {
            return UserAlternativeServiceButtonModeExtensions.IsDefinedFast((UserAlternativeServiceButtonMode)value);
        }

        /// <summary>
        /// Accepts only a single bare name. GetNameFast output such as "Erase;" fails because of
        /// the trailing semicolon.
        /// </summary>
        public static bool IsDefinedFast(string value)
        {
            return value switch
            {
                  "Erase"
                  or "Status"
                  or "Training"
                => true,
                _ => false
            };
        }

        /// <summary>
        /// Builds a list instead of switching: each member is tested with HasFlagFast in the order
        /// Erase, Status, Training, and each match appends its name and a semicolon. If e holds all
        /// bits of Erase and Training but not all of Status, the result is "Erase;Training;". A
        /// value containing none of them gives an empty string.
        /// </summary>
        public static string GetNameFast(this UserAlternativeServiceButtonMode e)
        {
            StringBuilder sb = new();

            if (e.HasFlagFast(UserAlternativeServiceButtonMode.Erase))
                sb.Append("Erase;");

            if (e.HasFlagFast(UserAlternativeServiceButtonMode.Status))
                sb.Append("Status;");

            if (e.HasFlagFast(UserAlternativeServiceButtonMode.Training))
                sb.Append("Training;");

            return sb.ToString();
        }

        #endregion

        #region Explicit conversations Enum <-> Match API

        /// <summary>
        /// Reinterprets any int, including combinations of members, with no checking. The shared
        /// ToEnum(this int) signature means the call should be qualified with the class name.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static UserAlternativeServiceButtonMode ToEnum(this int self)
        {
            return Unsafe.As<int, UserAlternativeServiceButtonMode>(ref self);
        }

        /// <summary>
        /// Returns the raw bits, so a combined value comes back as the OR of its members' ints.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static int ToUnderlying(this UserAlternativeServiceButtonMode self)
        {
            return Unsafe.As<UserAlternativeServiceButtonMode, int>(ref self);
        }

        #endregion

        #region Additional `.Count()` API provides a fast way to count enum values

        /// <summary>
        /// Counts the three declared members, not the combinations GetNameFast can describe.
        /// </summary>
        public static int Count() => 3;

        #endregion
    }

    #endregion

    #region Api.DeviceInteraction.UserAlternativeServiceButtonStatus


    /// <summary>
    /// Helpers for UserAlternativeServiceButtonStatus. Its pointer, membership-by-number and cast
    /// methods use byte instead of int, so every raw value here is one byte wide.
    /// </summary>
    public static class UserAlternativeServiceButtonStatusExtensions
    {
        #region Fast value manipulation API for System.Byte underlying type

        /// <summary>
        /// The mask test is the same as in the int-based classes. A zero-valued flag always reports
        /// true.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static bool HasFlagFast(this UserAlternativeServiceButtonStatus e, UserAlternativeServiceButtonStatus flag)
        {
            return (e & flag) == flag;
        }

        /// <summary>
        /// Addresses of the parameter copies are passed on. Both are stack locals and need no
        /// pinning.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static unsafe bool HasFlagFastUnsafe(this UserAlternativeServiceButtonStatus e, UserAlternativeServiceButtonStatus flag)
        {
            return HasFlagFastUnsafe(&e, &flag);
        }

        /// <summary>
        /// Reads a single byte from each pointer, so the enum must be byte-sized for the test to
        /// cover all of its bits.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static unsafe bool HasFlagFastUnsafe(UserAlternativeServiceButtonStatus* e, UserAlternativeServiceButtonStatus* flag)
        {
            return (*(byte*)e & *(byte*)flag) == *(byte*)flag;
        }

        #endregion

        #region Custom switching Read-only API for `UserAlternativeServiceButtonStatus` type

        /// <summary>
        /// Set, Unset, NotAvailable, matching the order of EnumerationValues.
        /// </summary>
        private static readonly string[] EnumerationNames = { "Set", "Unset", "NotAvailable" };

        private static readonly UserAlternativeServiceButtonStatus[] EnumerationValues =
        {
            UserAlternativeServiceButtonStatus.Set,
            UserAlternativeServiceButtonStatus.Unset,
            UserAlternativeServiceButtonStatus.NotAvailable
        };

        /// <summary>
        /// The stored array is shared by every caller; writes to it persist.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static string[] GetNamesFast() => UserAlternativeServiceButtonStatusExtensions.EnumerationNames;

        /// <summary>
        /// Shared instance too; callers get the same array each time.
        /// </summary>
        public static UserAlternativeServiceButtonStatus[] GetValuesFast() => UserAlternativeServiceButtonStatusExtensions.EnumerationValues;

        /// <summary>
        /// Only the three named members return true; other byte patterns fall to the discard.
        /// </summary>
        public static bool IsDefinedFast(UserAlternativeServiceButtonStatus value)
        {
            return value switch
            {
                  UserAlternativeServiceButtonStatus.Set
                  or UserAlternativeServiceButtonStatus.Unset
                  or UserAlternativeServiceButtonStatus.NotAvailable
                => true,
                _ => false
            };
        }

        /// <summary>
        /// Takes a byte, so an int from elsewhere must be narrowed by the caller before it can be
        /// checked. Every byte value casts without failing.
        /// </summary>
        public static bool IsDefinedFast(byte value)
        {
            return UserAlternativeServiceButtonStatusExtensions.IsDefinedFast((UserAlternativeServiceButtonStatus)value);
        }

        /// <summary>
        /// Case-sensitive, exact comparison. Null and any other text return false.
        /// </summary>
        public static bool IsDefinedFast(string value)
        {
            return value switch
            {
                  "Set"
                  or "Unset"
                  or "NotAvailable"
                => true,
                _ => false
            };
        }

        /// <summary>
        /// Returns one name per member. Byte values outside the three cases give an empty string.
        /// </summary>
        public static string GetNameFast(this UserAlternativeServiceButtonStatus e)
        {
            return e switch
            {
                  UserAlternativeServiceButtonStatus.Set
                => "Set",

                UserAlternativeServiceButtonStatus.Unset
                => "Unset",

                UserAlternativeServiceButtonStatus.NotAvailable
                => "NotAvailable",

                _ => ""
            };
        }

        #endregion

        #region Explicit conversations Enum <-> Match API

        /// <summary>
        /// Reinterprets the byte without a range check.
        /// UserAlternativeServiceButtonResultExtensions declares the same ToEnum(this byte)
        /// signature, so call it through the class name when both are in scope.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static UserAlternativeServiceButtonStatus ToEnum(this byte self)
        {
            return Unsafe.As<byte, UserAlternativeServiceButtonStatus>(ref self);
        }

        /// <summary>
        /// Returns the single byte unchanged, so it round-trips with ToEnum.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static byte ToUnderlying(this UserAlternativeServiceButtonStatus self)
        {
            return Unsafe.As<UserAlternativeServiceButtonStatus, byte>(ref self);
        }

        #endregion

        #region Additional `.Count()` API provides a fast way to count enum values

        /// <summary>
        /// Three members; edit together with the arrays and switches.
        /// </summary>
        public static int Count() => 3;

        #endregion
    }

    #endregion

    #region Api.DeviceInteraction.UserAlternativeServiceButtonResult

    
    /// <summary>
    /// Helpers for UserAlternativeServiceButtonResult with the members Success, NotSupported and
    /// ActivationFailure, built on the same byte-based pattern as the status class.
    /// </summary>
    public static class UserAlternativeServiceButtonResultExtensions
    {
        #region Fast value manipulation API for System.Byte underlying type

        /// <summary>
        /// Every bit of flag must be set in e; a zero-valued flag is always reported present.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static bool HasFlagFast(this UserAlternativeServiceButtonResult e, UserAlternativeServiceButtonResult flag)
        {
            return (e & flag) == flag;
        }

        /// <summary>
        /// Works on stack copies of both arguments, whose addresses stay fixed for the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static unsafe bool HasFlagFastUnsafe(this UserAlternativeServiceButtonResult e, UserAlternativeServiceButtonResult flag)
        {
            return HasFlagFastUnsafe(&e, &flag);
        }

        /// <summary>
        /// Byte-width reads; the enum must be one byte for the comparison to see all of its bits.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static unsafe bool HasFlagFastUnsafe(UserAlternativeServiceButtonResult* e, UserAlternativeServiceButtonResult* flag)
        {
            return (*(byte*)e & *(byte*)flag) == *(byte*)flag;
        }

        #endregion

        #region Custom switching Read-only API for `UserAlternativeServiceButtonResult` type

        /// <summary>
        /// Same order as EnumerationValues, so the two arrays can be walked together by index.
        /// </summary>
        private static readonly string[] EnumerationNames = { "Success", "NotSupported", "ActivationFailure" };

        private static readonly UserAlternativeServiceButtonResult[] EnumerationValues =
        {
            UserAlternativeServiceButtonResult.Success,
            UserAlternativeServiceButtonResult.NotSupported,
            UserAlternativeServiceButtonResult.ActivationFailure
        };

        /// <summary>
        /// Returns the shared array, not a copy.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static string[] GetNamesFast() => UserAlternativeServiceButtonResultExtensions.EnumerationNames;

        /// <summary>
        /// Every call returns the same shared instance.
        /// </summary>
        public static UserAlternativeServiceButtonResult[] GetValuesFast() => UserAlternativeServiceButtonResultExtensions.EnumerationValues;

        /// <summary>
        /// Only the three named results return true.
        /// </summary>
        public static bool IsDefinedFast(UserAlternativeServiceButtonResult value)
        {
            return value switch
            {
                  UserAlternativeServiceButtonResult.Success
                  or UserAlternativeServiceButtonResult.NotSupported
                  or UserAlternativeServiceButtonResult.ActivationFailure
                => true,
                _ => false
            };
        }

        /// <summary>
        /// A byte input is cast unchecked; unmatched values report false.
        /// </summary>
        public static bool IsDefinedFast(byte value)
        {
            return UserAlternativeServiceButtonResultExtensions.IsDefinedFast((UserAlternativeServiceButtonResult)value);
        }

        /// <summary>
        /// Exact, case-sensitive match. "success" and null return false.
        /// </summary>
        public static bool IsDefinedFast(string value)
        {
            return value switch
            {
                  "Success"
                  or "NotSupported"
                  or "ActivationFailure"
                => true,
                _ => false
            };
        }

        /// <summary>
        /// An undefined byte pattern returns an empty string rather than throwing.
        /// </summary>
        public static string GetNameFast(this UserAlternativeServiceButtonResult e)
        {
            return e switch
            {
                  UserAlternativeServiceButtonResult.Success
                => "Success",

                UserAlternativeServiceButtonResult.NotSupported
                => "NotSupported",

                UserAlternativeServiceButtonResult.ActivationFailure
                => "ActivationFailure",

                _ => ""
            };
        }

        #endregion

        #region Explicit conversations Enum <-> Match API

        /// <summary>
        /// No validation is done. The ToEnum(this byte) signature repeats in the status class, so
        /// the class name disambiguates the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static UserAlternativeServiceButtonResult ToEnum(this byte self)
        {
            return Unsafe.As<byte, UserAlternativeServiceButtonResult>(ref self);
        }

        /// <summary>
        /// Inverse of ToEnum over all 256 byte values.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static byte ToUnderlying(this UserAlternativeServiceButtonResult self)
        {
            return Unsafe.As<UserAlternativeServiceButtonResult, byte>(ref self);
        }

        #endregion

        #region Additional `.Count()` API provides a fast way to count enum values

        /// <summary>
        /// Three members, maintained by hand alongside the arrays.
        /// </summary>
        public static int Count() => 3;

        #endregion
    }

    
    #endregion

    #region Api.DeviceInteraction.UserWarningButtonMode
    
    /// <summary>
    /// Helpers for UserWarningButtonMode, which share their member names and set-style GetNameFast
    /// with the alternative-service button class above.
    /// </summary>
    public static class UserWarningButtonModeExtensions
    {
        #region Fast value manipulation API for System.Int32 underlying type

        /// <summary>
        /// GetNameFast depends on this test, so a zero-valued member would be listed for every
        /// input.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static bool HasFlagFast(this UserWarningButtonMode e, UserWarningButtonMode flag)
        {
            return (e & flag) == flag;
        }

        /// <summary>
        /// The parameter copies live on the stack, so their addresses can be taken without pinning.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static unsafe bool HasFlagFastUnsafe(this UserWarningButtonMode e, UserWarningButtonMode flag)
        {
            return HasFlagFastUnsafe(&e, &flag);
        }

        /// <summary>
        /// Int-width reads; the enum must be four bytes wide.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static unsafe bool HasFlagFastUnsafe(UserWarningButtonMode* e, UserWarningButtonMode* flag)
        {
            return (*(int*)e & *(int*)flag) == *(int*)flag;
        }

        #endregion

        #region Custom switching Read-only API for `UserWarningButtonMode` type

        /// <summary>
        /// The arrays stay in step with each other, and their order also matches the append order
        /// in GetNameFast.
        /// </summary>
        private static readonly string[] EnumerationNames = { "Erase", "Status", "Training" };

        private static readonly UserWarningButtonMode[] EnumerationValues =
        {
            UserWarningButtonMode.Erase,
            UserWarningButtonMode.Status,
            UserWarningButtonMode.Training
        };

        /// <summary>
        /// The one stored array is handed to every caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static string[] GetNamesFast() => UserWarningButtonModeExtensions.EnumerationNames;

        /// <summary>
        /// Shared array; contents changed by a caller persist.
        /// </summary>
        public static UserWarningButtonMode[] GetValuesFast() => UserWarningButtonModeExtensions.EnumerationValues;

        /// <summary>
        /// Combinations of members return false; only single members are defined here.
        /// </summary>
        public static bool IsDefinedFast(UserWarningButtonMode value)
        {
            return value switch
            {
                  UserWarningButtonMode.Erase
                  or UserWarningButtonMode.Status
                  or UserWarningButtonMode.Training
                => true,
                _ => false
            };
        }

        /// <summary>
        /// Unchecked cast; ints not equal to a member yield false.
        /// </summary>
        public static bool IsDefinedFast(int value)
        {
            return UserWarningButtonModeExtensions.IsDefinedFast((UserWarningButtonMode)value);
        }

        /// <summary>
        /// Takes bare names only; "Status;" from GetNameFast is rejected because of its trailing
        /// semicolon.
        /// </summary>
        public static bool IsDefinedFast(string value)
        {
            return value switch
            {
                  "Erase"
                  or "Status"
                  or "Training"
                => true,
                _ => false
            };
        }

        /// <summary>
        /// Appends "Erase;", "Status;" and "Training;" in that order for each member fully
        /// contained in e. For example, a value holding all of Status's bits and none of the others
        /// gives "Status;". An empty string means no member matched.
        /// </summary>
        public static string GetNameFast(this UserWarningButtonMode e)
        {
            StringBuilder sb = new();

            if (e.HasFlagFast(UserWarningButtonMode.Erase))
                sb.Append("Erase;");
            
            if (e.HasFlagFast(UserWarningButtonMode.Status))
                sb.Append("Status;");

            if (e.HasFlagFast(UserWarningButtonMode.Training))
                sb.Append("Training;");
            
            return sb.ToString();
        }

        #endregion

        #region Explicit conversations Enum <-> Match API

        /// <summary>
        /// Any int, including combined bits, passes through unchecked. Qualify the call with the
        /// class name because the ToEnum(this int) signature is repeated across classes.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static UserWarningButtonMode ToEnum(this int self)
        {
            return Unsafe.As<int, UserWarningButtonMode>(ref self);
        }

        /// <summary>
        /// Returns the raw bits; a combined value yields the OR of its members.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public static int ToUnderlying(this UserWarningButtonMode self)
        {
            return Unsafe.As<UserWarningButtonMode, int>(ref self);
        }

        #endregion

        #region Additional `.Count()` API provides a fast way to count enum values

        /// <summary>
        /// Counts the three declared members, not their combinations.
        /// </summary>
        public static int Count() => 3;
        
        #endregion
    }
    #endregion
}
