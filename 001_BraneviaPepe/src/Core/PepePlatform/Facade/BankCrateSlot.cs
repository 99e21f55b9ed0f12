/*
 * Plain data holder for one bank slot: its name, item and player-item ids, region, the crate it
 * holds and its status. It has public mutable fields and no logic, and they default to null or the
 * enum's zero value.
 */
using Branevia.Messaging;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.Storage;
using Frictionless;
using Pepe.Client.Services.Service.CrateLogic;
using Pepe.Client.Services.Transport.CrateLogic.Crate.V1;

namespace Branevia.Pepe.Core.PepePlatform.Facade
{
    public class BankCrateSlot
    {
        public string BankName;
        public string BankItemId;
        public string BankPlayerItemId;
        public string BankRegionId;
        public CrateDataInfo Crate;
        public BankSlotStatus Status;
        public BankCrateSlot()
        {
        }
    }
}
