/*
 * Produces the Intel HEX records for a revision 2 settings page written at the firmware's
 * secondary settings page address. GenerateSettings builds the open-code record followed by the
 * revision record. Their bytes are split into data records of at most 16 bytes. A CRC is computed
 * over a page-sized image holding those bytes and written into the page's last four bytes. A
 * single extended linear address record comes before all of them, so the page is expected to stay
 * within one 64 KiB segment.
 */
using IglaLib;
using HexLib;
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

namespace IglaLib.Stm.SettingsRev2
{
	public sealed class SettingsSectionRev2
	{
		public uint Address { get; private set; }
		public uint PageSize { get; private set; }
		public string OpenCode { get; private set; }

		public SettingsSectionRev2(STMFirmwareInfo info, string openCode)
		{
			Address = info.SecondarySettingsPageAddress;
			// The page size is the distance between the two settings pages, in either order. For
			// example, primary 0x0800F800 and secondary 0x0800FC00 give 0x400 bytes.
			PageSize = (info.SecondarySettingsPageAddress > info.PrimarySettingsPageAddress) ? (info.SecondarySettingsPageAddress - info.PrimarySettingsPageAddress) : (info.PrimarySettingsPageAddress - info.SecondarySettingsPageAddress);
			OpenCode = openCode;
		}

		public List<IntelHexRecord> toHexRecordsList()
		{
			SettingsRecords settings = GenerateSettings();
			byte[] settingsData = settings.toByteArray();
			List<IntelHexRecord> result = new List<IntelHexRecord>();

			result.Add(new IntelHexExtendedLinearAddressRecord(BinUtils.HIWORD(Address)));
			result.AddRange(IntelHexDataRecordsFromByteArray(settingsData));
			result.Add(GenerateSettingsCRCRecord(settingsData));
			return result;
		}

		private SettingsRecords GenerateSettings()
		{
			SettingsRecords result = new SettingsRecords();
			result.Add(new SettingsOpenCodeRecord(OpenCode));
			result.Add(new SettingsRevisionNumber());
			return result;
		}

		private IntelHexDataRecord GenerateSettingsCRCRecord(byte[] settingsData)
		{
			// The CRC covers the whole page image, so the bytes after the settings data come from
			// what FirmwareArray returns, not from any emitted record.
			byte[] flashData = BinUtils.FirmwareArray((int)PageSize);
			for (int i = 0; i < settingsData.Length; i++) flashData[i] = settingsData[i];
			uint crc = SettingsCRC32.Calculate(flashData);
			byte[] returnCrc4Bytes = BitConverter.GetBytes(crc);
			// With PageSize 0x400 the CRC goes at offset 0x3FC, the last four bytes of the page,
			// stored in host byte order.
			int len = flashData.Length - returnCrc4Bytes.Length;
			uint recordAddress = (uint)(Address + len);
			return new IntelHexDataRecord(BinUtils.LOWORD(recordAddress), returnCrc4Bytes);
		}

		private List<IntelHexRecord> IntelHexDataRecordsFromByteArray(byte[] data)
		{
			List<IntelHexRecord> result = new List<IntelHexRecord>();
			ushort offset = BinUtils.LOWORD(Address);
			// Example: 38 bytes give records of 16, 16 and 6 bytes at low-word offsets +0, +16 and
			// +32.
			int count16 = (int)(data.Length / 16);
			int rest16 = data.Length % 16;
			for (int i = 0; i < count16; i++)
			{
				byte[] data16 = data.Skip(i * 16).Take(16).ToArray();
				result.Add(new IntelHexDataRecord(offset, data16));
				offset += (ushort)data16.Length;
			}

			if (rest16 > 0)
			{
				byte[] dataRest = data.Skip(count16 * 16).Take(rest16).ToArray();
				result.Add(new IntelHexDataRecord(offset, dataRest));
			}
			return result;
		}
	}// class.
}
