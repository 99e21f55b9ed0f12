/*
 * Bundles a reward id, a title localization key, a list of drop entries and an optional close
 * callback (null unless one is passed), and its constructor only copies these four arguments.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;

namespace Branevia.Pepe.Business.UI
{
    public class RewardDropContext
    {
        public string RewardId;
        public string LocalizedTitleKey;
        public List<GIItemDropEntity> DropList;
        public Action CloseAction;

        public RewardDropContext(string rewardId, string localizedTitleKey, List<GIItemDropEntity> dropList,
            Action closeAction = null)
        {
            RewardId = rewardId;
            LocalizedTitleKey = localizedTitleKey;
            DropList = dropList;
            CloseAction = closeAction;
        }
    }
}
