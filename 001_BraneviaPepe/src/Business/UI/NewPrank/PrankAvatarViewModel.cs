/*
 * Fills a character avatar panel from update messages of the type given by the generic parameter.
 * The panel covers the icon, tazo index, level, quality, name, health text, colour and bar, speed
 * bar, archetype icon and health pips. Attacker and defender panels share this logic but listen to
 * separate updates, while the show and hide messages are common to both and toggle Show. Hiding
 * marks the panel dirty, and an update is skipped when the panel is not dirty and its character id
 * matches the last one drawn. The game item and character facades are resolved lazily on first
 * use.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.UI;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM.Bindings.CommonData;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Util;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.NewPrank
{
    /// <summary>
    ///     Manage the display of a prank avatar.
    /// </summary>
    public abstract class PrankAvatarViewModel<TUpdateAvatarMessage> : ViewModel
        where TUpdateAvatarMessage : UpdateAvatarMessage
    {
        public PropertyBinding<GICharacter> CharacterIcon = new PropertyBinding<GICharacter>();
        public PropertyBinding<Indexed2DValue> TazoIndex = new PropertyBinding<Indexed2DValue>();
        public PropertyBinding<int> QualityIndex = new PropertyBinding<int>();
        public PropertyBinding<string> Level = new PropertyBinding<string>();
        public PropertyBinding<string> CharacterName = new PropertyBinding<string>();
        public PropertyBinding<string> HealthText = new PropertyBinding<string>();
        public PropertyBinding<Color> HealthColor = new PropertyBinding<Color>();
        public PropertyBinding<float> HealthFill = new PropertyBinding<float>();
        public PropertyBinding<Vector3> SpeedScale = new PropertyBinding<Vector3>();

        public PropertyBinding<bool> ShowArchetypeIcon = new PropertyBinding<bool>();
        public PropertyBinding<string> ArchetypeIcon = new PropertyBinding<string>();
        public PropertyBinding<bool> Show = new PropertyBinding<bool>();

        /// <summary>
        ///     A archetype icon setup object.
        /// </summary>
        [SerializeField, UsedImplicitly]
        private ArchetypeIconSetup _archetypeIconSetup;

        /// <summary>
        ///     The setup for the hp bar.
        /// </summary>
        [SerializeField, UsedImplicitly]
        private CharacterHealthBarSetup _hpSetup;

        /// <summary>
        ///     The template object for a health pip.
        /// </summary>
        [SerializeField, UsedImplicitly]
        private GameObject _hpPip;

        /// <summary>
        ///     An instance of the GameItemFacade.
        /// </summary>
        private readonly LazyObject<GameItemFacade> _giFacade;

        /// <summary>
        ///     An instance of the CharacterFacade.
        /// </summary>
        private readonly LazyObject<CharacterFacade> _characterFacade;

        /// <summary>
        /// Together with _lastCharacterId this decides whether an update is redrawn. It starts
        /// false and _lastCharacterId starts null, so the first update with a non-null id is still
        /// drawn.
        /// </summary>
        private bool _isDirty;
        private string _lastCharacterId;

        /// <summary>
        ///     Create the view model instance.
        /// </summary>
        protected PrankAvatarViewModel()
        {
            _giFacade = new LazyObject<GameItemFacade>(ServiceFactory.Instance.Resolve<GameItemFacade>);
            _characterFacade = new LazyObject<CharacterFacade>(ServiceFactory.Instance.Resolve<CharacterFacade>);
        }

        /// <inheritdoc />
        public override void OnShow()
        {
            base.OnShow();

            // The panel stays hidden after the view is shown until a ShowAvatarMessage arrives.
            Show.Value = false;

            MessageRouter.AddListener<ShowAvatarMessage>(ShowAvatarMessageListener);
            MessageRouter.AddListener<HideAvatarMessage>(HideAvatarMessageListener);
            MessageRouter.AddListener<TUpdateAvatarMessage>(UpdateAvatarMessageListener);
        }

        /// <inheritdoc />
        public override void OnHide()
        {
            base.OnHide();
            // The next battle's first update redraws the panel, even for the character it last showed.
            _isDirty = true;

            MessageRouter.RemoveListener<ShowAvatarMessage>(ShowAvatarMessageListener);
            MessageRouter.RemoveListener<HideAvatarMessage>(HideAvatarMessageListener);
            MessageRouter.RemoveListener<TUpdateAvatarMessage>(UpdateAvatarMessageListener);
        }

        private void ShowAvatarMessageListener(ShowAvatarMessage msg)
        {
            Show.Value = true;
        }

        private void HideAvatarMessageListener(HideAvatarMessage msg)
        {
            Show.Value = false;
            // This forces the next update to redraw, even if it carries the same character.
            _isDirty = true;
        }

        private void UpdateAvatarMessageListener(TUpdateAvatarMessage msg)
        {
            // Ignore updates for the character already displayed.
            if (!_isDirty && string.Equals(_lastCharacterId, msg.Info.CharacterId))
                return;

            var giCharacter = (GICharacter) _giFacade.Value.GetGameItemById(msg.Info.CharacterId,
                GameItemType.Character);
            var tazoIndex = _characterFacade.Value.GetTazoIndex((int) giCharacter.Rarity, msg.Info.Evolution);
            // The value is clamped to 0..1 so that health above the maximum fills the bar fully.
            // For example, 30 of 120 gives 0.25, which is used for both the gradient colour and
            // the fill.
            var healthPercentage = Mathf.Clamp01((float) msg.Info.CurrentHealth / msg.Info.MaxHealth);

            CharacterIcon.Value = giCharacter;
            TazoIndex.Value = tazoIndex;
            Level.Value = msg.Info.Level.ToString();
            // Quality is shifted down by one, so Quality 1 gives index 0.
            QualityIndex.Value = msg.Info.Quality - 1;
            CharacterName.Value = $"{giCharacter.Name}_name";
            HealthText.Value = $"{msg.Info.CurrentHealth} / {msg.Info.MaxHealth}";
            HealthColor.Value = _hpSetup.HealthGradient.Evaluate(healthPercentage);
            HealthFill.Value = healthPercentage;
            // Only the x scale carries the timer, as ActionTimer divided by 100, so 50 gives 0.5;
            // y and z are 0.
            SpeedScale.Value = new Vector3(msg.Info.ActionTimer / 100f, 0, 0);
            ArchetypeIcon.Value = _archetypeIconSetup.GetIcon(msg.Info.Archetype);
            // The icon is shown only when the setup returns a non-empty value for the archetype.
            ShowArchetypeIcon.Value = !string.IsNullOrEmpty(ArchetypeIcon.Value);
            SetupHealthPips(msg.Info.MaxHealth);

            _isDirty = false;
            _lastCharacterId = msg.Info.CharacterId;
        }

        /// <summary>
        ///     Sets up the heath pips to display in the character ui.
        /// </summary>
        /// <param name="health">The maximum amount of health for the character.</param>
        private void SetupHealthPips(int health)
        {
            // There is one pip per HealthPerPip of health, rounded up, so 250 health at 100 per
            // pip gives 3. A HealthPerPip of 0 or less gives no pips.
            var count = _hpSetup.HealthPerPip > 0 ? Mathf.CeilToInt((float) health / _hpSetup.HealthPerPip) : 0;
            // The template is itself a child of this parent, so it is counted among the pips and
            // switched on or off like its copies.
            var parent = _hpPip.transform.parent;

            // Check if some instances need to be added.
            for (var i = parent.childCount; i < count; i++)
            {
                // Pips are only ever added here, never destroyed, so the child count grows to the
                // largest count needed so far.
                Instantiate(_hpPip, parent, false);
            }

            // Enable or disable pips.
            for (var i = 0; i < parent.childCount; i++)
            {
                var child = parent.GetChild(i);
                // Children beyond the current count are deactivated rather than removed, so a
                // later, larger maximum reuses them.
                child.gameObject.SetActive(i < count);
            }
        }
    }
}
