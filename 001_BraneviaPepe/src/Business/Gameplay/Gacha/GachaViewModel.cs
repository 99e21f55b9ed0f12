/*
 * Shows one gacha machine at a time with its spin button, side-selection buttons and a 3D
 * character. On Awake it resolves the facades and CacheData builds, once per gacha tag from the
 * configuration, a set of cached instances. A selection from a side button or from the facade's
 * change and rotation events goes to ChangeGachaModel. That method starts the out animations,
 * decides whether the shared _semaphore opens at once, and restarts the EnterNewGacha coroutine.
 * The coroutine waits for the semaphore, which OnGachaOutExit opens when the out animation ends,
 * and then brings in the new machine, button and character. Update rewrites the rotation countdown
 * text every frame.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.Gacha.Setup;
using Branevia.Pepe.Common.CharacterBuild;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Business.Gameplay.Gacha
{
    public class GachaViewModel : ViewModel
    {
        /// <summary>
        /// Set to true by ChangeGachaModel when the visible element changes, and back to false by
        /// EnterNewGacha once the new element is in place.
        /// </summary>
        public PropertyBinding<bool> HideCharacter;
        public PropertyBinding<bool> HideSpinButton;
        public PropertyBinding<string> RefreshMessage;
        /// <summary>
        /// False while the character factory builds a model, and true once the build callback has
        /// run.
        /// </summary>
        public PropertyBinding<bool> CharacterReady;

        [SerializeField, UsedImplicitly]
        private Transform _buttonsPlaceHolder;
        [SerializeField, UsedImplicitly]
        private Transform _gachaPlaceHolder;
        [SerializeField, UsedImplicitly]
        private Transform _spinButtonPlaceHolder;
        [SerializeField, UsedImplicitly]
        private Transform _characterPlaceHolder;

        /// <summary>
        /// Keyed by the prefab's instance ID, so tags whose configurations name the same prefab
        /// share one scene instance; this is what lets two tags share one machine.
        /// </summary>
        private readonly Dictionary<int, GameObject> _cachedPrefabs = new Dictionary<int, GameObject>();
        /// <summary>
        /// Both keys are localized once in Awake, so changing them after that has no effect on the
        /// text.
        /// </summary>
        public string RefreshMessageKey = "gacha_refresh_timer";
        public string RefreshingMessageKey = "gacha_refreshing";
        private string _refreshMessage;
        private string _refreshingMessage;

        /// <summary>
        /// Filled only for tags that have a configuration; selecting a tag that is not a key here
        /// does nothing.
        /// </summary>
        private Dictionary<string, GachaEntryInstances> _gachaComponentInstance;
        private string _currentGachaTag;

        private GachaFacade _gacha;
        private GameItemFacade _gameItems;
        private CharacterObjectFactoryGacha _characterFactory;
        private GachaSetup _gachaSetup;
        private LocalizationService _localization;

        /// <summary>
        /// Opened by OnGachaOutExit or directly by ChangeGachaModel, and closed again by
        /// EnterNewGacha as soon as it passes the wait, so each swap consumes one opening.
        /// </summary>
        private bool _semaphore;
        /// <summary>
        /// The swap still running; a new selection stops it, so only the last one waits on the
        /// semaphore.
        /// </summary>
        private Coroutine _enterNewGacha;

        private GameObject _currentGacha;
        private GameObject _currentSpinBtn;
        private GameObject _currentCharacter;
        /// <summary>
        /// The first OnLeaveGacha callback is swallowed so no out animation plays on entry.
        /// </summary>
        private bool _isFirstTime = true;

        /// <summary>
        /// The facades, setup asset and localization must be ready before CacheData runs, because
        /// CacheData reads all of them plus the serialized placeholders.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            _gacha = ServiceFactory.Instance.Resolve<GachaFacade>();
            _gameItems = ServiceFactory.Instance.Resolve<GameItemFacade>();
            _characterFactory = ServiceFactory.Instance.Resolve<CharacterObjectFactoryGacha>();
            _gachaSetup = (GachaSetup) Resources.Load("data/GachaSetupScriptableObject", typeof(GachaSetup));
            _gachaComponentInstance = new Dictionary<string, GachaEntryInstances>();
            _localization = ServiceFactory.Instance.Resolve<LocalizationService>();
            _refreshMessage = _localization.Localize(RefreshMessageKey);
            _refreshingMessage = _localization.Localize(RefreshingMessageKey);
            
            CacheData();
        }

        private void OnEnable()
        {
            _gacha.OnGachaRotated += HandleGachaRotated;
            _gacha.OnGachaChanged += OnGachaChanged;
        }

        /// <summary>
        /// Unsubscribing mirrors OnEnable, so handlers are not attached twice across enable cycles,
        /// and the facade's rotation timer is stopped while the view is off.
        /// </summary>
        private void OnDisable()
        {
            _gacha.OnGachaRotated -= HandleGachaRotated;
            _gacha.OnGachaChanged -= OnGachaChanged;
            _gacha.StopGachaRotationTimer();
        }

        /// <summary>
        /// Ignores the tag already shown; unlike SelectedGacha it does not call SelectGacha back on
        /// the facade.
        /// </summary>
        public void OnGachaChanged(string newGachaTag)
        {
            if (newGachaTag != _currentGachaTag)
            {
                ChangeGachaModel(newGachaTag);
            }
        }

        private void HandleGachaRotated()
        {
            UpdateGacha();
        }

        private void Update()
        {
            // Truncates to whole seconds, so 125.7 s left shows the refresh text plus
            // FormatTime(125), while 0.9 s gives 0 and shows the refreshing text; gachas without
            // rotation show an empty string.
            var seconds = (int) _gacha.TimeLeftToNextRotation.TotalSeconds;
            var secondsText = seconds > 0 ? _refreshMessage + " " + TimeFormat.FormatTime(seconds) : _refreshingMessage;
            RefreshMessage.Value = _gacha.CurrentGachaHasRotation ? secondsText : string.Empty;
        }

        /// <summary>
        /// Re-reads the configuration so a rotated gacha item is picked up, then reselects the
        /// facade's current tag.
        /// </summary>
        private void UpdateGacha()
        {
            CacheData();
            SelectedGacha(_gacha.CurrentGachaTag);
        }

        /// <summary>
        /// Hides the current objects at once, without out animations, and clears the references so
        /// the next ChangeGachaModel finds nothing shown and opens the semaphore immediately.
        /// </summary>
        private void ResetGachaObjects()
        {
            if (_currentGacha != null)
            {
                _currentGacha.SetActive(false);
                _currentGacha = null;
            }

            if (_currentSpinBtn != null)
            {
                _currentSpinBtn.GetComponent<ViewModel>().OnHide();
                _currentSpinBtn.SetActive(false);
                _currentSpinBtn = null;
            }

            if (_currentCharacter != null)
            {
                _currentCharacter.SetActive(false);
                _currentCharacter = null;
            }
        }

        public override void OnShow()
        {
            base.OnShow();

            // Only resets when the facade's tag differs from the one last displayed; otherwise the
            // shown objects stay.
            if (_gacha.CurrentGachaTag != _currentGachaTag)
            {
                ResetGachaObjects();
            }
            
            UpdateGacha();
        }

        /// <summary>
        /// The displayed item is chosen by the first reference list's CurrentPosition, e.g. ids [a,
        /// b, c] with position 1 gives b; First() needs each list to be non-empty.
        /// </summary>
        private void CacheData()
        {
            var gachaConfiguration = _gacha.GetGachaConfigurationGroup();
            foreach (var reference in gachaConfiguration.GachaReferences)
            {
                var gachaInfo = new GachaEntryInfo
                {
                    GachaTag = reference.Key,
                    Gacha =
                        _gameItems.GetGameItemById(
                            reference.Value.First().GachaReferenceIds.ElementAt(reference.Value.First().CurrentPosition),
                            GameItemType.Gacha) as GIGacha,
                    SelectGachaCallback = SelectedGacha,
                    GachaSetup = _gachaSetup.Gachas.Find(i => i.Name == reference.Key),
                    GroupToggle = _buttonsPlaceHolder.gameObject.GetComponent<ToggleGroup>(),
                    IsToggleEnabled = _gacha.CurrentGachaTag == reference.Key
                };

                var config =  _gacha.GetGachaConfigurationByTag(reference.Key);
                    
                if (config != null)
                {
                    // Instances are built only on the first pass for a tag; later calls reuse them
                    // and only refresh the data below.
                    if (!_gachaComponentInstance.TryGetValue(reference.Key, out var instances))
                    {
                        // The machine and spin button go through the prefab cache, while each tag
                        // gets its own side button and character container.
                        instances = new GachaEntryInstances
                        {
                            GachaItem = gachaInfo.Gacha,
                            Gacha = GetCachedPrefabs(config.Gacha, _gachaPlaceHolder),
                            SpinButton = GetCachedPrefabs(config.SpinButton, _spinButtonPlaceHolder),
                            SideButton = Instantiate( config.SideButton ),
                            CharacterId = config.CharacterGameItemId,
                            Character = new GameObject("character_container")
                        };
                        
                        // worldPositionStays false keeps the button's prefab layout relative to
                        // the holder.
                        instances.SideButton.transform.SetParent(_buttonsPlaceHolder, false);
                        _gachaComponentInstance.Add(reference.Key, instances);
                        
                        // This SetParent keeps world position, so the local transform is reset
                        // right after to sit exactly on the placeholder.
                        instances.Character.transform.SetParent(_characterPlaceHolder);
                        instances.Character.transform.localPosition = Vector3.zero;
                        instances.Character.transform.localRotation = Quaternion.identity;
                        instances.Character.transform.localScale = Vector3.one;
                    }

                    // Runs on every CacheData pass, so the toggle state and item of existing side
                    // buttons follow the facade's current tag.
                    var model = instances.SideButton.GetComponent<ViewModel>();
                    model.SetData(gachaInfo);
                    model.OnShow();

                    instances.Gacha.GetComponent<ViewModel>().SetData(gachaInfo.Gacha);
                }
            }
        }

        /// <summary>
        /// Animator state callback; from the second call on it triggers the current machine's out
        /// animation.
        /// </summary>
        public void OnLeaveGacha(Animator parent, AnimatorStateInfo anim, int layer)
        {
            if (_isFirstTime)
            {
                _isFirstTime = false;
                return;
            }
            
            _currentGacha.GetComponent<Animator>().SetTrigger("gatcha_out");
        }

        /// <summary>
        /// Called when a machine's out animation ends; it hides that machine and opens the
        /// semaphore so the waiting EnterNewGacha can go on.
        /// </summary>
        public void OnGachaOutExit(Animator parent, AnimatorStateInfo anim, int layer)
        {
            parent.gameObject.GetComponent<ViewModel>().OnHide();
            parent.gameObject.SetActive(false);
            _semaphore = true;
        }

        /// <summary>
        /// The character build starts before the wait, so it overlaps with the out animation of the
        /// previous machine.
        /// </summary>
        private IEnumerator EnterNewGacha(GachaEntryInstances oldGacha, GachaEntryInstances newGacha)
        {
            if (_currentCharacter != newGacha.Character)
            {
                LoadCharacter(newGacha);
            }
            
            while (!_semaphore)
            {
                yield return null;
            }

            // Closing the semaphore again makes the next swap wait for its own opening.
            _semaphore = false;

            _currentGacha = newGacha.Gacha;
            // Kept at zero scale until the animator is initialized, so the machine is not seen
            // before its in animation.
            _currentGacha.transform.localScale = Vector3.zero;
            _currentGacha.SetActive(true);

            var anim = _currentGacha.GetComponent<Animator>();
            while(!anim.isInitialized)
            {
                yield return null;
            }

            _currentGacha.GetComponent<ViewModel>().OnShow();
            _currentGacha.transform.localScale = Vector3.one;
            _currentGacha.GetComponent<Animator>().SetTrigger("gatcha_in");

            // spin button
            if (_currentSpinBtn != null && _currentSpinBtn != newGacha.SpinButton)
            {
                _currentSpinBtn.GetComponent<ViewModel>().OnHide();
                _currentSpinBtn.SetActive(false);
            }

            newGacha.SpinButton.SetActive(true);
            newGacha.SpinButton.GetComponent<ViewModel>().OnShow();

            // Matches ChangeGachaModel, which set HideSpinButton to true only when the button
            // changes.
            if (_currentSpinBtn != newGacha.SpinButton)
            {
                HideSpinButton.Value = false;
            }

            _currentSpinBtn = newGacha.SpinButton;

            // character model
            if (_currentCharacter != null && _currentCharacter != newGacha.Character && oldGacha != null)
            {
                UnloadCharacter(oldGacha);
            }

            _currentCharacter = newGacha.Character;
            _currentCharacter.SetActive(true);
            
            // The factory callback adds the model under the container, so a child appearing marks
            // the build as done.
            while (_currentCharacter.transform.childCount == 0)
            {
                yield return null;
            }
            
            HideCharacter.Value = false;
        }
        
        /// <summary>
        /// Frees anything still under this tag's container first, so repeated loads do not stack
        /// models.
        /// </summary>
        private void LoadCharacter(GachaEntryInstances gacha)
        {
            CharacterReady.Value = false;
            UnloadCharacter( gacha );

            GachaCharacterObjectInfo characterObjectInfo = new GachaCharacterObjectInfo()
            {
                LocalScale = new Vector3(1, 1, 1),
                ObjectParent = gacha.Character.transform
            };

            // The built model is parented under the tag's container through ObjectParent, and the
            // callback activates it and flips CharacterReady.
            _characterFactory.BuildCharacter(gacha.CharacterId, (mid, character) =>
            {
                character.SetActive(true);
                CharacterReady.Value = true;
            }, characterObjectInfo, false, _characterFactory.UILayer, 0);
        }

        /// <summary>
        /// Deactivates the container and hands each child to the factory's FreeCharacter.
        /// </summary>
        private void UnloadCharacter(GachaEntryInstances gacha)
        {
            gacha.Character.SetActive( false );

            for( var i = 0; i < gacha.Character.transform.childCount; i++ )
            {
                _characterFactory.FreeCharacter( gacha.Character.transform.GetChild( i ).gameObject );
            }
        }

        /// <summary>
        /// Side buttons call this through SelectGachaCallback; empty or unknown tags are ignored.
        /// The view changes first, so if the facade then raises OnGachaChanged with the same tag,
        /// OnGachaChanged skips it.
        /// </summary>
        private void SelectedGacha(string gachaTag)
        {
            if (!string.IsNullOrEmpty(gachaTag) && _gachaComponentInstance.ContainsKey(gachaTag))
            {
                ChangeGachaModel(gachaTag);
                _gacha.SelectGacha(gachaTag);
            }
        }

        private void ChangeGachaModel(string gachaTag)
        {
            if (_gachaComponentInstance.ContainsKey(gachaTag))
            {
                // The entry whose character is shown, which is not the last selection's while
                // that swap still waits.
                var oldGacha = _gachaComponentInstance.Values.FirstOrDefault(i => i.Character == _currentCharacter);
                // May hold the same machine or spin button as the current one when tags share a
                // prefab; the checks below then skip their out steps.
                var newGacha = _gachaComponentInstance[gachaTag];

                // gacha out
                if (_currentGacha != null && _currentGacha != newGacha.Gacha)
                {
                    _currentGacha.GetComponent<Animator>().SetTrigger("gatcha_out");
                }

                // spin out
                if (_currentSpinBtn != null && _currentSpinBtn != newGacha.SpinButton)
                {
                    HideSpinButton.Value = true;
                }

                // character out
                if (_currentCharacter != null && _currentCharacter != newGacha.Character)
                {
                    HideCharacter.Value = true;
                }
                // There is no out animation to wait for when nothing is shown, the tag is
                // unchanged, the machine is already inactive or it stays (the tags share it and
                // no earlier swap waits), so the semaphore opens at once.
                _semaphore = _currentGacha == null || _currentGachaTag == gachaTag || !_currentGacha.activeSelf ||
                             _currentGacha == newGacha.Gacha && _currentGacha == _gachaComponentInstance[_currentGachaTag].Gacha;

                // Updated before the coroutine starts, so later selections and OnShow compare
                // against this tag.
                _currentGachaTag = gachaTag;

                // A swap that is still waiting is dropped, and _semaphore keeps its value for the
                // new coroutine.
                if (_enterNewGacha != null)
                {
                    StopCoroutine(_enterNewGacha);
                }

                _enterNewGacha = StartCoroutine(EnterNewGacha( oldGacha, newGacha ));
            }
        }

        /// <summary>
        /// Returns the first instance made for a prefab, inactive and parented under the holder
        /// given at that time; later holders are ignored, and a null holder leaves it at the scene
        /// root.
        /// </summary>
        private GameObject GetCachedPrefabs(GameObject prefab, Transform targetHolder)
        {
            if (!_cachedPrefabs.TryGetValue(prefab.GetInstanceID(), out var instance))
            {
                instance = Instantiate(prefab);
                instance.SetActive(false);
                _cachedPrefabs.Add(prefab.GetInstanceID(), instance);

                if (targetHolder != null)
                {
                    instance.transform.SetParent(targetHolder, false);
                }
            }

            return instance;
        }
    }

    /// <summary>
    /// Per-tag scene objects; Gacha and SpinButton may be the same objects in several entries.
    /// </summary>
    public class GachaEntryInstances
    {
        public GIGacha GachaItem;
        public GameObject Character;
        public GameObject SideButton;
        public GameObject Gacha;
        public GameObject SpinButton;
        public string CharacterId;
    }

    /// <summary>
    /// Handed to each side button's ViewModel through SetData, with the callback it uses to report
    /// a selection.
    /// </summary>
    public class GachaEntryInfo
    {
        public string GachaTag;
        public GIGacha Gacha;
        public System.Action<string> SelectGachaCallback;
        public GachaImpl GachaSetup;
        public ToggleGroup GroupToggle;
        public bool IsToggleEnabled;
    }
}
