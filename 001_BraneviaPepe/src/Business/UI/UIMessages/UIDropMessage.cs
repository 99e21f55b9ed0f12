/*
 * A UI message that carries an array of item drop entities, with the type written out by its full
 * namespace.
 */
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;

namespace Branevia.Pepe.Business.UI.UIMessages
{
    public struct UIDropMessage
    {
        public Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.GIItemDropEntity[] Drops;
    }
}
