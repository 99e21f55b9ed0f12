/*
 * Supplies gacha wheel, side-button and character assets in two ways. The TryGet methods return an
 * asset through an out parameter and report with a bool whether one was available. The Load
 * methods deliver the asset later through a callback that also receives the GachaImpl it was
 * requested for. The Unload methods release cached wheels, characters, side-button images or
 * temporary assets.
 */
using System;
using UnityEngine;
using Branevia.Pepe.Business.Gameplay.Gacha.Setup;
namespace Branevia.Pepe.Business.Gameplay.Gacha
{
    public interface IGachaAssetsProvider
    {
        bool TryGetSideButtonImage(GachaImpl gachaImpl, out Sprite image);
        bool TryGetWheelAssets(GachaImpl gachaImpl, out GameObject roulette);
        void LoadWheelObject(GachaImpl gachaImpl, Action<GachaImpl, GameObject> callback);
        void LoadSideButtonImage(GachaImpl gachaImpl, Action<GachaImpl, Sprite> callback);
        bool TryGetCharacterAsset(GachaImpl gachaImpl, out GameObject character);
        void LoadCharacter(GachaImpl gachaImpl, Action<GachaImpl, GameObject> callback);
        void UnloadCachedWheels(GachaImpl currentWheel);
        void UnloadCachedCharacters(GachaImpl currentGacha);
        void UnloadSideButtonImages();
        void UnloadTemporaryAssets(GachaImpl currentGacha = null);
    }
}
