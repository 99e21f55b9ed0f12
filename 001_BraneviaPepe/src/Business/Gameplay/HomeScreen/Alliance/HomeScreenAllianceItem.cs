/*
 * Shows the player's alliance state on the home screen by activating one of three objects:
 * disabled, member or search. While unlocked and enabled, it listens for alliance updates and
 * rebuilds the view on each one. For members it draws the alliance flag from two independent
 * asynchronous loads, a source texture and a colour palette. The renderer shows the loading
 * material until both pending loads finish, then switches to a per-instance copy of the flag
 * material that has the palette's ramp textures and uses the source as its main texture.
 */
using System;
using Branevia.Messaging;
using Branevia.Pepe.Assets.source.Core.PepePlatform.Facade;
using Branevia.Pepe.Business.UI.Alliance.Data.SO;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.HomeScreen.Alliance
{
    public class HomeScreenAllianceItem : BaseHomeScreenItem
    {
        /// <summary>
        /// Shader property names that receive the palette's three ramp textures.
        /// </summary>
        [SerializeField] private string _rTextureVar = "_RampR";
        [SerializeField] private string _gTextureVar = "_RampG";
        [SerializeField] private string _bTextureVar = "_RampB";
        [SerializeField] private Material _loadingMaterial;
        [SerializeField] private Material _flagLoadedMaterial;
        [SerializeField] private GameObject _allianceDisabledObject;
        [SerializeField] private GameObject _allianceMemberObject;
        [SerializeField] private GameObject _allianceSearchObject;

        [SerializeField] private MeshRenderer _renderer;

        /// <summary>
        /// Ids of the latest requested flag parts, used both to skip unchanged requests and to drop
        /// callbacks for older requests.
        /// </summary>
        private string _flagSourceId;
        private string _flagPaletteId;

        /// <summary>
        /// Pending flags; the final material is applied only once both are false.
        /// </summary>
        private bool _isLoadingSource;
        private bool _isLoadingPalette;

        /// <summary>
        /// Created lazily from _flagLoadedMaterial on the first palette load and owned by this
        /// component, which destroys it in OnDestroy.
        /// </summary>
        private Material _material;
        private Texture _flagSourceTexture2D;

        private AllianceFacade _allianceFacade;

        private void OnDestroy()
        {
            if (_material != null)
            {
                Destroy(_material);
            }
        }

        public override void Initialize()
        {
            _allianceFacade = ServiceFactory.Instance.Resolve<AllianceFacade>();
        }

        public override void SetUnlocked(bool unlocked)
        {
            bool wasUnlocked = _isUnlocked;

            base.SetUnlocked(unlocked);

            // Only a locked-to-unlocked change runs OnEnable by hand; an earlier OnEnable returned
            // early while locked, so this call registers the listener and loads the data now.
            if (!wasUnlocked && unlocked)
            {
                OnEnable();
            }
        }

        private void OnEnable()
        {
            if (!_isUnlocked)
            {
                return;
            }

            MessageRouter.AddListener<AllianceUpdatedMessage>(OnAllianceUpdated);

            LoadAllianceDetailsData();
        }

        private void OnDisable()
        {
            // Removes the listener even if OnEnable never added it while the item was locked.
            MessageRouter.RemoveListener<AllianceUpdatedMessage>(OnAllianceUpdated);
        }

        private void OnAllianceUpdated(AllianceUpdatedMessage obj)
        {
            LoadAllianceDetailsData();
        }

        private void LoadAllianceDetailsData()
        {
            if (!_isUnlocked)
            {
                _allianceDisabledObject.SetActive(true);
                _allianceMemberObject.SetActive(false);
                _allianceSearchObject.SetActive(false);
                return;
            }

            _allianceDisabledObject.SetActive(false);

            var isInAlliance = _allianceFacade.IsPlayerInAlliance();

            if (isInAlliance)
            {
                _allianceMemberObject.SetActive(true);
                _allianceSearchObject.SetActive(false);
                // The flag is updated only for members; leaving an alliance keeps the stored ids
                // and the current material.
                UpdateFlag(_allianceFacade.AllianceData.FlagSourceId, _allianceFacade.AllianceData.FlagPaletteId);
            }
            else
            {
                _allianceMemberObject.SetActive(false);
                _allianceSearchObject.SetActive(true);
            }
        }

        private void UpdateFlag(string flagSourceId, string flagPaletteId)
        {
            // An update with the same source and palette ids does nothing, so repeated alliance
            // messages do not reload assets.
            if (flagSourceId == _flagSourceId && flagPaletteId == _flagPaletteId)
            {
                return;
            }

            // With either id missing, both stored ids are reset, so the next valid pair reloads
            // both parts; the renderer keeps its current material.
            if (String.IsNullOrEmpty(flagSourceId) || (String.IsNullOrEmpty(flagPaletteId)))
            {
                _flagSourceId = _flagPaletteId = String.Empty;
                return;
            }

            SetLoading(true);

            // Only the changed part is requested: if only the palette changes, the source texture
            // from the earlier load is reused.
            if (_flagSourceId != flagSourceId)
            {
                _isLoadingSource = true;
                _flagSourceId = flagSourceId;
                ServiceFactory.Instance.Resolve<AssetFacade>().GetAssetByIdAsync<Texture2D>(flagSourceId, OnFlagSourceLoaded, "UI/Textures/Alliance/Flag_Source");
            }

            if (_flagPaletteId != flagPaletteId)
            {
                _isLoadingPalette = true;
                _flagPaletteId = flagPaletteId;
                ServiceFactory.Instance.Resolve<AssetFacade>().GetAssetByIdAsync<AllianceFlagPaletteSO>(flagPaletteId, OnFlagPaletteLoaded, "UI/Textures/Alliance/Flag_Palettes");
            }
        }

        private void SetLoading(bool loading)
        {
            if (loading)
            {
                if(_loadingMaterial != null)
                    _renderer.material = _loadingMaterial;
            }
            else
            {
                // _material exists here, because a first load always requests the palette and
                // leaves _isLoadingPalette set until OnFlagPaletteLoaded creates the copy; later
                // loads reuse that copy.
                _material.mainTexture = _flagSourceTexture2D;
                _renderer.material = _material;
            }
        }

        private void OnAssetLoaded()
        {
            if (!_isLoadingSource && !_isLoadingPalette)
            {
                SetLoading(false);
            }
        }

        private void OnFlagSourceLoaded(Texture2D flagSourceTexture2D, string loadedSourceId)
        {
            // A texture for a superseded id is ignored, and the pending flag stays set for the
            // newer request.
            if (loadedSourceId != _flagSourceId)
            {
                return;
            }

            _isLoadingSource = false;
            _flagSourceTexture2D = flagSourceTexture2D;

            OnAssetLoaded();
        }

        private void OnFlagPaletteLoaded(AllianceFlagPaletteSO flagPalette, string loadedPaletteId)
        {
            if (loadedPaletteId != _flagPaletteId)
            {
                return;
            }

            _isLoadingPalette = false;

            if (_material == null)
            {
                _material = Instantiate(_flagLoadedMaterial);
            }

            // With a null palette, the copy keeps its earlier ramp textures, or the template's
            // ramps on the first load.
            if (flagPalette != null)
            {
                _material.SetTexture(_rTextureVar, flagPalette.RampRTexture);
                _material.SetTexture(_gTextureVar, flagPalette.RampGTexture);
                _material.SetTexture(_bTextureVar, flagPalette.RampBTexture);
            }

            OnAssetLoaded();
        }

        protected override void OnEnterHomeScreen()
        {

        }

        protected override void OnBeforeLeaveHomeScreen()
        {

        }
    }
}
