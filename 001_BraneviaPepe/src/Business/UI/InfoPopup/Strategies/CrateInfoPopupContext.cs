/*
 * A smaller popup input: crate data and one delegate returning bool that opens the crate
 * instantly.
 */
using System;
using Branevia.Pepe.Core.PepePlatform.Facade;

namespace Branevia.Pepe.Business.UI.InfoPopup.Strategies
{
    public struct CrateInfoPopupContext
    {
        public Func<bool> OpenInstantCrate;
        public CrateDataInfo CrateData;
    }
}
