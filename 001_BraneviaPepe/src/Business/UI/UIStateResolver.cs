/*
 * Takes the player from a game item, store, gacha tag or stage id to the matching screen. Each
 * public method first selects something on a facade (city item, store, gacha or act) and then
 * usually changes the UIManager state, so the selection is already in place when the new state
 * begins. City navigation also raises EventMoveTo and, for buildings, EventZoomTo through
 * MessageRouter, with a position derived from the entity. The four facades are resolved once from
 * ServiceFactory in the constructor, so they must be registered before an instance is created.
 */
using Branevia.Pepe.Business.Gameplay.CityBuilding.Characters;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Events;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Campaign;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.NewPrank;
using Branevia.Pepe.Business.Management;
using Branevia.Pepe.Business.Manager;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.UI.Base;
using Branevia.UI.Base.Data;
using Frictionless;
using UnityEngine;
using MessageRouter = Branevia.Messaging.MessageRouter;

namespace Branevia.Pepe.Business.UI
{
    /// <summary>
    /// Class to handle the UI stack changes with complex UI flows
    /// </summary>
    public class UIStateResolver 
    {
        /// <summary>
        /// Each facade field is set once in the constructor and serves one path: gacha for
        /// GotoGacha, city for GoToCityEntityDialog, shop for both GoToStore overloads, battle mode
        /// for GoToStageRelatedAct.
        /// </summary>
        private readonly GachaFacade _gachaFacade;
        private readonly CityFacade _cityFacade;
        private readonly ShopFacade _shopFacade;
        private readonly BattleModeFacade _battleModeFacade;

  
        /// <summary>
        /// Added to the entity's z, which becomes the y of the EventMoveTo target, and used for
        /// characters only; an entity at x 10, z 20 gives a target of (10, 15).
        /// </summary>
        private const float _characterPosXOffset = -5f;
        /// <summary>
        /// Building target offsets add 3 to x and subtract 3 from z, so an entity at x 10, z 20
        /// gives a target of (13, 17).
        /// </summary>
        private const float _buildingPosXOffset = 3f;
        private const float _buildingPosZOffset = -3f;
        /// <summary>
        /// Sent as the zoom of EventZoomTo, only on the building path; selecting a character raises
        /// no zoom.
        /// </summary>
        private const float _buildingCamZoom = 0f;


        /// <summary>
        /// The fields are readonly, so they are fixed to whatever ServiceFactory returns at
        /// construction time.
        /// </summary>
        public UIStateResolver() {
            _gachaFacade = ServiceFactory.Instance.Resolve<GachaFacade>();
            _cityFacade = ServiceFactory.Instance.Resolve<CityFacade>();
            _shopFacade = ServiceFactory.Instance.Resolve<ShopFacade>();
            _battleModeFacade = ServiceFactory.Instance.Resolve<BattleModeFacade>();
        }

   
        /// <summary>
        /// Selects the item in the city by PlayerItemId and, only when that succeeds, looks up its
        /// scene entity by ItemId and navigates by item type. A failed selection leaves both the UI
        /// state and the view untouched. Types other than Character and Building keep the selection
        /// but change nothing else.
        /// </summary>
        public void GoToCityEntityDialog(PlayerItem item) {
            if (_cityFacade.SelectCityItemByPlayerItemId(item.PlayerItemId)) {
                // GetEntity must return an object here, because its transform position is read
                // right away.
                GameObject entity = _cityFacade.GetEntity(item.ItemId);
                Vector3 entityPos = entity.transform.position;

                switch (item.Type)
                {
                    case EPlayerItemType.Character:
                        // For characters the move is raised before the state change, and
                        // SelectCharacter runs last, once CITY_BUILDER has been entered.
                        MessageRouter.RaiseMessage(new EventMoveTo
                                                   {
                                                       position = new Vector2(entityPos.x,entityPos.z+ _characterPosXOffset )
                                                   });

                        UIManager.Instance.ChangeState(UIStateConstants.CITY_BUILDER);
                        // The entity or one of its descendants must carry a CityCharacterControl;
                        // by default GetComponentInChildren searches only the entity and its
                        // active children.
                        entity.GetComponentInChildren<CityCharacterControl>().SelectCharacter();

                        break;

                    case EPlayerItemType.Building:

                        // For buildings the state changes first and the move and zoom are raised
                        // afterwards, the reverse of the character order.
                        UIManager.Instance.ChangeState(UIStateConstants.CITY_BUILDER);
              
                        MessageRouter.RaiseMessage(new EventMoveTo
                                                   {
                                                       position = new Vector2(entityPos.x + _buildingPosXOffset, entityPos.z + _buildingPosZOffset)
                                                   });

                        MessageRouter.RaiseMessage(new EventZoomTo {
                                                        zoom = _buildingCamZoom
                                                        });

                        // Only building items that are a PlayerItemBuildingBank select a bank and
                        // open the bank info panel.
                        if (item is PlayerItemBuildingBank itemBank) {
                            // BankFacade is resolved at this point rather than kept in a field;
                            // the bank is selected by ItemId before BANK_INFO is entered after
                            // CITY_BUILDER.
                            ServiceFactory.Instance.Resolve<Pepe.Core.PepePlatform.Facade.BankFacade>().SelectBank(itemBank.ItemId);

                            UIManager.Instance.ChangeState(UIStateConstants.BANK_INFO);
                        }

                        break;
                    default:
                        break;
                }


            }
        }

        /// <summary>
        /// Selects the store by enum value, then opens SHOP_GENERIC with the enum member's name as
        /// the "context" entry.
        /// </summary>
        public void GoToStore(EStoreIdentifier identifier) {
            _shopFacade.SelectStore(identifier);
            UIManager.Instance.ChangeState(UIStateConstants.SHOP_GENERIC, true, new UIContext{{"context", identifier.ToString()}});
        }


        /// <summary>
        /// Follows the same flow as the enum overload, but selects by the store item and takes the
        /// context from its StoreIdentifier, so both overloads give the panel the same context for
        /// the same store.
        /// </summary>
        public void GoToStore(PlayerItemStore store) {
            _shopFacade.SelectStore(store);
            UIManager.Instance.ChangeState(UIStateConstants.SHOP_GENERIC, true, new UIContext { { "context", store.StoreIdentifier.ToString() } });
        }

        public void GotoGacha(string gachaTag = null)
        {
            // A null or empty tag falls back to "gacha_premium": GotoGacha() and GotoGacha("")
            // both select "gacha_premium", while GotoGacha("x") selects "x".
            _gachaFacade.SelectGacha(string.IsNullOrEmpty(gachaTag) ? "gacha_premium" : gachaTag);
            UIManager.Instance.ChangeState(UIStateConstants.GACHA);
        }

        /// <summary>
        /// Looks the stage up in BattleModeFacade.Stages and selects its act; an unknown id does
        /// nothing, and this method changes no UI state in either case.
        /// </summary>
        public void GoToStageRelatedAct(string stageId) {
            if(_battleModeFacade.Stages.TryGetValue(stageId, out var stageInfo)) {
                _battleModeFacade.SelectAct(stageInfo.Act);
            }
        }

    }
}
