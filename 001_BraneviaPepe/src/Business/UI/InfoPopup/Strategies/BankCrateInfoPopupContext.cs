/*
 * Popup input with crate, bank and matchmaking data, plus two delegates returning bool that open
 * the crate the normal way or instantly.
 */
using System;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Model;

namespace Branevia.Pepe.Business.UI.InfoPopup.Strategies
{
    public struct BankCrateInfoPopupContext
    {
        public CrateDataInfo CrateData;
        public BankDataInfo BankData;
        public MatchmakingEntry MatchmakingEntry;
        public Func<bool> OpenCrate;
        public Func<bool> OpenInstantCrate;
    }
}
