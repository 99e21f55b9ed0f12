/*
 * Lists the acts of one chapter under the chapter's localized name. SetData accepts either an act,
 * whose chapter is used, or a chapter. OnShow clears the remembered selection, starts listening
 * for act selections and fills the bindings, leaving out acts locked with the AboveLevel reason.
 * Only the first act selection after each show centres the scroll view on that act; later
 * selections just update the remembered act.
 */
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory.Campaign;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Frictionless;

namespace Branevia.Pepe.Business.UI.GameModes.Campaign
{
    public class CampaignCollectionViewModel : ScrollableViewModel
    {
        public PropertyBinding<string> ChapterName;
        public PropertyBinding<List<ActInfo>> Acts;

        /// <summary>
        /// Kept when SetData receives data of another type, so the last chapter is shown again.
        /// </summary>
        private ChapterInfo _chapter;
        private ActInfo _selectedAct;

        public override void SetData(object data)
        {
            base.SetData(data);
            var actData = data as ActInfo;
            if (actData != null)
            {
                _chapter = actData.Chapter;
            }
            else
            {
                var chapterData = data as ChapterInfo;
                if (chapterData != null)
                {
                    var isSameObject = chapterData == _chapter;
                    if (isSameObject == false)
                    {
                        _chapter = chapterData;
                    }
                }
            }
        }

        public override void OnShow()
        {
            base.OnShow();
            // Resetting the selection makes the first ActSelectedMessage after each show scroll to
            // its act again.
            _selectedAct = null;
            MessageRouter.AddListener<ActSelectedMessage>(OnActSelectedMessageReceived);
            UpdateSideButtons();
        }

        public override void OnHide()
        {
            base.OnHide();
            MessageRouter.RemoveListener<ActSelectedMessage>(OnActSelectedMessageReceived);
        }

        public void OnActSelectedMessageReceived(ActSelectedMessage message)
        {
            if (_selectedAct == null)
            {
                _selectedAct = message.SelectedAct;
                // The index is looked up in the chapter's Acts list and passed to the base scroll
                // centring.
                var indexOfSelected = _chapter.Acts.IndexOf(message.SelectedAct);
                CentralizeScrollRectOnChild(indexOfSelected);
            }
            else
            {
                _selectedAct = message.SelectedAct;
            }
        }

        private void UpdateSideButtons()
        {
            if (_chapter == null)
            {
                // With no chapter the act list is emptied and ChapterName keeps its previous
                // value.
                Acts.Value = new List<ActInfo>();
                return;
            }
            var assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();

            var titleKey = LocalizationFacade.GetLocalizationKey(_chapter.GameItem, "TITLE", assetFacade, EAssetType.TitleKey);
            ChapterName.Value = ServiceFactory.Instance.Resolve<LocalizationService>().Localize(titleKey);

            // FindAll returns a new list, so filtering out AboveLevel-locked acts leaves the
            // chapter's own Acts list unchanged.
            Acts.Value = _chapter.Acts.FindAll(p => !p.Status.LockReasons.Contains(Core.PepePlatform.Services.GameItem.BattleModes.Requirements.ELockReason.AboveLevel));
        }
    }
}
