/*
 * Looks up parameters in a list by id with a linear scan: duplicates resolve to the earliest
 * record, and no match gives null.
 */
using System.Collections.Generic;
using Author.GlobalConf;

namespace IglaLib.StmX
{
    public static class StmXParameterContainerExtensions
    {
        public static StmXParameterContainer FirstOrDefault(this IReadOnlyList<StmXParameterContainer> self, PARAM_ID_TYPE id)
        {
            for (var i = 0; i < self.Count; ++i)
                if (self[i].Header.Id == id)
                    return self[i];

            return null;
        }

        /// <summary>
        /// Throws if Value is null or empty.
        /// </summary>
        public static byte AsU8(this StmXParameterContainer self) => self.Value[0];
    }
}
