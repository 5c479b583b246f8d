/*
 * Ordered list of settings records, serialized by joining each record's bytes in insertion order,
 * so the order of Add calls is the byte order in the output. An empty list yields an empty array.
 */
using System.Collections.Generic;

namespace IglaLib.Stm.SettingsRev2
{
    public sealed class SettingsRecords
    {
        public List<SettingsRecord> Items { get; private set; }

        public SettingsRecords()
        {
            Items = new List<SettingsRecord>();
        }

        public void Add(SettingsRecord record)
        {
            Items.Add(record);
        }

        public byte[] toByteArray()
        {
            List<byte> data = new List<byte>();
            foreach (var record in Items) data.AddRange(record.toByteArray());
            return data.ToArray();
        }
    }
}
