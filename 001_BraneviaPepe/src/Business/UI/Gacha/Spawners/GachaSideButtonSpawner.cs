/*
 * RefreshButtonsAssets walks the configured wheels, skips those the GachaFacade does not know by
 * tag, and returns one data object per remaining wheel, in configuration order. A cached image is
 * set at once; otherwise a load is started, and its callback fills the same data object later,
 * provided no Dispose came in between. Clicks come back through SelectGacha and go out as
 * OnButtonClick with the tag.
 */
using System;
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Gacha;
using Branevia.Pepe.Business.Gameplay.Gacha.Setup;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.Gacha;
using Frictionless;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Business.UI.Gacha.Spawners
{
    /// <summary>
    /// Builds the side button data of every configured wheel that the game items hold. A button
    /// whose image is not cached yet gets it later, announced by a GachaSideButtonLoadedMessage.
    /// </summary>
    public class GachaSideButtonSpawner : IDisposable
    {
        public event Action<string> OnButtonClick;

        private readonly IGachaAssetsProvider _assetsProvider;
        private readonly IGachaSetupsProvider _setupsProvider;
        private readonly ToggleGroup _toggleGroup;
        private readonly GachaFacade _gachaFacade;

        /// <summary>
        /// Raised by Dispose, so image loads that finish after it are ignored.
        /// </summary>
        private int _generation;

        public GachaSideButtonSpawner(IGachaAssetsProvider assetsProvider, IGachaSetupsProvider setupsProvider, ToggleGroup toggleGroup)
        {
            _assetsProvider = assetsProvider;
            _setupsProvider = setupsProvider;
            _toggleGroup = toggleGroup;
            _gachaFacade = ServiceFactory.Instance.Resolve<GachaFacade>();
        }

        public List<GachaSideButtonData> RefreshButtonsAssets()
        {
            var buttons = new List<GachaSideButtonData>();
            foreach (GachaImpl gachaImpl in _setupsProvider.GetGachaImpls())
            {
                var gacha = _gachaFacade.GetGachaByTag(gachaImpl.Name);
                // A configured wheel with no gacha of that name yields no button.
                if (gacha == null)
                {
                    continue;
                }

                // IsToggleEnabled is true only for the wheel whose name equals the current gacha
                // tag.
                var data = new GachaSideButtonData
                {
                    GachaTag = gachaImpl.Name,
                    Gacha = gacha,
                    SelectGachaCallback = SelectGacha,
                    GroupToggle = _toggleGroup,
                    IsRegional = gachaImpl.IsRegional,
                    IsToggleEnabled = gachaImpl.Name == _gachaFacade.CurrentGachaTag,
                    Weight = gachaImpl.Weight
                };

                if (_assetsProvider.TryGetSideButtonImage(gachaImpl, out Sprite image))
                {
                    data.SideButtonImage = image;
                }
                else
                {
                    // The generation is captured now, so the callback can tell whether Dispose has
                    // run since.
                    int generation = _generation;
                    _assetsProvider.LoadSideButtonImage(gachaImpl, (loaded, sprite) => OnImageLoaded(generation, data, sprite));
                }

                buttons.Add(data);
            }

            return buttons;
        }

        public void Dispose()
        {
            // Example: a load started at generation 0 finishes after Dispose has made it 1; 0
            // differs from 1, so the result is dropped. Buttons built after Dispose capture 1 and
            // still receive their images.
            _generation++;
        }

        private void OnImageLoaded(int generation, GachaSideButtonData data, Sprite sprite)
        {
            if (generation != _generation)
            {
                return;
            }

            // This is the same instance that RefreshButtonsAssets put in its list, so the sprite
            // lands on the listed button data, and the message carries that instance.
            data.SideButtonImage = sprite;
            MessageRouter.RaiseMessage(new GachaSideButtonLoadedMessage { LoadedSideButtonData = data });
        }

        private void SelectGacha(string gachaTag)
        {
            OnButtonClick?.Invoke(gachaTag);
        }
    }
}
