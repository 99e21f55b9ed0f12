/*
 * Converts the server unlock status into client form: an enabled flag and a list of client lock
 * reasons, mapped one to one from the transport values. UpdateLockReasons refills the same list
 * instead of replacing it, so code holding the list sees the new reasons.
 */
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes.Requirements;
using Pepe.Client.Services.Transport.Battle.Campaign.V2;

namespace Branevia.Pepe.Business.Gameplay.Inventory.Campaign
{
    public class UnlockStatus
    {
        /// <summary>
        /// Written directly by BaseCampaignEntity.UpdateStatus on each refresh.
        /// </summary>
        public bool Enabled;
        public List<ELockReason> LockReasons;

        public UnlockStatus(TUnlockStatus obj)
        {
            Enabled = obj.Enabled;
            LockReasons = new List<ELockReason>(obj.LockReasonList.Count);
            for (int i = 0; i < obj.LockReasonList.Count; ++i)
            {
                LockReasons.Add(MakeReason(obj.LockReasonList[i]));
            }
        }

        public void UpdateLockReasons(List<TELockReason> objLockReasonList)
        {
            LockReasons.Clear();
            for (int i = 0; i < objLockReasonList.Count; ++i)
            {
                LockReasons.Add(MakeReason(objLockReasonList[i]));
            }
        }

        /// <summary>
        /// Any transport value without a case here maps to ELockReason.None, so the output list
        /// always has as many entries as the input.
        /// </summary>
        private static ELockReason MakeReason(TELockReason reason)
        {
            switch(reason)
            {
            case TELockReason.BelowLevel: return ELockReason.BelowLevel;
            case TELockReason.BelowLeague: return ELockReason.BelowLeague;
            case TELockReason.LockedByDay: return ELockReason.LockedByDay;
            case TELockReason.MissingPrevious: return ELockReason.MissingPrevious;
            case TELockReason.MissingCharacter: return ELockReason.MissingCharacter;
            case TELockReason.CampaignDisabled: return ELockReason.CampaignDisabled;
            case TELockReason.AboveLevel: return ELockReason.AboveLevel;
            default: return ELockReason.None;
            }
        }
    }
}
