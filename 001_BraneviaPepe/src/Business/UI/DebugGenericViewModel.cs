/*
 * Drives a debug panel that spawns one row per item type under ItemsContainer, then sends the
 * chosen grant, level, inbox-message or bulk request through DebugGenericFacade. Start builds the
 * rows and wires each row's UpdateFilter to the SetFilter event, so one call to UpdateFilter
 * narrows every row at once. Each item request clears DebugItemInteractable, and the completion
 * callbacks turn it back on through Reset. Other buttons forward straight to ad, help, account,
 * error and reset services, while Update and OnEnable refresh the ad availability flags and the
 * player rating text.
 */
namespace Branevia.Pepe.Business.UI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using global::Assets.source.Business.UI;
    using Branevia.Messaging;
    using Branevia.Pepe.Assets.source.Business.UI;
    using Branevia.Pepe.Business.Gameplay.Inventory;
    using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
    using Branevia.Pepe.Business.Gameplay.NewPrank;
    using Branevia.Pepe.Business.Management;
    using Branevia.Pepe.Business.Manager.Data;
    using Branevia.Pepe.Common.MVVM;
    using Branevia.Pepe.Core.PepePlatform;
    using Branevia.Pepe.Core.PepePlatform.Errors;
    using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
    using Branevia.Pepe.Core.PepePlatform.Facade;
    using Branevia.Pepe.Core.PepePlatform.Model;
    using Branevia.Pepe.Core.PepePlatform.Services.Account;
    using Branevia.Pepe.Core.PepePlatform.Services.Advertisement;
    using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
    using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
    using Branevia.UI.Base;
    using global::Assets.source.Common;
    using Frictionless;
    using global::Pepe.Client.Services;
    using global::Pepe.Client.Services.Common.Model.Response;
    using global::Pepe.Client.Services.Service.Account.Player;
    using global::Pepe.Client.Services.Transport.Account.Player.V1;
    using global::Pepe.Client.Services.Transport.error;
    using UnityEngine;
    using UnityEngine.UI;

    public class DebugGenericViewModel : ViewModel
    {
        /// <summary>
        /// Parent transform for every row instantiated from ItemTypeTemplate.
        /// </summary>
        public Transform ItemsContainer;
        public DebugGenericItemTypeView ItemTypeTemplate;
        public PropertyBinding<bool> VideoAdAvailable;
        public PropertyBinding<bool> OfferWallAvailable;

        [SerializeField, Header("Text Input object")]
        private InputField _textInput;

        /// <summary>
        /// Inspector-configured item types; Start creates one row for each, in list order.
        /// </summary>
        public List<DebugGenericItemType> DebugGenericItemTypes;

        private DebugGenericFacade _debugFacade;

        public PropertyBinding<bool> DebugItemInteractable;

        public PropertyBinding<bool> DebugRevengeInteractable;

        public PropertyBinding<bool> DebugUpdateNameInteractable;

        public PropertyBinding<string> BuildInformation;

        public PropertyBinding<string> PlayerRatingInformation;

        public PropertyBinding<IEnumerable<string>> HelpMessageCount;

        private HelpFacade _helpFacade;

        /// <summary>
        /// The single Set Player Level row, created lazily by UpdateSetPlayerLevel and destroyed
        /// once the player is at max level.
        /// </summary>
        private DebugGenericItemTypeView _setLevelTypeViewModel;

        /// <summary>
        /// Experience curve used to turn a requested level into total XP.
        /// </summary>
        private GIExperience _experience;

        /// <summary>
        /// Account experience item whose id receives the XP increment instead of the progression
        /// item's id.
        /// </summary>
        private GIAccountExperience _accountExperience;

        private DebugGenericItemType _setLevelItemType;

        /// <summary>
        /// Set by OnDestroy so the asynchronous inbox-template callback skips adding a row to a
        /// destroyed panel.
        /// </summary>
        private bool _destroyed;

        /// <summary>
        /// Every row's UpdateFilter subscribes here, and UpdateFilter raises it with the search
        /// text.
        /// </summary>
        public event Action<string> SetFilter;

        protected void Start()
        {
            this._debugFacade = ServiceFactory.Instance.Resolve<DebugGenericFacade>();
            this._helpFacade = ServiceFactory.Instance.Resolve<HelpFacade>();

            LoadPlayerProgressionCurve();

            UpdateSetPlayerLevel();

            var itemTypeView = Instantiate(ItemTypeTemplate);
            itemTypeView.Initialize(EGenericItemType.AllMaterials, "All Materials and Characters", true, false, 1, 10000, 5000, ItemsContainer);

            itemTypeView.Initialize(EGenericItemType.AllCharacters, "All Materials and Characters", true, false, 1, 2000, 500, ItemsContainer);

            for (int i = 0; i < this.DebugGenericItemTypes.Count; i++)
            {
                var debugGenericItemTypeView = Instantiate(ItemTypeTemplate);
                debugGenericItemTypeView.Initialize(this.DebugGenericItemTypes[i], ItemsContainer);
                // Subscribing lets a single UpdateFilter call reach this row.
                SetFilter += debugGenericItemTypeView.UpdateFilter;
            }

            // All three button groups start enabled; the request handlers disable them until their
            // callbacks run.
            this.DebugItemInteractable.Value = true;
            this.DebugRevengeInteractable.Value = true;
            this.DebugUpdateNameInteractable.Value = true;

            // Inbox templates arrive asynchronously, so the Inbox Messages row is only added when
            // OnInboxMessagesReceived runs.
            _debugFacade.RequestListInboxMessageTemplates(this.OnInboxMessagesReceived);

            // Shows the service environment name and Application.version joined by a dash.
            this.BuildInformation.Value =
                PepeServiceConfiguration.Instance.EnvironmentName + " - " + Application.version;
        }

        private void OnDestroy()
        {
            _destroyed = true;
        }

        /// <summary>
        /// Polled every frame because ad load state changes outside this panel; each binding
        /// mirrors whether its ad is Loaded.
        /// </summary>
        private void Update()
        {
            this.VideoAdAvailable.Value =
                AdvertisementManager.RewardedVideo.State == EAdvertisementState.Loaded;
            this.OfferWallAvailable.Value =
                AdvertisementManager.Offerwall.State == EAdvertisementState.Loaded;
        }

        /// <summary>
        /// Both item lookups take the first item of their type; the hard cast on the progression
        /// item throws on a wrong type, while the as casts give null.
        /// </summary>
        private void LoadPlayerProgressionCurve()
        {
            var gameItemFacade = ServiceFactory.Instance.Resolve<GameItemFacade>();

            var playerProgression =
                (GIPlayerProgression)gameItemFacade.GetGameItemsByType(GameItemType.PlayerProgression)[0];

            this._experience =
                gameItemFacade.GetGameItemById(playerProgression.ExperienceReference, GameItemType.Unknown) as
                    GIExperience;

            this._accountExperience =
                gameItemFacade.GetGameItemsByType(GameItemType.AccountExperience)[0] as GIAccountExperience;
        }

        /// <summary>
        /// Offers levels from one above the current level up to the maximum; for example level 4 of
        /// 10 gives a range of 5 to 10 with 5 preselected.
        /// </summary>
        private void UpdateSetPlayerLevel()
        {
            var inventory =
                ServiceFactory.Instance.Resolve<InventoryFacade>();

            int maxLevel = inventory.PlayerExperience.MaxLevel;
            int currentLevel = inventory.PlayerExperience.Level;
            int currentMaxLevel = currentLevel + 1;

            if (currentLevel < maxLevel)
            {
                // Only the first call instantiates the row and sets its fixed type, checkbox and
                // range flags; later calls just move the range.
                if (_setLevelTypeViewModel == null)
                {
                    _setLevelTypeViewModel = Instantiate(ItemTypeTemplate);

                    _setLevelItemType.GameItemType = GameItemType.PlayerProgression;
                    _setLevelItemType.HasCheckbox = true;
                    _setLevelItemType.IsRange = true;
                }

                _setLevelItemType.RangeMin = currentMaxLevel;
                _setLevelItemType.RangeMax = maxLevel;
                _setLevelItemType.DesiredAmount = currentMaxLevel;
                _setLevelTypeViewModel.Initialize(_setLevelItemType, ItemsContainer);
                _setLevelTypeViewModel.LabelText.text = "Set Player Level";
                // Start is the only caller, so the row subscribes to SetFilter once.
                SetFilter += _setLevelTypeViewModel.UpdateFilter;
            }
            else if (_setLevelTypeViewModel != null)
            {
                // At max level no higher level remains, so an existing row is removed.
                Destroy(_setLevelTypeViewModel.gameObject);
            }
        }

        private void OnInboxMessagesReceived()
        {
            // The request can complete after the panel is destroyed, and then no row is created.
            if (_destroyed)
            {
                return;
            }

            // this is necessary because i can't create a new scriptableobject and name it properly
            var debugGenericItemTypeView = Instantiate(ItemTypeTemplate);
            debugGenericItemTypeView.Initialize(EGenericItemType.InboxMessage, "Inbox Messages", true, false, 1, 600, 60, ItemsContainer);

            SetFilter += debugGenericItemTypeView.UpdateFilter;
        }

        public void UpdateFilter(string text)
        {
            // The event is null until some row subscribes, so it is raised only when it has
            // listeners.
            if (this.SetFilter != null)
            {
                this.SetFilter(text);
            }
        }

        public void OnEnable()
        {
            // Fetches the player each time the panel is enabled; no error callback is passed, so
            // only a successful response updates the rating text.
            GetPlayer requestModel = new GetPlayer(
                    new TPlayer(),
                    success => { GetPlayerResponse(success); },
                    null);
            PepePlatformFacade.Instance().MakeRequest<TGetPlayerResponse, ErrorResponse>(requestModel);
            this.DebugUpdateNameInteractable.Value = true;
        }

        public void OnRequestButtonPress(DebugButtonBinding pOrigin)
        {
            // A game-item row grants its item through RequestItemIncrement, which reports back to
            // OnItemIncrementDone.
            DebugGenericGameItemView item = pOrigin.View as DebugGenericGameItemView;

            if (item != null)
            {
                this.DebugItemInteractable.Value = false;

                string itemId = item.Id;
                int itemAmount = item.Amount;

                // For the level row the amount is a target level, converted to the XP still
                // missing: curve XP 300 at level 4 plus 50 current XP gives 350, and target level
                // 6 at 900 XP sends 550.
                if (item.Item.Type == GameItemType.PlayerProgression)
                {
                    itemId = _accountExperience.Id;

                    var inventory =
                        ServiceFactory.Instance.Resolve<InventoryFacade>();

                    int currentLevel = inventory.PlayerExperience.Level;
                    int currentXp = inventory.PlayerExperience.CurrentLevelXp;
                    int playerTotalExp = this._experience.GetExperienceFromLevel(currentLevel) + currentXp;
                    int expDiff = this._experience.GetExperienceFromLevel(itemAmount) - playerTotalExp;
                    // Picking a level at or below the current one sends zero rather than a
                    // negative increment.
                    itemAmount = Math.Max(expDiff, 0);
                }

                this._debugFacade.RequestItemIncrement(
                    itemId,
                    itemAmount,
                    item.IsSharedModel,
                    this.OnItemIncrementDone);
            }

            // A generic row carries one of the built-in inbox or bulk actions, each finishing
            // through Reset.
            DebugGenericItemView genericItem = pOrigin.View as DebugGenericItemView;

            if (genericItem != null)
            {
                this.DebugItemInteractable.Value = false;
                switch (genericItem.Type)
                {
                    case EGenericItemType.InboxMessage:
                        // Amount is in minutes, so 60 becomes 3,600,000 milliseconds.
                        long milliseconds = genericItem.Amount * 60 * 1000;

                        this._debugFacade.RequestSendInboxMessage(
                            genericItem.Id,
                            milliseconds,
                            this.Reset);
                        break;
                    case EGenericItemType.AllMaterials:
                        var materials = ServiceFactory.Instance.Resolve<GameItemFacade>()
                                                      .GetGameItemsByType(GameItemType.Material);

                        // Materials whose names contain legacy or deprecated, in any letter case,
                        // are left out of the bulk grant.
                        materials.RemoveAll(x => x.Name.IndexOf("legacy", StringComparison.OrdinalIgnoreCase) >= 0
                                                 || x.Name.IndexOf("deprecated", StringComparison.OrdinalIgnoreCase) >= 0);
                        this._debugFacade.RequestMultipleItems(materials, genericItem.Amount, Reset);
                        break;
                    case EGenericItemType.AllCharacters:
                        // Characters are granted without any name filter.
                        var characters = ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemsByType(GameItemType.Character);
                        this._debugFacade.RequestMultipleItems(characters, genericItem.Amount, Reset);
                        break;
                }
            }
        }

        public void OnRequestHelpButtonPress()
        {
            this._helpFacade.RequestSupport(true);
        }

        public void OnResetTutorialButtonPress()
        {
        }

        public void OnMaximizeTierStarsPress()
        {
            this._debugFacade.RequestMaximizeTierStars();
        }

        private void GetPlayerResponse(TGetPlayerResponse obj)
        {
            this.PlayerRatingInformation.Value = "Rating: " + obj.Player.PlayerRating;
        }

        private void OnItemIncrementDone(PlayerItem requestedItem)
        {
            // A null result still reaches Reset, so the buttons re-enable even when no item comes
            // back.
            if (requestedItem != null)
            {
                switch (requestedItem.Type)
                {
                    // A granted crate is registered and opened in the crates popup, and this panel
                    // hides itself.
                    case EPlayerItemType.Crate:
                        var crateFacade = ServiceFactory.Instance.Resolve<CrateFacade>();
                        crateFacade.RegisterNewCrate(requestedItem as PlayerItemCrate);
                        UIManager.Instance.ChangeState("CRATES_POPUP");

                        this.gameObject.SetActive(false);

                        break;
                }
            }
            
            this.Reset();
        }

        public void OnForceUpdate()
        {
            var serviceErrorNotifier = ServiceFactory.Instance.Resolve<ServiceErrorNotifier>();
            // Raises an account INVALID_PLAYER_CLIENT error through the service error notifier.
            var error = new ServerError(EServiceErrorGroup.Account, TECustomErrorType.INVALID_PLAYER_CLIENT, null);
            serviceErrorNotifier.NotifyServiceError(error);
        }

        public void OnForceServerError()
        {
            var rand = UnityEngine.Random.value;
            Array values = Enum.GetValues(typeof(TECustomErrorType));
            // Scales the random value by the number of enum values; 20 values and 0.37 give index
            // 7.
            var randomIndex = (int)(values.Length * rand);
            Debug.Log("Random error code : " + (int)values.GetValue(randomIndex) + " - " + (TECustomErrorType)values.GetValue(randomIndex));

            // The drawn code is sent as a critical error in the Unknown group.
            ServiceFactory.Instance.Resolve<ClientServices>().CriticalError(
                null,
                new ServerError(EServiceErrorGroup.Unknown, (TECustomErrorType)values.GetValue(randomIndex), null));
        }

        public void OnResetGame()
        {
            // Records the reset in analytics before handing off to the scene manager's reset.
            AnalyticsManager.Instance.TrackClientReset("Debug reset", false);
            ServiceFactory.Instance.Resolve<PepeSceneManager>().ResetGame();
        }

        private void Reset()
        {
            // enable the buttons again after we have confirmation
            DebugItemInteractable.Value = true;
        }

        public void UpdateName()
        {
            // Names need at least two characters; the button stays disabled until
            // UpdateNameResponse runs.
            if (_textInput.text.Length > 1 && !string.IsNullOrEmpty(_textInput.text))
            {
                this.DebugUpdateNameInteractable.Value = false;
                AccountSystem.Instance.ChangePlayerName(_textInput.text, this.UpdateNameResponse);
            }
        }

        public void SetAsTarget()
        {
        }

        public void LoadOfferWall()
        {
            // Requests an offerwall only when none is loaded; the flag comes from Update.
            if (!this.OfferWallAvailable.Value)
            {
                AdvertisementManager.LoadOfferwall();
            }
        }

        public void ShowOfferWall()
        {
            AdvertisementManager.ShowOfferwall();
        }

        public void LoadVideoAd()
        {
            AdvertisementManager.LoadRewardedVideo();
        }

        public void ShowVideoAd()
        {
            AdvertisementManager.ShowRewardedVideo();
        }

        private void UpdateNameResponse(bool success)
        {
            // Broadcasts PlayerNameMessage whether or not the change succeeded, then re-enables
            // the button.
            MessageRouter.RaiseMessage(new PlayerNameMessage());
            this.DebugUpdateNameInteractable.Value = true;
        }
    }
}
