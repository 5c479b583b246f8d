/*
 * Reads and writes the fixed 80-byte revision 0 metadata block, with the fields in the same order
 * in both directions.
 */
using Author;
using System;
using System.IO;
using System.Linq;

namespace IglaLib.StmX
{
	public class MetadataSectionParserRev0 : MetadataSectionParser
	{
		public override byte Revision => 0;
		public override int DataSize => 80;

		internal MetadataSectionParserRev0() { }

		/// <summary>
		/// Offsets from pos: revision 0, device type 4, descriptor info 8, name 12 to 43, version
		/// string 44 to 59, date 60, start address 64, CRC 68, flasher minimum 72, NRF minimum 74,
		/// and flags 76. 76 + 4 = 80 = DataSize.
		/// </summary>
		public override void ParseData(byte[] data, int pos)
		{
			// The revision and the device type each take 4 bytes but are narrowed to a byte and a
			// short.
			Info.Revision = (byte)BitConverter.ToUInt32(data, pos);
			pos += 4;

			Info.DeviceType = (GlobalConf.DEVICE_TYPE)(short)BitConverter.ToUInt32(data, pos);
			pos += 4;

			Info.DescriptorInfo = DescriptorInfo.FromByteArray(data, pos);
			pos += 4;

			Info.DescriptorName = ZeroTerminatedStringInfo.FromByteArray(data, pos, 32);
			pos += 32;

			Info.VersionString = ZeroTerminatedStringInfo.FromByteArray(data, pos, 16);
			pos += 16;

			Info.VersionDate = STMFirmwareDateVersion.FromHexData(data, pos);
			pos += 4;

			Info.StartAddress = BitConverter.ToUInt32(data, pos);
			pos += 4;

			Info.CRC = BitConverter.ToUInt32(data, pos);
			pos += 4;

			Info.FlasherMinVersion = NumericVersion.FromHexData(data, pos, 2);
			pos += 2;

			Info.NRFMinVersion = NumericVersion.FromHexData(data, pos, 2);
			pos += 2;

			Info.Flags = BitConverter.ToUInt32(data, pos);
		}

		/// <summary>
		/// Writes each field at the width ParseData reads it. The name and version string are
		/// zero-padded to 32 and 16 bytes and throw if they are too long to keep a terminator.
		/// Every reference field of Info must be set first.
		/// </summary>
		public override byte[] Data()
		{
			using (MemoryStream ms = new MemoryStream())
			{
				using (BinaryWriter bw = new BinaryWriter(ms))
				{
					bw.Write((uint)Info.Revision);
					bw.Write((uint)Info.DeviceType);
					bw.Write(Info.DescriptorInfo.toByteArray());
					bw.Write(Info.DescriptorName.toByteArray(MetadataSection.MaxDescriptorNameTextLengthWithTerminator));
					bw.Write(Info.VersionString.toByteArray(MetadataSection.MaxVersionStringTextLengthWithTerminator));
					bw.Write(Info.VersionDate.ToRawData(false));
					bw.Write(Info.StartAddress);
					bw.Write(Info.CRC);
					bw.Write(Info.FlasherMinVersion.toByteArray2());
					bw.Write(Info.NRFMinVersion.toByteArray2());
					bw.Write(Info.Flags);
				}
				ms.Flush();
				return ms.ToArray();
			}
		}// function.

		/// <summary>
		/// Revision 0 accepts exactly 80 bytes and nothing else.
		/// </summary>
		public override bool IsValidDataSize(uint dataSize)
		{
			return DataSize == dataSize;
		}

	}// class.

}// namespace.
