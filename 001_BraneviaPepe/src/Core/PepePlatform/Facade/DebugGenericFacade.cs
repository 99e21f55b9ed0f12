/*
 * Declares two plain data holders, one naming a template by name and id and one giving a house
 * identifier with X, Y and Z coordinates. It also declares a facade whose debug request methods
 * all have empty bodies, so calling them changes nothing and none of the callbacks passed in is
 * ever invoked.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;

namespace Branevia.Pepe.Core.PepePlatform.Facade
{
    public sealed class DebugGenericBasicItem
    {
        public string TemplateName;
        public string TemplateId;
    }

    public sealed class HouseAndPositionData
    {
        public string HouseIdentifier;
        public int CoordX;
        public int CoordY;
        public int CoordZ;
    }

    public class DebugGenericFacade
    {
        public DebugGenericFacade()
        {
        }

        public void RequestSkipFtue()
        {
        }

        public void RequestMaximizeTierStars()
        {
        }

        public void RequestItemIncrement(string itemId, int amount, bool sharedModel, Action<PlayerItem> callback)
        {
        }

        public void RequestListInboxMessageTemplates(Action onSuccess)
        {
        }

        public void RequestSendInboxMessage(string templateId, long durationInMillis, Action callback)
        {
        }

        public void RequestMultipleItems(List<GIModel> allMaterialGIs, int itemViewAmount, Action reset)
        {
        }
    }
}
