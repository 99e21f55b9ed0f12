/*
 * Home screen slot that is always unlocked and forwards clicks to the carousel component on its
 * instantiated model, doing nothing extra when the model has none.
 */
using Branevia.Pepe.Business.Gameplay.HomeScreen.Carousel;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.HomeScreen.Prototype
{
    public class HomeScreenEventCarouselSlot : BaseHomeScreenSlot
    {
        private HomeScreenEventCarouselItem _carouselItem;

        public override void OnModelInstantiated(GameObject newObject)
        {
            base.OnModelInstantiated(newObject);
            // Null when the model lacks the component, which DoClick checks for.
            _carouselItem = newObject.GetComponent<HomeScreenEventCarouselItem>();
        }

        protected override void DoClick()
        {
            base.DoClick();

            if (_carouselItem != null)
            {
                _carouselItem.Click();
            }
        }

        public override bool IsUnlocked()
        {
            return true;
        }
    }
}
