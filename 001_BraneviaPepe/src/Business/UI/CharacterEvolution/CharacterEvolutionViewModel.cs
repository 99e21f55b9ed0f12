/*
 * Fills the evolution screen for the selected character. OnShow subscribes to the begin and finish
 * evolution messages and fetches progress. The fetch hides every card a frame later and asks
 * CharacterFacade for the list of EvolutionModel objects through a callback. When the list
 * arrives, the first model goes to NextEvolutionViewModel and the rest are written into the static
 * slots one at a time, _intervalTime apart. A finish message refetches, a begin message stops all
 * running coroutines, and OnHide unsubscribes and stops the pending work.
 */
using System.Collections;
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.UI.CharacterEvolution.Model;
using Branevia.Pepe.Common.MVVM.Helpers;
using Branevia.Pepe.Common.MVVM;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.CharacterEvolution
{
    public class CharacterEvolutionViewModel : InitializableViewModel
    {
        #region Serialized and Public Fields

        /// <summary>
        /// Seconds between filling successive static slots. It is turned into a reused
        /// WaitForSeconds in Initialize, so changes made after initialization have no effect.
        /// </summary>
        [SerializeField] private float _intervalTime = 0.5f;

        /// <summary>
        /// Holds one slot for every evolution after the first; slot i shows list element i + 1.
        /// </summary>
        [SerializeField] private StaticViewModelsHelper _staticViewModelsHelper;

        public CharacterEvolutionItemViewModel NextEvolutionViewModel;

        #endregion

        #region Private and Protected Fields

        /// <summary>
        /// A copy of the latest loaded list, read by DelayedOnShows while it runs across several
        /// frames.
        /// </summary>
        private readonly List<EvolutionModel> _cachedOutputList = new List<EvolutionModel>();
        private Coroutine _showCoroutine;
        private WaitForSeconds _interval;
        
        #endregion

        #region ViewModel Implementation

        protected override void Initialize()
        {
            _characterFacade = ServiceFactory.Instance.Resolve<CharacterFacade>();
            _collectionFacade = ServiceFactory.Instance.Resolve<CollectionFacade>();
            _interval = new WaitForSeconds(_intervalTime);
        }
        
        public override void OnShow()
        {
            base.OnShow();
            MessageRouter.AddListener<OnBeginCharacterEvolutionMessage>(HandleBeginCharacterEvolutionMessage);
            MessageRouter.AddListener<OnFinishCharacterEvolutionMessage>(HandleFinishCharacterEvolutionMessage);
            FetchEvolutionProgress();
        }

        private void HandleBeginCharacterEvolutionMessage(OnBeginCharacterEvolutionMessage obj)
        {
            // Stops the staggered fill and any pending fetch while an evolution plays;
            // HandleFinishCharacterEvolutionMessage refetches afterwards.
            StopAllCoroutines();
        }

        public override void OnHide()
        {
            base.OnHide();
            MessageRouter.RemoveListener<OnBeginCharacterEvolutionMessage>(HandleBeginCharacterEvolutionMessage);
            MessageRouter.RemoveListener<OnFinishCharacterEvolutionMessage>(HandleFinishCharacterEvolutionMessage);
            ClearEvolutionProgress();
        }

        #endregion

        #region Private Features

        /// <summary>
        /// Does nothing if no character is selected. Otherwise it cancels any fill or fetch in
        /// progress before starting a new one.
        /// </summary>
        private void FetchEvolutionProgress()
        {
            CharacterDataInfo charInfo = _collectionFacade.GetSelectedCharacterInfo();
            if (charInfo != null)
            {
                StopShow();
                StopSetCharInfo();
                _setCharInfoCoroutine = StartCoroutine(SetCharInfo(charInfo));
            }
        }

        private void StopSetCharInfo()
        {
            if (_setCharInfoCoroutine != null)
            {
                StopCoroutine(_setCharInfoCoroutine);
            }
        }

        private Coroutine _setCharInfoCoroutine;
        private CollectionFacade _collectionFacade;
        private CharacterFacade _characterFacade;

        private IEnumerator SetCharInfo(CharacterDataInfo charInfo)
        {
            // Waits one frame before hiding the cards and requesting progress.
            yield return null;
            NextEvolutionViewModel.OnHide();
            for (int i = 0; i < _staticViewModelsHelper.Size; i++)
            {
                _staticViewModelsHelper.CallOnHide(i);
            }
            // The result arrives in OnEvolutionModelLoaded, which may run after the screen has
            // already been hidden.
            _characterFacade.GetEvolutionProgress(charInfo.GameItem.Id, OnEvolutionModelLoaded);
        }

        private void HandleFinishCharacterEvolutionMessage(OnFinishCharacterEvolutionMessage message)
        {
            FetchEvolutionProgress();
        }

        private void OnEvolutionModelLoaded(List<EvolutionModel> evolutionProgress)
        {
            // Coroutines cannot be started on an inactive GameObject, so a late result for a
            // hidden screen is dropped.
            if (gameObject.activeInHierarchy)
            {
                _cachedOutputList.Clear();
                _cachedOutputList.AddRange(evolutionProgress);
                StopShow();
                _showCoroutine = StartCoroutine(DelayedOnShows());
            }
            else
            {
                ClearEvolutionProgress();
            }
        }

        private void StopShow()
        {
            if (_showCoroutine != null)
            {
                StopCoroutine(_showCoroutine);
            }
        }

        /// <summary>
        /// With five models, slots 0 to 3 are activated and the rest deactivated. Model 0 goes to
        /// NextEvolutionViewModel, then models 1 to 4 fill slots 0 to 3, one per interval. With one
        /// model every slot is off; with none, NextEvolutionViewModel is hidden as well.
        /// </summary>
        private IEnumerator DelayedOnShows()
        {
            yield return null;
            if (_cachedOutputList.Count > 1)
            {
                int visibleItemCount = _cachedOutputList.Count - 1;
                for (int i = 0; i < visibleItemCount; i++)
                {
                    _staticViewModelsHelper.SetActive(i, true);
                }
                for (int i = visibleItemCount; i < _staticViewModelsHelper.Size; i++)
                {
                    _staticViewModelsHelper.SetActive(i, false);
                }
            }
            else
            {
                for (int i = 0; i < _staticViewModelsHelper.Size; i++)
                {
                    _staticViewModelsHelper.SetActive(i, false);
                }
            }

            if (_cachedOutputList.Count < 1)
            {
                NextEvolutionViewModel.gameObject.SetActive(false);
                yield break;
            }
            yield return null;
            // Deactivating before SetData and reactivating afterwards makes the card's OnDisable
            // blank the old bindings before OnShow fills the new ones.
            NextEvolutionViewModel.gameObject.SetActive(false);
            NextEvolutionViewModel.SetData(_cachedOutputList[0]);
            NextEvolutionViewModel.gameObject.SetActive(true);
            NextEvolutionViewModel.OnShow();
            
            for (int i = 0; i < _cachedOutputList.Count - 1; i++)
            {
                yield return _interval;
                _staticViewModelsHelper.SetItemData(i, _cachedOutputList[i+1]);
            }
        }

        /// <summary>
        /// Drops the cached models and cancels both coroutines; the static slots keep their last
        /// data.
        /// </summary>
        private void ClearEvolutionProgress()
        {
            _cachedOutputList.Clear();
            StopShow();
            StopSetCharInfo();
        }

        #endregion
    }
}
