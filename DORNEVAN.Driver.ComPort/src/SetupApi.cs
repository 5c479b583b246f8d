// The SetupAPI and AdvApi32 declarations PortsEnumerator uses, under the names of the Vanara
// packages it was written against (Vanara.PInvoke.SetupAPI/AdvApi32 are not served here).
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using Microsoft.Win32.SafeHandles;
using Vanara.PInvoke;

namespace DORNEVAN.Driver.ComPort
{
    internal static class SetupAPI
    {
        [Flags]
        public enum DIGCF : uint
        {
            DIGCF_PRESENT = 0x02,
            DIGCF_ALLCLASSES = 0x04,
        }

        public enum SPDRP : uint
        {
            SPDRP_HARDWAREID = 0x01,
            SPDRP_DEVTYPE = 0x19,
        }

        public enum DICS_FLAG : uint
        {
            DICS_FLAG_GLOBAL = 0x01,
        }

        public enum DIREG : uint
        {
            DIREG_DEV = 0x01,
        }

        public enum DEVPROPTYPE : uint
        {
            DEVPROP_TYPE_EMPTY = 0,
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct DEVPROPKEY
        {
            public Guid fmtid;
            public uint pid;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct SP_DEVINFO_DATA
        {
            /// <summary>
            /// Set cbSize to Marshal.SizeOf&lt;SP_DEVINFO_DATA&gt;() before each call, or SetupAPI
            /// rejects the struct; the IntPtr makes it 32 bytes in a 64-bit process and 28 in a
            /// 32-bit one.
            /// </summary>
            public uint cbSize;
            public Guid ClassGuid;
            public uint DevInst;
            public IntPtr Reserved;
        }

        public readonly struct HDEVINFO
        {
            public readonly IntPtr Handle;
            public HDEVINFO(IntPtr handle) => Handle = handle;
        }

        /// <summary>
        /// A failed SetupDiGetClassDevs returns -1, which this base class treats as invalid, so
        /// ReleaseHandle is not run for it.
        /// </summary>
        public sealed class SafeHDEVINFO : SafeHandleZeroOrMinusOneIsInvalid
        {
            public SafeHDEVINFO() : base(true) { }
            protected override bool ReleaseHandle() => SetupDiDestroyDeviceInfoList(handle);
            /// <summary>
            /// The HDEVINFO holds only the raw handle, so the SafeHDEVINFO must stay alive and
            /// undisposed while the HDEVINFO is in use.
            /// </summary>
            public static explicit operator HDEVINFO(SafeHDEVINFO h) => new(h.DangerousGetHandle());
        }

        [DllImport("setupapi.dll", EntryPoint = "SetupDiGetClassDevsW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern SafeHDEVINFO SetupDiGetClassDevs(in Guid classGuid, string enumerator, IntPtr hwndParent, DIGCF flags);

        [DllImport("setupapi.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SetupDiDestroyDeviceInfoList(IntPtr deviceInfoSet);

        /// <summary>
        /// Indexes start at 0; the call returns false with ERROR_NO_MORE_ITEMS once the index
        /// passes the last device.
        /// </summary>
        [DllImport("setupapi.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetupDiEnumDeviceInfo(HDEVINFO deviceInfoSet, uint memberIndex, ref SP_DEVINFO_DATA deviceInfoData);

        /// <summary>
        /// Passing IntPtr.Zero and a size of 0 fails with ERROR_INSUFFICIENT_BUFFER and sets
        /// requiredSize for a second call.
        /// </summary>
        [DllImport("setupapi.dll", EntryPoint = "SetupDiGetDeviceRegistryPropertyW", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetupDiGetDeviceRegistryProperty(HDEVINFO deviceInfoSet, ref SP_DEVINFO_DATA deviceInfoData, SPDRP property,
            ref REG_VALUE_TYPE propertyRegDataType, IntPtr propertyBuffer, uint propertyBufferSize, ref uint requiredSize);

        [DllImport("setupapi.dll", EntryPoint = "SetupDiGetDevicePropertyW", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetupDiGetDeviceProperty(HDEVINFO deviceInfoSet, ref SP_DEVINFO_DATA deviceInfoData, in DEVPROPKEY propertyKey,
            ref DEVPROPTYPE propertyType, IntPtr propertyBuffer, uint propertyBufferSize, ref uint requiredSize, uint flags);

        [DllImport("setupapi.dll", SetLastError = true)]
        public static extern SafeRegistryHandle SetupDiOpenDevRegKey(HDEVINFO deviceInfoSet, ref SP_DEVINFO_DATA deviceInfoData, DICS_FLAG scope,
            uint hwProfile, DIREG keyType, RegistryRights samDesired);
    }

    internal static class AdvApi32
    {
        /// <summary>
        /// The error comes back as the return value, not through the thread's last error.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "RegQueryValueExW", CharSet = CharSet.Unicode)]
        public static extern Win32Error RegQueryValueEx(HKEY hKey, string lpValueName, IntPtr lpReserved, out REG_VALUE_TYPE lpType,
            IntPtr lpData, ref uint lpcbData);
    }
}
