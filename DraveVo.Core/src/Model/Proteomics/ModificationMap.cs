/*
 * Maps each modification position to the highest probability added for it, and enumerates the
 * resulting pairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DraveVo.Core.Model.Proteomics
{
    public class ModificationMap : IEnumerable<KeyValuePair<int, float>>
    {
        private readonly Dictionary<int, float> map = new Dictionary<int, float>();

        public void Add(int position, float probability = 100)
        {
            // A missing position reads as 0, so the first add stores its own probability. For
            // example, adding 40, then 90, then 60 at position 3 leaves 90.
            map.TryGetValue(position, out float currentProbability);
            map[position] = Math.Max(currentProbability, probability);
        }

        public IEnumerator<KeyValuePair<int, float>> GetEnumerator()
        {
            return map.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
