/*
 * Loads battle view assets. Characters, skills, props and vfx arrive through callbacks, while a
 * region is returned directly. Prop loading takes an override id beside the prop id. The loader
 * reports busy state, and it declares Dispose itself rather than inheriting IDisposable.
 */
using System;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Loader.Data;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Loader
{
    public interface IPrankViewLoader : INotifyBusyState
    {
        void LoadCharacter(string sceneObjId, string characterId, string characterName, int characterSkin, int layer, Action<CharacterData> callback);
        void LoadSkill(string characterName, string skillId, Action<SkillData> callback);
        void LoadProp(string characterName, string propId, string overridePropId, Action<PropData> callback);
        void LoadVfx(string vfxId, Action<VfxData> callback);
        RegionData LoadRegion(string regionId);
        void Dispose();
    }
}
