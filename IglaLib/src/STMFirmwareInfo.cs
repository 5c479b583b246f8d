/*
 * Holds the fields decoded from an STM firmware description structure. The setters are protected
 * internal and the constructor is internal, so instances are built and filled within this library,
 * as STMInfoParser.ParseData and its revision parsers do.
 */
using System;
using Author.GlobalConf;
using HexLib.Binary;

namespace IglaLib
{
    public class STMFirmwareInfo
    {
        internal const int MaxDescriptorNameTextLengthWithTerminator = 15;
        internal const int MaxVersionStringTextLengthWithTerminator = 32;

        #region Публичные/защищенные свойства и поля
        public byte Revision { get; protected internal set; }
        public ushort MemorySize { get; protected internal set; }
        /// <summary>
        /// May be null when the date bytes could not be parsed.
        /// </summary>
        public STMFirmwareDateVersion Version { get; protected internal set; }
        public NumericVersion FlasherMinVersion { get; protected internal set; }
        public NumericVersion NRFMinVersion { get; protected internal set; }
        public uint PrimarySettingsPageAddress { get; protected internal set; }
        public uint SecondarySettingsPageAddress { get; protected internal set; }
        public DEVICE_TYPE DeviceType { get; protected internal set; }
        public STMFirmwareFlags Flags { get; protected internal set; }
        /// <summary>
        /// Null in revisions 0 and 1, which have no such field.
        /// </summary>
        public ZeroTerminatedStringInfo VersionString { get; protected internal set; }
        public DescriptorInfo DescriptorInfo { get; protected internal set; }
        public ZeroTerminatedStringInfo DescriptorName { get; protected internal set; }
        #endregion

        internal STMFirmwareInfo()
        {
        }
    }
}
