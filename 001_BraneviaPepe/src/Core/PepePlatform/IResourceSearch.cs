/*
 * Abstract client sub-service whose subclasses return the item sources for a game item id.
 */
using System.Collections.Generic;

namespace Branevia.Pepe.Core.PepePlatform
{
	public abstract class IResourceSearch : IClientSubService
	{
		public abstract IList<ItemSource> FindResource(string gameItemId);

        protected IResourceSearch(ClientServices pParent) : base(pParent)
        {
        }
    }
}
