/*
 * Runs a large info popup by passing its content and button handling to one strategy, chosen by
 * the current UI state of the POPUP layer. On show, it builds a table from state names to
 * strategies once and resets its bindings. It then looks up the strategy for the current state,
 * hands it the payload stored by SetData, and calls the strategy's OnShow. Button and navigation
 * handlers forward to that strategy, and ClosePopup also disables the popup layer. Each strategy
 * gets this view model in its constructor, and the extra bindings here cover layout, timers,
 * navigation buttons and alliance player scores.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.UI.InfoPopup.Strategies;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util.UI;
using Branevia.Pepe.Business.Gameplay.Inventory.LiveOps.Alliance;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Business.UI.Store;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using UnityEngine;
using Frictionless;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.UI.Base;

namespace Branevia.Pepe.Business.UI.InfoPopup
{
    public class LargeInfoPopupViewModel : BaseInfoButtonViewModel
    {
        #region CONVARS

        #endregion
        #region PROPERTIES

        #endregion

        #region INSPECTOR REFERENCES
        public Sprite GemIcon;
        #endregion
        #region REGULAR ATTRIBUTES

        public PropertyBinding<bool>  IsAlliancePlayersLoaded       = new PropertyBinding<bool>();
        public PropertyBinding<EInfoPopupLayout>  Layout       = new PropertyBinding<EInfoPopupLayout>();
        public PropertyBinding<bool>  EnableHeaderOnConversionButton      = new PropertyBinding<bool>();
        public PropertyBinding<bool>  EnableSpinGachaButton      = new PropertyBinding<bool>();
        public PropertyBinding<bool>  EnableGetStarsButton         = new PropertyBinding<bool>();

        public PropertyBinding<bool>  EnableBattleButton             = new PropertyBinding<bool>();

        public PropertyBinding<bool>  EnableYellowButton             = new PropertyBinding<bool>();
        public PropertyBinding<bool>  EnableRevengeButton            = new PropertyBinding<bool>();
        public PropertyBinding<bool>  EnableUnderAttackButton        = new PropertyBinding<bool>();
        public PropertyBinding<bool>  EnableLeftButton               = new PropertyBinding<bool>();
        public PropertyBinding<bool>  EnableRightButton              = new PropertyBinding<bool>();
        public PropertyBinding<bool>  EnableUpButton                 = new PropertyBinding<bool>();
        public PropertyBinding<bool>  UpButtonInteractable           = new PropertyBinding<bool>();
        public PropertyBinding<bool>  EnableDownButton               = new PropertyBinding<bool>();
        public PropertyBinding<bool>  DownButtonInteractable         = new PropertyBinding<bool>();
        public PropertyBinding<bool>  EnableSecondaryButton          = new PropertyBinding<bool>();

        public PropertyBinding<bool>  EnableLowerTimer        = new PropertyBinding<bool>();
        public PropertyBinding<bool>  EnableUpperTimer        = new PropertyBinding<bool>();

        public PropertyBinding<string>  YellowButtonText             = new PropertyBinding<string>();

        public PropertyBinding<bool> EnableNavigationButtons         = new PropertyBinding<bool>();
        public PropertyBinding<bool> EnableNextText                  = new PropertyBinding<bool>();

        public PropertyBinding<List<PlayerScore>>    PlayersScore  = new PropertyBinding<List<PlayerScore>>();
        public PropertyBinding<Sprite>  ResourceIcon  = new PropertyBinding<Sprite>();
        public PropertyBinding<Color>  ResourceIconColor  = new PropertyBinding<Color>();
        public PropertyBinding<bool>  GachaIsRegional  = new PropertyBinding<bool>();
        public PropertyBinding<string> UpperText  = new PropertyBinding<string>();
        public PropertyBinding<string> LowerText  = new PropertyBinding<string>();
        [Header("Gacha Info Spin Button Icon Color")]
        public Color defaultIconColor;

        /// <summary>
        /// Chosen in OnShow. TryGetValue writes null to its out argument when the state has no
        /// entry, and OnHide and ClosePopup check for that null.
        /// </summary>
        InfoPopupStrategy _strategy = null;
        /// <summary>
        /// The payload from SetData, kept until OnShow passes it to the strategy through
        /// SetContext.
        /// </summary>
        object _data = null;

        /// <summary>
        /// Created on the first OnShow and reused afterwards, so each strategy instance lives
        /// across repeated shows of this view model.
        /// </summary>
        private Dictionary<string, InfoPopupStrategy> _strategies;
        
        #endregion

        #region METHODS

        public LargeInfoPopupViewModel()
        {
        }

        /// <summary>
        /// The data reaches a strategy only in the next OnShow, so it has to be set before the
        /// popup is shown.
        /// </summary>
        public override void SetData(object data)
        {
            base.SetData(data);

            _data = data;
        }

        public override void OnShow()
        {
            base.OnShow();

            if (_strategies == null)
            {
                // The capacity of 7 matches the seven state entries below.
                _strategies = new Dictionary<string, InfoPopupStrategy>(7)
                {
                    { "GENERIC_INFO_POPUP_STORE", new StoreInfoPopupStrategy(this)},
                    { "GENERIC_INFO_POPUP_BANK_CRATE", new BankCrateInfoPopupStrategy(this)},
                    { "GENERIC_INFO_POPUP_MATCHMAKING_CRATE", new MatchmakingInfoPopupStrategy(this)},
                    { "GENERIC_INFO_POPUP_GACHA_WHEEL", new GachaInfoPopupStrategy(this)},
                    { "GENERIC_INFO_POPUP_ALLIANCE_CRATE", new AllianceCrateInfoPopupStrategy(this)},
                    { "GENERIC_INFO_POPUP_CRATE", new CrateInfoPopupStrategy(this)},
                    { "GENERIC_INFO_POPUP_SOLO_STAR_CRATE", new SoloStarCrateInfoPopupStrategy(this)},

                };
            }

            // The previous popup's values are cleared before any strategy fills the bindings.
            Reset();
            ResetButtons();
            // The current popup state string picks the strategy. For example,
            // "GENERIC_INFO_POPUP_GACHA_WHEEL" maps to GachaInfoPopupStrategy.
            string currentUiState = UIManager.Instance.CurrentStates[(int)eLayers.POPUP];
            if (!_strategies.TryGetValue(currentUiState,out _strategy))
            {
                // An unknown state is logged, and the bindings stay in their reset state.
                Debug.LogErrorFormat("[LargeInfoPopupViewModel::OnShow] Couldn't found the proper strategy to handle UI STATE: {0}",currentUiState);
                return;
            }

            // The context has to be set before the strategy's OnShow, which runs on it.
            _strategy.SetContext(_data);
            _strategy.OnShow();        
        }

        public override void OnHide()
        {
            // The base call disposes the limited-time clock before the strategy gets its own hide
            // hook.
            base.OnHide();   
            if (_strategy != null)
            {
                _strategy.OnHide();
            }
        }

        /// <summary>
        /// Extends the base reset with the timer placement flags and the alliance-loaded flag.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            EnableHeaderOnConversionButton.Value = false;
            IsAlliancePlayersLoaded.Value = false;
            EnableLowerTimer.Value = false;
            EnableUpperTimer.Value = false;
        }

        public override void ResetButtons()
        {
            base.ResetButtons();
            EnableHeaderOnConversionButton.Value = false;
            EnableSpinGachaButton.Value = false;
            EnableGetStarsButton.Value = false;
            EnableYellowButton.Value = false;
            EnableRevengeButton.Value = false;
            EnableUnderAttackButton.Value = false;
            EnableLeftButton.Value = false;
            EnableRightButton.Value = false;
            EnableUpButton.Value = false;
            UpButtonInteractable.Value = false;
            DownButtonInteractable.Value = false;
            EnableDownButton.Value = false;
            EnableSecondaryButton.Value = false;
            EnableNavigationButtons.Value = false;
            EnableBattleButton.Value = false;
        }

        /// <summary>
        /// This and the navigation handlers below call the strategy chosen in OnShow.
        /// </summary>
        public override void OnPrimaryAction()
        {
            _strategy.OnPrimaryAction();
        }


        /// <summary>
        /// The strategy's close hook runs before the layer is disabled.
        /// </summary>
        public void ClosePopup()
        {
            if (_strategy != null)
            {
                _strategy.OnCloseAction();
            }

            UIManager.Instance.DisableLayer((int)eLayers.POPUP);
        }

        public void OnSecondaryAction()
        {
            _strategy.OnSecondaryAction();
        }

        public void OnNavigationLeft()
        {
            _strategy.OnNavigationLeft();            
        }

        public void OnNavigationRight()
        {
            _strategy.OnNavigationRight();                        
        }

        public void OnNavigationDown()
        {
            _strategy.OnNavigationDown();
        }

        public void OnNavigationUp()
        {
            _strategy.OnNavigationUp();
        }
        #endregion
    }
}
