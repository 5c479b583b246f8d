/*
 * Holds a mutable, serializable pair of addresses that describes one interval, with a containment
 * test and a hex text form built by BinUtils.toHexString.
 */
using System;

namespace HexLib.CRC {
    [Serializable]
    public sealed class CRCInterval {
        public uint StartAddress { get; set; }
        public uint EndAddress { get; set; }

        public CRCInterval() { }

        public CRCInterval(uint startAddress, uint endAddress) {
            StartAddress = startAddress;
            EndAddress = endAddress;
        }

        public void ModifyInterval(uint startAddress, uint endAddress) {
            StartAddress = startAddress;
            EndAddress = endAddress;
        }

        /// <summary>
        /// Both ends are inclusive; if StartAddress exceeds EndAddress, no address matches.
        /// </summary>
        public bool InRange(uint address) {
            return address >= StartAddress && address <= EndAddress;
        }

        public override string ToString() {
            return string.Format("0x{0} - 0x{1}", BinUtils.toHexString(StartAddress), BinUtils.toHexString(EndAddress));
        }
    }
}
