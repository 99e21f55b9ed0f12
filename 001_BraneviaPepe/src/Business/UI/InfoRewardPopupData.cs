/*
 * Holds a game item for a reward popup and a dispose callback.
 */
using System;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;

namespace Branevia.Pepe.Business.UI
{
    public class InfoRewardPopupData
    {
        public GIModel GameItem;
        public Action OnDisposeDelegate;
    }
}
