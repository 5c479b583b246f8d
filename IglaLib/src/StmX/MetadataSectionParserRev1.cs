/*
 * Reads and writes the revision 1 metadata block. It has a 20-byte fixed part ending in a settings
 * length, followed by that many bytes of settings, which StmXSettingsParser decodes. The
 * descriptor, version and minimum-version fields of Info are then copied out of the parsed
 * settings rather than read from the block.
 */
using Author;
using System;
using System.Linq;
using System.IO;

namespace IglaLib.StmX
{
	public class MetadataSectionParserRev1 : MetadataSectionParser
	{
		public override byte Revision => 1;
		public override int DataSize => 20;

		internal MetadataSectionParserRev1() { }

		public override void ParseData(byte[] data, int pos)
		{
			Info.Revision = (byte)BitConverter.ToUInt32(data, pos);
			pos += 4;
			Info.DeviceType = (GlobalConf.DEVICE_TYPE)(short)BitConverter.ToUInt32(data, pos);
			pos += 4;
			Info.StartAddress = BitConverter.ToUInt32(data, pos);
			pos += 4;
			Info.CRC = BitConverter.ToUInt32(data, pos);
			pos += 4;
			int settingsSize = (int)BitConverter.ToUInt32(data, pos);
			pos += 4;
			// If fewer bytes remain than the declared size, Take returns only what is left, so the
			// settings parser receives a shorter array.
			byte[] settingsData = data.Skip(pos).Take(settingsSize).ToArray();
			Info.Settings = StmXSettingsParser.ParseData(settingsData);
			Info.DescriptorInfo = Info.Settings.DescriptorInfo;
			Info.DescriptorName = Info.Settings.DescriptorName;
			Info.VersionString = Info.Settings.VersionString();
			Info.VersionDate = Info.Settings.VersionDate();
			Info.FlasherMinVersion = Info.Settings.MinFlasherVersion();
			Info.NRFMinVersion = Info.Settings.MinNrfVersion();
		}

		public override byte[] Data()
		{
			using (MemoryStream ms = new MemoryStream())
			{
				using (BinaryWriter bw = new BinaryWriter(ms))
				{
					bw.Write((uint)Info.Revision);
					bw.Write((uint)Info.DeviceType);
					bw.Write(Info.StartAddress);
					bw.Write(Info.CRC);
					byte[] settings = Info.Settings.ToByteArray();
					// The length is written just before the settings, so Data returns 20 +
					// settings length bytes.
					bw.Write((uint)settings.Length);
					bw.Write(settings);
				}
				ms.Flush();
				return ms.ToArray();
			}
		}

		public override bool IsValidDataSize(uint dataSize)
		{
			// Only a minimum is checked because the settings part has variable length.
			return dataSize >= DataSize;
		}

	}// class.
}
