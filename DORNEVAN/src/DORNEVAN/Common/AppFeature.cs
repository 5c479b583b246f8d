/*
 * Holds a Guid and an int as a mutable pair, with no validation or behaviour.
 */
using System;

namespace DORNEVAN.Common
{
    public class AppFeature
    {
        public Guid App { get; set; }
        public int Feature { get; set; }
    }
}
