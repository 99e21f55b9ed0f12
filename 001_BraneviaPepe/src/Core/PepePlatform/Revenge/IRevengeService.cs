/*
 * Declares the revenge sub-service contract: a per-bank stolen crate lookup answered through
 * callbacks, a periodic revenge list refresh, a crate list request, and a revenge item list that
 * only subclasses may assign.
 */
using Branevia.Pepe.Core.PepePlatform.Model;
using Facade = Branevia.Pepe.Core.PepePlatform.Facade;

using Pepe.Client.Services.Common.Model.Response;
using System;
using Errors = Branevia.Pepe.Core.PepePlatform.Errors;

namespace Branevia.Pepe.Core.PepePlatform.Revenge
{
    public abstract class IRevengeService : IClientSubService
    {
        protected IRevengeService(ClientServices pParent) : base(pParent)
        {
        }

        public System.Collections.Generic.List<Branevia.Pepe.Business.Gameplay.Inventory.PlayerItemRevenge> RevengeList { get; protected set; }

        /// <summary>
        /// The error callback may be left out; the success callback gets the lookup result for the
        /// given bank slot, player and bank.
        /// </summary>
        public abstract void GetBankStolenCrateEntry(Facade.BankSlotStatus bankSlotStatus, string playerId, string bankId, Action<BankStolenCrateEntryResult> successCallback, Action<ErrorResponse> errorCallback = null);
        public abstract void GetRevengeList();
        public abstract void RequestCratesList();
    }
}
