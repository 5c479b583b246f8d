/*
 * Declares enums for CAN settings: bit-rate choices numbered 0 through 9 with Unknown as 10,
 * identifier kind, and filter mode.
 */
using System.Runtime.CompilerServices;

using DORNEVAN.Common.Buffers;
using DORNEVAN.Common.Utils;

namespace DORNEVAN.Transport.Can.CanProg.Internal
{

    internal enum CanSpeed
    {
        Kb1000 = 0,
        Kb800 = 1,
        Kb500 = 2,
        Kb250 = 3,
        Kb125 = 4,
        Kb100 = 5,
        Kb83dot3 = 6,
        Kb62dot5 = 7,
        Kb50 = 8,
        Kb33dot3 = 9,

        Unknown = 10
    }

    internal enum CanIdType : uint
    {
        /// <summary>
        /// All bits set, so Unknown cannot collide with the 0 and 1 identifier kinds.
        /// </summary>
        Unknown = 0xFFFFFFFF,
        StandardId = 0,
        ExtendedId = 1
    }

    internal enum FilterType : int
    {
        Unknown = 0,
        ByMask = 1,
        ById = 2,
    }

}
