/*
 * Abstract client sub-service that reports where a game item can be obtained, as lists of
 * ItemSource.
 */
using System;
using System.Collections.Generic;

namespace Branevia.Pepe.Core.PepePlatform.Services.ResourceSearch
{
    public abstract class IResourceSearch : IClientSubService
    {
        public EventHandler OnFindResourceLookupTargetsFinished;

        public abstract IList<ItemSource> FindResource(String gameItemId);

        /// <summary>
        /// Returns nothing itself; the OnFindResourceLookupTargetsFinished handler and
        /// GetLastResourceLookupTargetsResponse are how this type exposes its results.
        /// </summary>
        public abstract void FindResourceLookupTargets(String gameItemId);

        public abstract IList<ItemSource> GetLastResourceLookupTargetsResponse(String gameItemId);

        protected IResourceSearch(ClientServices pParent) : base(pParent)
        {
        }
    }
}
