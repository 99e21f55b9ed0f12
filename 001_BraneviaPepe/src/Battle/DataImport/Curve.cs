/*
 * Stores a per-level value table in which the list index is the level and index 0 is a
 * placeholder, and clamps out-of-range lookups to the ends of the table.
 */
using System.Collections.Generic;

namespace Branevia.Pepe.Battle.DataImport
{
    public class Curve
    {
        public string Name;
        public List<float> Values = new List<float>();
        
        public Curve()
        {

        }

        public float Evaluate(int level)
        {
            // With fewer than two entries only the placeholder can exist, so 0 is returned.
            if (this.Values.Count < 2)
            {
                return 0;
            }
            // Levels below 1 read level 1, and levels past the end read the last value; with
            // Values {0, 5, 7}, level 9 gives 7.
            if (level < 1)
            {
                return this.Values[1];
            }
            if (level >= this.Values.Count)
            {
                return this.Values[this.Values.Count - 1];
            }
            return this.Values[level];
        }

        private void ExpandTo(int level)
        {
            // Pads up to and including index level with copies of the last value, or with 0 when
            // the list is empty.
            while (this.Values.Count <= level)
            {
                if (this.Values.Count == 0)
                {
                    this.Values.Add(0);
                }
                else
                {
                    this.Values.Add(this.Values[this.Values.Count - 1]);
                }
            }
        }

        public void Add(int level, float value)
        {
            // The value lands at index level only when the list had at most level entries; on a
            // longer list it is appended after the existing entries.
            this.ExpandTo(level-1);
            this.Values.Add(value);
        }

        public void AddOrIncrement(int level, float value)
        {
            // Padding first guarantees that the index exists, so the value is added to the padded
            // or existing entry.
            this.ExpandTo(level);
            this.Values[level] += value;
        }
    }
}
