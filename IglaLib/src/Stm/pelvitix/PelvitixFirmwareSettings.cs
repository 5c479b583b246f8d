/*
 * Holds Pelvitix device settings and packs them into the fixed 8-byte block that
 * Pelvitix2SettingsPageGeneratorcs puts in its HEX records. Two factory methods supply defaults
 * through a private constructor, and each factory sets every property itself.
 */
using HexLib;

namespace IglaLib.stm.pelvitix
{
	public sealed class PelvitixFirmwareSettings
	{
		public const int DataSize = 8;

		public byte MotionSensorLevel { get; set; }
		public bool BlockingByIgnitionEnabled { get; set; }
		public bool BlockingByTransmissionEnabled { get; set; }
		public ushort ResistiveMatrixU { get; set; }
		public ushort DividerR { get; set; }

		public PelvitixFirmwareSettings(byte motionSensorLevel, bool blockingByIgnitionEnabled, bool blockingByTransmissionEnabled, ushort resistiveMatrixU, ushort dividerR)
		{
			MotionSensorLevel = motionSensorLevel;
			BlockingByIgnitionEnabled = blockingByIgnitionEnabled;
			BlockingByTransmissionEnabled = blockingByTransmissionEnabled;
			ResistiveMatrixU = resistiveMatrixU;
			DividerR = dividerR;
		}

		private byte BlockingModeByte()
		{
			// Ignition blocking is bit 0 and transmission blocking is bit 1. Both enabled gives 3,
			// the Mini defaults give 2, and the Pelvitix-2 defaults give 0.
			int bit_0 = BlockingByIgnitionEnabled ? 1 << 0 : 0;
			int bit_1 = BlockingByTransmissionEnabled ? 1 << 1 : 0;
			return (byte)(bit_0 | bit_1);
		}

		public byte[] toByteArray()
		{
			// Layout: byte 0 is the motion sensor level, byte 1 the blocking mode,
			// ResistiveMatrixU starts at byte 2 and DividerR at byte 4. Any byte not written stays
			// zero because the new array is zero-filled.
			byte[] data = new byte[DataSize];
			data[0] = MotionSensorLevel;
			data[1] = BlockingModeByte();
			data.SetDataEx(2, ResistiveMatrixU.toByteArray());
			data.SetDataEx(4, DividerR.toByteArray());
			return data;
		}

		/// <summary>
		/// Used only by the factory methods below.
		/// </summary>
		private PelvitixFirmwareSettings()
		{

		}

		#region Settings Factory

		/// <summary>
		/// Pelvitix Mini defaults differ from Pelvitix-2 only in enabling transmission blocking.
		/// </summary>
		public static PelvitixFirmwareSettings DefaultPelvitixMiniSettings()
		{
			PelvitixFirmwareSettings settings = new PelvitixFirmwareSettings();
			settings.MotionSensorLevel = 4;
			settings.BlockingByIgnitionEnabled = false;
			settings.BlockingByTransmissionEnabled = true;
			settings.ResistiveMatrixU = 5000;
			settings.DividerR = 2400;
			return settings;
		}

		public static PelvitixFirmwareSettings DefaultPelvitix2Settings()
		{
			PelvitixFirmwareSettings settings = new PelvitixFirmwareSettings();
			settings.MotionSensorLevel = 4;
			settings.BlockingByIgnitionEnabled = false;
			settings.BlockingByTransmissionEnabled = false;
			settings.ResistiveMatrixU = 5000;
			settings.DividerR = 2400;
			return settings;
		}

		#endregion

	}// class.
}
