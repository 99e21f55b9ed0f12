/*
 * Base for the campaign, chapter, act and stage models. It holds the unlock requirements that
 * subclass constructors register and the localization key map, and lets callers look up a
 * requirement by lock reason. Registration order matters, since both lookups scan the list from
 * the front and return the first match.
 */
using System.Collections.Generic;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes.Requirements;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Pepe.Client.Services.Transport.Data.Game.Config.Asset;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes
{
    public abstract class GIBaseCampaignItem : GIBaseItem, ILocalizableItem
    {
        private List<ICampaignEntityRequirement> _requirements;
        private Dictionary<string, string> _localizationMap;

        protected GIBaseCampaignItem(string id, string name, short requiredPlayerLevel,
            Dictionary<TEAssetType, string> assetsMap, Dictionary<string, string> localizationMap) : base(id, name, requiredPlayerLevel, assetsMap)
        {
            _requirements = new List<ICampaignEntityRequirement>();
            _localizationMap = localizationMap;
        }

        protected void RegisterUnlockRequirement(ICampaignEntityRequirement req)
        {
            _requirements.Add(req);
        }

        public ICampaignEntityRequirement GetUnlockRequirement(ELockReason reason)
        {
            // Returns the first requirement of that lock type, or null when none was registered.
            return _requirements.Find(p => p.GetLockType() == reason);
        }

        public override void Copy(GIModel newItem)
        {
            GIBaseCampaignItem item = newItem as GIBaseCampaignItem;
            if (item == null)
            {
                return;
            }
            // Both collections are taken by reference, so after Copy this item and newItem share
            // one requirement list and one map.
            _requirements = item._requirements;
            _localizationMap = item._localizationMap;
            base.Copy(newItem);
        }

        /// <summary>
        /// Scans in registration order, not in the order of reasons. For a chapter that registered
        /// a weekday check before its level checks, a reasons list naming both lock types returns
        /// the weekday requirement. Returns null if nothing matches.
        /// </summary>
        public ICampaignEntityRequirement GetFirstUnlockRequirement(List<ELockReason> reasons)
        {
            for (int i = 0; i < _requirements.Count; i++)
            {
                if (reasons.Contains(_requirements[i].GetLockType()))
                {
                    return  _requirements[i];
                }
            }

            return null;
        }

        public string GetLocalizationKey(string keyType)
        {
            if (_localizationMap == null)
            {
                return string.Empty;
            }
            string key;
            _localizationMap.TryGetValue(keyType, out key);
            return key;
        }
    }
}
