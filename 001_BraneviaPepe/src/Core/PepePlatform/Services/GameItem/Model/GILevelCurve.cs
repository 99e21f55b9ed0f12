/*
 * Turns a transport level curve into a dictionary from level to value, plus a declared maximum
 * level. Copy refills the existing dictionary from another curve, so references to LevelCurve stay
 * valid.
 */
using System.Collections.Generic;
using Pepe.Client.Services.Transport.Data.Game.Item.LevelCurve;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    /// <summary>
    /// item data model for player level curve
    /// </summary>
    [System.Serializable]
    public class GILevelCurve : GIBaseItem
    {
        public GILevelCurve(TLevelCurve obj)
        : base(obj.Id, obj.Name, obj.RequiredPlayerLevel, obj.AssetsMap)
        {
            // MaxLevel is taken as given and is not checked against the entries.
            MaxLevel = obj.MaxLevel;

            LevelCurve = new Dictionary<int, int>();

            foreach (KeyValuePair<short, TLevelCurveEntry> e in obj.LevelCurveEntries)
            {
                // Short keys widen to int, and duplicates cannot occur because they come from a
                // dictionary.
                LevelCurve.Add(e.Key, e.Value.Value);
            }
        }

        override public GameItemType Type
        {
            get { return GameItemType.LevelCurve; }
        }

        public short MaxLevel { get; private set; }

        public Dictionary<int, int> LevelCurve { get; private set; }

        public override void Copy(GIModel newItem)
        {
            GILevelCurve item = newItem as GILevelCurve;

            if (item != null)
            {
                MaxLevel = item.MaxLevel;

                // Clearing and re-adding keeps the same dictionary instance, so holders of
                // LevelCurve see the new values.
                LevelCurve.Clear();

                foreach (KeyValuePair<int, int> e in item.LevelCurve)
                {
                    LevelCurve.Add(e.Key, e.Value);
                }

                base.Copy(item);
            }
        }
    }
}
