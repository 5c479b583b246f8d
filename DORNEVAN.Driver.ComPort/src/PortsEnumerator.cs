/*
 * Finds serial ports that belong to USB devices with a given vendor and product ID. On Windows it
 * walks the present USB devices with SetupAPI, parses vid and pid out of each device's hardware
 * ID, and for matches reads the bus-reported description and the PortName registry value. On other
 * systems it takes path, ids and description from an environment variable. Both paths share Parse
 * for the id check and IsSerialPortAccessible to mark each match, and they build a fresh list on
 * every call.
 */
using DORNEVAN.Common;
using DORNEVAN.Common.Buffers;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security.AccessControl;
using System.Text;
using System.Text.RegularExpressions;
using Vanara.PInvoke;

namespace DORNEVAN.Driver.ComPort
{
    public static class PortsEnumerator
    {
        /// <summary>
        /// Size in bytes of the shared unmanaged buffer for device properties; a device whose
        /// hardware ID list needs more than this is skipped.
        /// </summary>
        private const int BUFFER_SIZE = 1024;

        /// <summary>
        /// The setting (environment variable) that names the serial ports off Windows: entries
        /// <c>path,vid,pid,description</c> separated by <c>;</c>, vid and pid as four hexadecimal
        /// digits, e.g. <c>/dev/pts/3,0483,5740,STM Virtual COM;/dev/pts/4,0483,5740,CanProg</c>.
        /// </summary>
        public const string SerialPortsVariable = "DORNEVAN_SERIAL_PORTS";

        /// <summary>
        /// Off Windows the ports come from the <see cref="SerialPortsVariable"/> setting, filtered
        /// by the same vid and pid.
        /// </summary>
        public static IEnumerable<SerialPortInfo> GetAllSerialPorts(ushort vid, ushort pid)
        {
            var hasWindowsAdmin = OperatingSystem.IsWindows();
            return hasWindowsAdmin ? GetAllSerialPortsWindowsAsync(vid, pid) : GetAllSerialPortsFromSetting(vid, pid);
        }

        /// <summary>
        /// Returns an empty list when the variable is unset or empty. Each entry is split into at
        /// most four fields, so a description may itself contain commas. Entries with fewer than
        /// three fields, or with ids that do not parse as four hex digits, are dropped without
        /// error.
        /// </summary>
        private static List<SerialPortInfo> GetAllSerialPortsFromSetting(ushort vid, ushort pid)
        {
            var serialPorts = new List<SerialPortInfo>();
            var setting = Environment.GetEnvironmentVariable(SerialPortsVariable) ?? string.Empty;
            foreach (var entry in setting.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                var fields = entry.Split(',', 4, StringSplitOptions.TrimEntries);
                if (fields.Length < 3) continue;
                // Rebuilding the two fields into hardware-ID shape lets Parse apply the same
                // four-hex-digit rule as on Windows.
                var parsePidVid = Parse($"vid_{fields[1]}&pid_{fields[2]}");
                if (!parsePidVid.HasValue) continue;
                var (poolVid, poolPid) = parsePidVid.Value;
                if (poolPid == pid && poolVid == vid)
                    serialPorts.Add(new SerialPortInfo(fields[0], IsSerialPortAccessible(fields[0]), fields.Length > 3 ? fields[3] : string.Empty));
            }

            return serialPorts;
        }

        private static List<string> GetPorts()
        {
            var sb = new StringBuilder(5000);
            var ports = new List<string>();
            for (var i = 0; i < 25; i++)
            {
                var lpDeviceName = "COM" + i;
                if (Kernel32.QueryDosDevice(lpDeviceName, sb, 5000) != 0)
                    ports.Add(lpDeviceName);
            }

            return ports;
        }

        /// <summary>
        /// Matches exactly four alphanumerics after vid_ and after pid_, ignoring case; letters
        /// outside hex pass the match but fail the hex parse in Parse.
        /// </summary>
        private static readonly Regex regex =
            new("vid_(?'vid'[a-zA-Z0-9]{4})&pid_(?'pid'[a-zA-Z0-9]{4})", RegexOptions.IgnoreCase);

        /// <summary>
        /// Key of the description the device reports over its bus, read with
        /// SetupDiGetDeviceProperty rather than the SPDRP registry-property call; the string
        /// becomes the port's Description.
        /// </summary>
        private static readonly SetupAPI.DEVPROPKEY DEVPKEY_Device_BusReportedDeviceDesc = new()
        {
            fmtid = new Guid(0x540b947e, 0x8b40, 0x45bc, 0xa8, 0xa2, 0x6a, 0x0b, 0x89, 0x4c, 0xbd, 0xa2),
            pid = 4
        };

        /// <summary>
        /// Keeps the present devices whose first hardware ID carries the requested vid and pid. The
        /// unmanaged buffer is reused for every property read, so each string is copied out with
        /// PtrToStringAuto before the next call overwrites it.
        /// </summary>
        [SupportedOSPlatform("windows7.0")]
        private static unsafe IEnumerable<SerialPortInfo> GetAllSerialPortsWindowsAsync(ushort vid, ushort pid)
        {
            const int ERROR_INSUFFICIENT_BUFFER = 122;
            var propertyType = SetupAPI.DEVPROPTYPE.DEVPROP_TYPE_EMPTY;
            int error;

            // One heap buffer for properties and one stack buffer for the registry port name serve
            // the whole loop, instead of allocating per device.
            using var unmanagedBuffer = new UnmanagedBuffer(BUFFER_SIZE);
            char* comPortSb = stackalloc char[1024];


            var serialPorts = new List<SerialPortInfo>();

            // DIGCF_PRESENT limits the set to devices currently connected; an invalid handle
            // leaves the result empty.
            using var hDevInfo = SetupAPI.SetupDiGetClassDevs(Guid.Empty, "USB", default, SetupAPI.DIGCF.DIGCF_PRESENT | SetupAPI.DIGCF.DIGCF_ALLCLASSES);

            if (!hDevInfo.IsInvalid)
            {
                var retValue = true;
                // SetupDiEnumDeviceInfo returns false once classIndex passes the last device in
                // the set, which ends the loop.
                for (uint classIndex = 0; retValue; classIndex++)
                {
                    if (retValue)
                    {
                        uint requiredSize = 0;
                        var propertyReferenceType = REG_VALUE_TYPE.REG_NONE;
                        // cbSize must be set before the enumeration call, or SetupAPI rejects the
                        // structure.
                        var sttDevInfo = new SetupAPI.SP_DEVINFO_DATA()
                        {
                            cbSize = (uint)Marshal.SizeOf(typeof(SetupAPI.SP_DEVINFO_DATA))
                        };
                        retValue = SetupAPI.SetupDiEnumDeviceInfo((SetupAPI.HDEVINFO)hDevInfo, classIndex, ref sttDevInfo);

                        if (retValue)
                        {
                            // This first call passes no buffer, only to learn the size.
                            // ERROR_INSUFFICIENT_BUFFER means the hardware ID exists and
                            // requiredSize holds its byte length; any other result skips the
                            // device.
                            SetupAPI.SetupDiGetDeviceRegistryProperty((SetupAPI.HDEVINFO)hDevInfo, ref sttDevInfo, SetupAPI.SPDRP.SPDRP_HARDWAREID, ref propertyReferenceType, IntPtr.Zero, 0,
                                ref requiredSize);
                            error = Marshal.GetLastWin32Error();
                            if (error == ERROR_INSUFFICIENT_BUFFER)
                            {
                                // Hardware IDs larger than the 1024-byte buffer are skipped rather
                                // than read truncated.
                                if (requiredSize <= BUFFER_SIZE)
                                {
                                    var isOk = SetupAPI.SetupDiGetDeviceRegistryProperty((SetupAPI.HDEVINFO)hDevInfo, ref sttDevInfo,
                                        SetupAPI.SPDRP.SPDRP_HARDWAREID, ref propertyReferenceType, unmanagedBuffer.Pointer, (uint)BUFFER_SIZE, ref requiredSize);
                                    if (isOk)
                                    {
                                        // The hardware ID property holds several null-separated
                                        // strings, and PtrToStringAuto stops at the first null, so
                                        // only the first ID is parsed, e.g.
                                        // usb\vid_0483&pid_5740&rev_0200.
                                        var results = Marshal.PtrToStringAuto(unmanagedBuffer.Pointer)!.ToLowerInvariant();

                                        var parsePidVid = Parse(results);
                                        if (parsePidVid.HasValue)
                                        {
                                            var (poolVid, poolPid) = parsePidVid.Value;
                                            var isMatchingVidPid = poolPid == pid && poolVid == vid;
                                            if (isMatchingVidPid)
                                            {
                                                var deviceDescription = string.Empty;

                                                var result1 = SetupAPI.SetupDiGetDeviceRegistryProperty((SetupAPI.HDEVINFO)hDevInfo, ref sttDevInfo, SetupAPI.SPDRP.SPDRP_DEVTYPE,
                                                    ref propertyReferenceType,
                                                    unmanagedBuffer.Pointer, 1024, ref requiredSize);
                                                if (result1)
                                                {
                                                    deviceDescription = Marshal.PtrToStringAuto(unmanagedBuffer.Pointer)!;
                                                }

                                                var busReportedDescription = string.Empty;

                                                // Reads the description the USB device itself
                                                // reports; it stays empty when the property is
                                                // missing.
                                                var result2 = SetupAPI.SetupDiGetDeviceProperty((SetupAPI.HDEVINFO)hDevInfo, ref sttDevInfo, in DEVPKEY_Device_BusReportedDeviceDesc, ref propertyType,
                                                    unmanagedBuffer.Pointer, 1024, ref requiredSize, 0);
                                                if (result2)
                                                {
                                                    busReportedDescription = Marshal.PtrToStringAuto(unmanagedBuffer.Pointer)!;
                                                }

                                                var comName = string.Empty;

                                                // The device's hardware registry key holds the
                                                // PortName value that gives the COM name for this
                                                // USB device.
                                                using var hDevRegKey = SetupAPI.SetupDiOpenDevRegKey((SetupAPI.HDEVINFO)hDevInfo, ref sttDevInfo, SetupAPI.DICS_FLAG.DICS_FLAG_GLOBAL,
                                                    0, SetupAPI.DIREG.DIREG_DEV, RegistryRights.ExecuteKey);
                                                if (hDevRegKey.IsInvalid)
                                                {
                                                    error = Marshal.GetLastWin32Error();
                                                    break;
                                                }

                                                {
                                                    const string PORT_NAME = "PortName";
                                                    // RegQueryValueEx takes the size in bytes, so 1024
                                                    // bytes fill half of the 1024-char stack buffer.
                                                    uint comPortCharLength = 1024;
                                                    var propValueType = REG_VALUE_TYPE.REG_NONE;
                                                    var lResult = AdvApi32.RegQueryValueEx((HKEY)hDevRegKey, PORT_NAME, IntPtr.Zero, out propValueType, (IntPtr)comPortSb, ref comPortCharLength);
                                                    if (lResult.Succeeded)
                                                    {
                                                        // The string constructor reads up to the first null
                                                        // character, which ends the REG_SZ value.
                                                        comName = new string(comPortSb);
                                                    }

                                                    // Devices whose key has no PortName value are left
                                                    // out.
                                                    if (!string.IsNullOrEmpty(comName))
                                                    {
                                                        serialPorts.Add(new SerialPortInfo(comName, IsSerialPortAccessible(comName), busReportedDescription));
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            error = Marshal.GetLastWin32Error();
                        }
                    }
                }
            }

            return serialPorts;
        }
        /// <summary>
        /// Opens the port exclusively and closes it straight away; a port held open elsewhere
        /// reports false. Off Windows a port is accessible when its path exists.
        /// </summary>
        internal static bool IsSerialPortAccessible(string portName)
        {
            if (string.IsNullOrWhiteSpace(portName)) throw new ArgumentException("Port name cannot be null, empty or whitespace");
            if (!OperatingSystem.IsWindows()) return File.Exists(portName);
            var result = false;
            // The \\.\ prefix opens the name in the device namespace, which COM10 and higher need;
            // FileShare.None makes the open fail while another handle holds the port.
            using var safeHandle = Kernel32.CreateFile(
                                  @"\\.\" + portName,
                                  Kernel32.FileAccess.FILE_GENERIC_READ | Kernel32.FileAccess.FILE_GENERIC_WRITE,
                                  FileShare.None,
                                  null,
                                  FileMode.Open,
                                  FileFlagsAndAttributes.FILE_ATTRIBUTE_DEVICE);
            if (!safeHandle.IsInvalid)
                result = true;
            safeHandle.Close();
            return result;

        }

        /// <summary>
        /// Returns None when no vid_XXXX&amp;pid_XXXX pair is found or when either part is not
        /// hexadecimal. For example, vid_0483&amp;pid_5740 yields vid 1155 and pid 22336, while
        /// vid_04g3 matches the pattern but fails the hex parse.
        /// </summary>
        internal static OptionalValue<(ushort vid, ushort pid)> Parse(string value)
        {
            var match = regex.Match(value);
            if (!match.Success) return OptionalValue.None<(ushort vid, ushort pid)>();
            var vidGroup = match.Groups["vid"];
            if (vidGroup is null) return OptionalValue.None<(ushort vid, ushort pid)>();
            var pidGroup = match.Groups["pid"];
            if (pidGroup is null) return OptionalValue.None<(ushort vid, ushort pid)>();

            if (!ushort.TryParse(vidGroup.Value, NumberStyles.HexNumber, null, out var vid))
                return OptionalValue.None<(ushort vid, ushort pid)>();

            if (!ushort.TryParse(pidGroup.Value, NumberStyles.HexNumber, null, out var pid))
                return OptionalValue.None<(ushort vid, ushort pid)>();

            return OptionalValue.Some((vid, pid));
        }
    }
}
