/*
 * Pairs a settings header with its payload and serializes them as the two header bytes followed by
 * the payload. A null payload yields the header alone.
 */
using System.Linq;

namespace IglaLib.Stm.SettingsRev2
{
    public class SettingsRecord
    {
        public SettingsHeader Header { get; private set; }
        public byte[] Data { get; private set; }

        public SettingsRecord(SettingsHeader header, byte[] data)
        {
            Header = header;
            Data = data;
        }

        public byte[] toByteArray()
        {
            byte[] headerData = Header.toByteArray();
            return (Data != null) ? headerData.Concat(Data).ToArray() : headerData;
        }
    }
}
