/*
 * Client model of a battle-mode entry that wraps each prioritized reference of a TBattleModes
 * object in a GIReference, keeping their order.
 */
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Pepe.Client.Services.Transport.Data.Game.Item.Battle;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes
{
    public class GIBattleMode : GIBaseItem
    {
        public List<GIReference> BattleModesReferences { get; private set; }

        public override GameItemType Type
        {
            get { return GameItemType.BattleMode; }
        }

        public GIBattleMode(TBattleModes tBattleModes) : base(tBattleModes.Id, tBattleModes.Name,
            tBattleModes.RequiredPlayerLevel, tBattleModes.AssetsMap)
        {
            // Capacity matches the source count, since exactly one GIReference is made per source
            // reference.
            BattleModesReferences = new List<GIReference>(tBattleModes.BattleModesReferences.Count);
            for (int i = 0; i < tBattleModes.BattleModesReferences.Count; i++)
            {
                BattleModesReferences.Add(new GIReference(tBattleModes.BattleModesReferences[i]));
            }
        }

        public override void Copy(GIModel newItem)
        {
            GIBattleMode item = newItem as GIBattleMode;
            if (item == null)
            {
                return;
            }

            // The list instance is kept and refilled with newItem's own GIReference objects, so
            // both items then point at the same reference objects.
            BattleModesReferences.Clear();
            BattleModesReferences.AddRange(item.BattleModesReferences);
            base.Copy(newItem);
        }
    }
}
