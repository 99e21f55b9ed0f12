/*
 * Event data carrying the id of the selected store.
 */
using System;

namespace Branevia.Pepe.Core.PepePlatform.Facade.Store
{
    public class StoreSelectedEventArgs : EventArgs
    {
        public string SelectedStoreId;
    }
}
