/*
 * Tracks one tutorial step's progress, converted from a tutorial-step transport record, and
 * refreshes it through Copy; the two-argument constructor builds the same item as the one-argument
 * one.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Pepe.Client.Services.Transport.Data.Player.Item.Tutorial;

namespace Branevia.Pepe.Business.Gameplay.Inventory
{
    /// <summary>
    /// The player's progress through one tutorial step: when it began and when each substep ended.
    /// </summary>
    [Serializable]
    public class PlayerItemTutorialStep : PlayerItem
    {
        public bool Started;
        public bool Completed;
        public long BeginTime;
        /// <summary>
        /// One entry per finished substep, as the record sends them; non-null after construction,
        /// but possibly empty.
        /// </summary>
        public List<long> EndTimes = new List<long>();

        public PlayerItemTutorialStep()
        {
            Type = EPlayerItemType.TutorialStep;
        }

        public PlayerItemTutorialStep(TPlayerTutorialStep obj) : this()
        {
            PlayerItemId = obj.Id;
            ItemId = obj.ItemId;
            Quantity = obj.Quantity;
            ClientData = obj.ClientData;
            Started = obj.Started;
            Completed = obj.Completed;
            BeginTime = obj.BeginTime;
            // A null list from the record becomes empty, and a present one is copied into a new
            // list.
            EndTimes = obj.EndTimes != null ? new List<long>(obj.EndTimes) : new List<long>();
        }

        public PlayerItemTutorialStep(TPlayerTutorialStep obj, GITutorialStep gameItem) : this(obj)
        {
        }

        public override void Copy(PlayerModel src)
        {
            // Base fields are copied from any source, but the step fields only when src is a
            // tutorial step.
            base.Copy(src);
            var item = src as PlayerItemTutorialStep;
            if (item == null)
            {
                return;
            }

            Started = item.Started;
            Completed = item.Completed;
            BeginTime = item.BeginTime;
            // Unlike the constructor, Copy shares the source's EndTimes list.
            EndTimes = item.EndTimes;
        }
    }
}
