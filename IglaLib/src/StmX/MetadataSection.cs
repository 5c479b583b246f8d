/*
 * Holds the decoded metadata filled by both metadata parser revisions. Setters are internal, so
 * only this assembly can fill it. Revision 0 sets the fields directly and leaves Settings unset;
 * revision 1 copies most of them out of Settings and leaves Flags unset.
 */
using Author;
using System;
using IglaLib;

namespace IglaLib.StmX
{
	public class MetadataSection
	{
		/// <summary>
		/// Field widths, terminator included, used when revision 0 writes the descriptor name and
		/// version string.
		/// </summary>
		internal const int MaxDescriptorNameTextLengthWithTerminator = 32;
		internal const int MaxVersionStringTextLengthWithTerminator = 16;

		public byte Revision { get; internal set; }
		public GlobalConf.DEVICE_TYPE DeviceType { get; internal set; }
		public DescriptorInfo DescriptorInfo { get; internal set; }
		public ZeroTerminatedStringInfo DescriptorName { get; internal set; }
		public ZeroTerminatedStringInfo VersionString { get; internal set; }
		public STMFirmwareDateVersion VersionDate { get; internal set; }
		public uint StartAddress { get; internal set; }
		public uint CRC { get; internal set; }
		public NumericVersion FlasherMinVersion { get; internal set; }
		public NumericVersion NRFMinVersion { get; internal set; }
		public uint Flags { get; internal set; }
		public StmXSettings Settings { get; internal set; }
		internal MetadataSection() { }

	}// class.
}
