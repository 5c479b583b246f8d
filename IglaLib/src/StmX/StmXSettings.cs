/*
 * Holds the parsed parameter records of a settings area and offers typed reads of them. Each
 * extension looks a parameter up by id, returns null when it is absent, and otherwise converts its
 * Value bytes into a device type, ASCII text, a 32-bit address or a version. ToByteArray rebuilds
 * the area by writing every record in list order, then appending all blob bytes in that same
 * order.
 */
using System;
using System.Collections.Generic;
using Author.GlobalConf;
using System.Text;

namespace IglaLib.StmX
{
    public static class StmXSettingsExtensions
    {
        public static DEVICE_TYPE? DeviceType(this StmXSettings self)
        {
            var c = self.GetById(PARAM_ID_TYPE.PARAM_ID_DEV_TYPE);
            if (c == null)
                return null;

            // Only the first byte is used; an empty Value throws.
            return (DEVICE_TYPE)c.Value[0];
        }

        public static STMFirmwareDateVersion VersionDate(this StmXSettings self)
        {
            var c = self.GetById(PARAM_ID_TYPE.PARAM_ID_VERS);
            if (c == null)
                return null;

            return STMFirmwareDateVersion.FromHexData(c.Value, 0);
        }

        public static ZeroTerminatedStringInfo VersionString(this StmXSettings self)
        {
            var c = self.GetById(PARAM_ID_TYPE.PARAM_ID_SOFT_VER);
            if (c == null)
                return null;

            // Decodes every byte of Value as ASCII, so any zero bytes reach the constructor as
            // characters.
            return new ZeroTerminatedStringInfo(Encoding.ASCII.GetString(c.Value));
        }

        public static uint? StartAddress(this StmXSettings self)
        {
            var c = self.GetById(PARAM_ID_TYPE.PARAM_ID_START_ADDR);
            if (c == null)
                return null;

            // Reads the first four bytes in machine byte order; a Value shorter than four bytes
            // throws.
            return BitConverter.ToUInt32(c.Value, 0);
        }

        public static NumericVersion MinFlasherVersion(this StmXSettings self)
        {
            var c = self.GetById(PARAM_ID_TYPE.PARAM_ID_MIN_FLSH_VER);
            if (c == null)
                return null;

            // Passes the whole value length, so the version spans as many bytes as the record
            // holds.
            return NumericVersion.FromHexData(c.Value, 0, c.Value.Length);
        }

        public static NumericVersion MinNrfVersion(this StmXSettings self)
        {
            var c = self.GetById(PARAM_ID_TYPE.PARAM_ID_MIN_NRF_VER);
            if (c == null)
                return null;

            return NumericVersion.FromHexData(c.Value, 0, c.Value.Length);
        }
    }

    public class StmXSettings
    {
        public List<StmXParameterContainer> Items { get; private set; }

        public DescriptorInfo DescriptorInfo { get; private set; }

        public ZeroTerminatedStringInfo DescriptorName { get; private set; }

        internal StmXSettings(List<StmXParameterContainer> items, DescriptorInfo desc_info, ZeroTerminatedStringInfo desc_name)
        {
            Items = items;
            DescriptorInfo = desc_info;
            DescriptorName = desc_name;
        }

        public StmXParameterContainer GetById(PARAM_ID_TYPE id) => Items.FirstOrDefault(id);

        public bool TryGetById(PARAM_ID_TYPE id, out StmXParameterContainer parameter)
        {
            parameter = GetById(id);
            return parameter != null;
        }

        /// <summary>
        /// Blob records add their shift and length to the record part and their bytes to the tail;
        /// Shift and Len are written as stored, not recomputed from where the bytes land in the
        /// tail.
        /// </summary>
        public byte[] ToByteArray()
        {
            var header_data = new List<byte>();
            var blob_data = new List<byte>();
            foreach (var item in Items)
            {
                header_data.AddRange(item.ToByteArray());
                if (item.IsBlob)
                    blob_data.AddRange(item.Value);
            }

            if (blob_data.Count > 0)
                header_data.AddRange(blob_data);

            return header_data.ToArray();
        }
    }
}
