/*
 * Message types for building requests, unlocks, region reveals, reward drops and evolution
 * results. Most derive from PurchasedItemMessage and pass an existing one to its constructor,
 * adding only a distinct type, so receivers tell the events apart by type. NewRegionMessage adds
 * the region config and a set of flags, and both its constructors create the flag object so it is
 * not null after construction.
 */
using Branevia.Pepe.Business.Gameplay.Prank.Data;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using System.Collections.Generic;

namespace Branevia.Pepe.Core.PepePlatform.Facade 
{
	public class RequestedAcquireBuilding
	{
		public string BuildingId;
		
		public RequestedAcquireBuilding(string buildingId)
		{
			BuildingId = buildingId;
		}
	}

    public class NewCharacterUnlockedMessage : PurchasedItemMessage {
        public NewCharacterUnlockedMessage(PurchasedItemMessage obj) : base(obj) { }
    }

    public class NewBuildingMessage : PurchasedItemMessage {
        public NewBuildingMessage() { }
        public NewBuildingMessage(PurchasedItemMessage obj) : base(obj) { }
    }

    public class NewRegionMessage : PurchasedItemMessage
    {
        /// <summary>
        /// Three independent flags, all false on creation, one per region unlock step: icon, fog
        /// and material.
        /// </summary>
        public class RegionRoutineSemaphore
        {
            public bool UnlockIcon;
            public bool UnlockFog;
            public bool ChangeMaterial;
        }

        public RegionConfig Region;
        public RegionRoutineSemaphore RoutineSemaphore;

        public NewRegionMessage()
        {
            RoutineSemaphore = new RegionRoutineSemaphore();
        }

        public NewRegionMessage(RegionConfig region, PurchasedItemMessage item) : base(item)
        {
            Region = region;
            RoutineSemaphore = new RegionRoutineSemaphore();
        }
    }

    public class NewBuildingReadyMessage : PurchasedItemMessage {
        public NewBuildingReadyMessage(PurchasedItemMessage obj) : base(obj) { }
    }

    public class RewardDropMessage
    {
        public readonly string RewardId;
        public readonly List<GIItemDropEntity> Drops;

        /// <summary>
        /// The fields are readonly, but the drop list is held by reference, so changes to the
        /// passed list show through Drops.
        /// </summary>
        public RewardDropMessage(string rewardId, List<GIItemDropEntity> obj)
        {
            RewardId = rewardId;
            Drops = obj;
        }
    }

    /// <summary>
    /// Has no fields; only its type carries meaning.
    /// </summary>
    public class RequestCharacterEvolutionResultMessage {
        public RequestCharacterEvolutionResultMessage() { }
    }
}
