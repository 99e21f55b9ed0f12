/*
 * Backs a screen listing the player's owned characters for defender selection, sorted by a chosen
 * option. On show it resolves the facades, subscribes to sort-option messages, keeps only
 * characters that have a player item, and sorts them by the bank's stored defender order. If a
 * campaign stage requires particular attackers, it also shows localized restriction text. Every
 * sort publishes a new sequence to CharactersList, and hiding unsubscribes and clears it, so
 * OnShow and OnHide are expected to run in pairs.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Frictionless;

namespace Branevia.Pepe.Business.UI.Bank
{
    public class SetDefenderCharactersViewModel : ViewModel
    {
        #region Fields

            private CharacterFacade _charFacade;

            private BankFacade _bankFacade;

            private List<CharacterDataInfo> _characters;

        #endregion // Fields

        #region Data model

            public PropertyBinding<IEnumerable<CharacterDataInfo>> CharactersList;
            public PropertyBinding<bool> EnableRestrictionText;
            public PropertyBinding<string> RestrictionText;
            
        #endregion // Data model

        public SetDefenderCharactersViewModel() : base()
        {
        }

        public override void OnShow()
        {
            // The facades are resolved together on first show only, so checking one of them is
            // enough.
            if (null == _charFacade)
            {
                _charFacade = ServiceFactory.Instance.Resolve<CharacterFacade>();
                _bankFacade = ServiceFactory.Instance.Resolve<BankFacade>();
            }

            base.OnShow();
            // OnHide removes this listener, so each show/hide pair leaves no subscription behind.
            MessageRouter.AddListener<CharacterListSortOption>(OnCharacterListSortOptionReceived);

            // Every sort key reads PlayerItem, so dropping entries without one keeps Sort from
            // dereferencing null.
            _characters = _charFacade.GetCharactersList().FindAll(e => null != e.PlayerItem);
            Sort(_bankFacade.DefendersListOrder);

            // This is reset on every show, so restriction text from an earlier show disappears
            // when no stage requires attackers anymore.
            EnableRestrictionText.Value = false;

            BattleModeFacade battleModeFacade
                = ServiceFactory.Instance.Resolve<BattleModeFacade>();

            Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes.GIStage
                stageModel;

            // stageModel is only read when this returns true.
            if (battleModeFacade
                .AnyCampaignRequiredAttackers(out stageModel))
            {
                LocalizationService localizationService =
                ServiceFactory.Instance
                    .Resolve<LocalizationService>();

                this.EnableRestrictionText.Value = true;

                // The localization key is mapped from the stage's asset data, with an empty string
                // as the fallback.
                string localizationKey =
                ServiceFactory.Instance
                    .Resolve<AssetFacade>()
                    .GetMappedAssetUnityPath(
                        stageModel,
                        EAssetType.RequiredCharactersKey,
                        string.Empty);

                RestrictionText.Value = localizationService.Localize(localizationKey);
            }
        }

        public override void OnHide()
        {
            MessageRouter.RemoveListener<CharacterListSortOption>(OnCharacterListSortOptionReceived);
            // Clearing the value releases the sequence, which still references _characters.
            CharactersList.Value = null;

            base.OnHide();
        }

        #region Utility Methods

            private void OnCharacterListSortOptionReceived(CharacterListSortOption obj)
            {
                Sort(obj.Option);
            }

            private void Sort(BankFacade.ESortingOptions option)
            {
                IOrderedEnumerable<CharacterDataInfo> characterDataInfos = null;
                // Each option orders by its own key first, then falls back to quality, rarity and
                // name; Rarity is the only case that sorts name ascending.
                switch (option)
                {
                    case BankFacade.ESortingOptions.Power:
                        characterDataInfos = from i in this._characters orderby i.GetPlayerAttributes().Power descending, i.PlayerItem.Quality descending, i.GameItem.Rarity descending, i.GameItem.Name descending select i;
                        break;
                    case BankFacade.ESortingOptions.Rank:
                        characterDataInfos = from i in this._characters orderby i.PlayerItem.Quality descending, i.PlayerItem.Level descending, i.GameItem.Rarity descending, i.GameItem.Name descending select i;
                        break;
                    case BankFacade.ESortingOptions.LevelUp:
                        characterDataInfos = from i in this._characters orderby i.PlayerItem.Level descending, i.PlayerItem.Quality descending, i.GameItem.Rarity descending, i.GameItem.Name descending select i;
                        break;
                    case BankFacade.ESortingOptions.TuneUp:
                        characterDataInfos = from i in this._characters orderby i.PlayerItem.EvolutionLevel descending, i.PlayerItem.Quality descending, i.GameItem.Rarity descending, i.GameItem.Name descending select i;
                        break;
                    case BankFacade.ESortingOptions.Rarity:
                        characterDataInfos = from i in this._characters orderby i.GameItem.Rarity descending, i.GameItem.Name select i;
                        break;
                }

                // Null means the option matched no case, and the list is then bound to null, which
                // shows nothing.
                if (null == characterDataInfos)
                {
                    UnityEngine.Debug.LogError("[SetDefenderCharactersViewModel.Sort()] characterDataInfos should not be null.");
                }
                else
                {
                    // LINQ ordering is stable, so sorting on this bool moves required attackers
                    // (true) to the front and keeps the earlier order within each group. For
                    // example, Power order A, B(required), C becomes B, A, C. The query is
                    // deferred, so the facade is resolved per element when the binding enumerates
                    // it.
                    characterDataInfos =
                        characterDataInfos
                            .OrderByDescending(i => ServiceFactory.Instance.Resolve<BattleModeFacade>()
                                    .IsOneOfCampaignRequiredAttackers(i.GameItem.Id));
                }

                // Because the sequence is deferred, it reads _characters at enumeration time, not
                // when it is assigned here.
                CharactersList.Value = characterDataInfos;
            }

        #endregion // Utility Methods
    }
}
