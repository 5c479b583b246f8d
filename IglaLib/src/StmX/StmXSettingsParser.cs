/*
 * Turns a raw settings area into StmXSettings: a run of records opened by a preamble record and
 * closed by a terminating record, followed by a data area that blob records point into. Parsing
 * checks the preamble, walks the records, fills each blob from the data area, then decodes the
 * optional descriptor code and name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Author.GlobalConf;

namespace IglaLib.StmX
{
    public class OriginalSettingsParserPreambleNotFoundException : Exception
    {
        public OriginalSettingsParserPreambleNotFoundException()
        {
        }
    }

    internal static class StmXSettingsParser
    {
        public const uint Preamble = 0xDEADBEEF;

        public static StmXSettings ParseData(byte[] data)
        {
            int pos = 0;
            var pars = new List<StmXParameterContainer>();

            // The first record must have the preamble id, a 32-bit value equal to Preamble, or the
            // whole parse is rejected.
            var first = StmXParameterContainer.FromData(data, pos);
            bool first_condition = first.Header.Id == PARAM_ID_TYPE.PARAM_ID_PREAMB
                && first.Header.State == PARAM_DATA_TYPE.PARAM_32_t
                && BitConverter.ToUInt32(first.Value, 0) == Preamble;
            if (!first_condition)
                throw new OriginalSettingsParserPreambleNotFoundException();

            while (true)
            {
                // Restarts at 0, so the preamble record is kept in the list too; without a
                // terminator a later header read runs past the array and throws.
                var p = StmXParameterContainer.FromData(data, pos);
                pars.Add(p);
                pos += p.RecordSize;
                if (p.Header.Id == PARAM_ID_TYPE.PARAM_ID_TERMINATE)
                    break;
            }

            // pos now sits just past the terminating record, the base for blob shifts: records
            // ending at byte 40 with Shift 4 and Len 6 give bytes 44 to 49.
            foreach (var p in pars)
            {
                if (p.Header.State == PARAM_DATA_TYPE.PARAM_BLB_t)
                {
                    p.Value = data.Skip(pos + p.Shift).Take(p.Len).ToArray();
                }
            }

            DescriptorInfo desc_info = null;
            ZeroTerminatedStringInfo desc_name = null;
            var desc_pcont = pars.FirstOrDefault(PARAM_ID_TYPE.PARAM_ID_DSCR_CODE);
            if (desc_pcont != null)
                desc_info = DescriptorInfo.FromByteArray(desc_pcont.Value, 0);

            var desc_nameCont = pars.FirstOrDefault(PARAM_ID_TYPE.PARAM_ID_DSCR_NAME);
            if (desc_nameCont != null)
            {
                desc_name = ZeroTerminatedStringInfo.FromByteArray(desc_nameCont.Value, 0, 32);
            }
            return new StmXSettings(pars, desc_info, desc_name);
        }
    }
}
