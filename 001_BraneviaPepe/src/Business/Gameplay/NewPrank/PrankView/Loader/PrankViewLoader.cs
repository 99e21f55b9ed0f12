/*
 * Acts as one entry point for loading the prank view's characters, skills, props, VFX and regions.
 * It creates the specialised loaders around a single shared ToolDataLoader and forwards each
 * request to them. It combines only the character and region loaders into its own IsBusy, and that
 * value changes only when either of them reports a change. Dispose releases the shared tool data
 * loader and the region loader.
 */
using System;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Loader.Characters;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Loader.Data;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Loader.Props;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Loader.Region;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Loader.Skills;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Loader.ToolImplLoader;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Loader.Vfxs;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Loader
{
    public class PrankViewLoader : IPrankViewLoader, INotifyBusyState
    {
        public PrankViewLoader()
        {
            // One ToolDataLoader is passed to every sub-loader, so they all share its state.
            _toolDataLoader = new ToolDataLoader();
            _characterLoader = new CharacterLoader(_toolDataLoader);
            _skillLoader = new SkillLoader(_toolDataLoader);
            _propLoader = new PropLoader(_toolDataLoader);
            _vfxLoader = new VfxLoader(_toolDataLoader);
            _regionLoader = new RegionLoader(_toolDataLoader);

            // Skill, prop and VFX loads are not watched, so they never affect IsBusy.
            _characterLoader.OnBusyStateChanged += UpdateBusyState;
            _regionLoader.OnBusyStateChanged += UpdateBusyState;
        }


        public bool IsBusy
        {
            get { return _isBusy; }
            private set
            {
                bool oldState = _isBusy;
                _isBusy = value;
                if (value != oldState && OnBusyStateChanged != null)
                {
                    OnBusyStateChanged(value);
                }
            }
        }

        public event Action<bool> OnBusyStateChanged;

        private void UpdateBusyState(bool busyState)
        {
            // The argument is ignored and both loaders are read again, so one loader going idle
            // does not clear IsBusy while the other is still loading.
            IsBusy = _characterLoader.IsBusy || _regionLoader.IsBusy;
        }

        public void LoadCharacter(string sceneObjId, string characterId, string characterName, int characterSkin, int layer, Action<CharacterData> callback)
        {
            // The inner method takes layer before skin, so the two arguments are passed in swapped
            // order relative to this method's own parameters.
            _characterLoader.LoadCharacter(sceneObjId, characterId, characterName, layer, characterSkin, callback);
        }

        public void LoadSkill(string characterName, string skillId, Action<SkillData> callback)
        {
            _skillLoader.LoadSkillData(characterName, skillId, callback);
        }

        public void LoadProp(string characterName, string propId, string overridePropId, Action<PropData> callback)
        {
            _propLoader.LoadProp(characterName, propId, overridePropId, callback);
        }

        public void LoadVfx(string vfxId, Action<VfxData> callback)
        {
            _vfxLoader.LoadVfx(vfxId, callback);
        }

        public RegionData LoadRegion(string regionId)
        { 
            // Unlike the other loads, a region is returned directly instead of through a callback.
            return _regionLoader.LoadRegion(regionId);
        }

        public void Dispose()
        {
            _toolDataLoader.Dispose();
            _regionLoader.Dispose();
        }
        
        private bool _isBusy;
        private readonly ToolDataLoader _toolDataLoader;
        private readonly CharacterLoader _characterLoader;
        private readonly SkillLoader _skillLoader;
        private readonly PropLoader _propLoader;
        private readonly VfxLoader _vfxLoader;
        private readonly RegionLoader _regionLoader;
    }
}
