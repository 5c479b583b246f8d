/*
 * Collects intervals and answers whether an address lies in any one of them.
 */
using System;
using System.Collections.Generic;

namespace HexLib.CRC {
    [Serializable]
    public sealed class CRCIntervals {
        public List<CRCInterval> Items { get; set; }

        public CRCIntervals() {
            Items = new List<CRCInterval>();
        }

        public CRCIntervals(List<CRCInterval> intervals) {
            Items = intervals;
        }

        public bool InRange(uint address) {
            // An empty list counts every address as in range, so having no intervals means no
            // restriction.
            if (Items.Count == 0) return true;

            foreach (CRCInterval interval in Items)
                if (interval.InRange(address)) return true;
            return false;
        }
    }
}
