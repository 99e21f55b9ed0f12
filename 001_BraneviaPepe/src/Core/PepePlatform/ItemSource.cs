/*
 * Plain mutable holder that pairs a source kind and model with its related items.
 */
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;

namespace Branevia.Pepe.Core.PepePlatform
{
    public class ItemSource
    {
        public ESourceType Type;
        public GIModel Source;
        /// <summary>
        /// This is null until a caller assigns a list.
        /// </summary>
        public List<GIBaseItem> RelatedItems;
    }
}
