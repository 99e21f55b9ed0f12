/*
 * Displays one BannerData through serialized UnityEvents for the image, title, description and
 * timer text, and keeps a countdown to the banner's time reference. SetData pushes every field and
 * starts a new RemainingServerTime. Update ticks it while the timer object is shown and refreshes
 * the text whenever Tick returns true.
 */
using Branevia.Pepe.Common.Events;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.source.Business.UI;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.source.Business.Gameplay.HomeScreen.Carousel
{
    public class CarouselBanner : MonoBehaviour
    {
        [SerializeField]
        private UnityEventTexture _image;
        [SerializeField]
        private UnityEventString _title;
        [SerializeField]
        private UnityEventString _description1;
        [SerializeField]
        private UnityEventString _timer;

        [SerializeField]
        private GameObject _timerObject;
        [SerializeField]
        private GameObject _panelObject;

        /// <summary>
        /// Copied from the last SetData; the carousel reads it when clicked.
        /// </summary>
        public string DeepLink { get; private set; }

        private RemainingServerTime _remainingTime;
        private LocalizationService _localizationService;

        private void Update()
        {
            if (_remainingTime == null || !_timerObject.activeSelf)
                return;

            if (_remainingTime.Tick(false))
            {
                UpdateRemainingTime(_remainingTime.RemainingSecs);
            }
        }

        public void SetData(BannerData obj)
        {
            if (_localizationService == null)
                _localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();

            DeepLink = obj.DeepLink;

            // An empty title hides the whole panel.
            _panelObject.SetActive(!string.IsNullOrEmpty(obj.Title));
            _title.Invoke(_localizationService.Localize(obj.Title).ToUpper());
            _description1.Invoke(_localizationService.Localize(obj.Description));
            _image.Invoke(obj.Image);

            _remainingTime = new RemainingServerTime(ServiceFactory.Instance.Resolve<GlobalTimeFacade>());
            _remainingTime.SetDateTimeReference(obj.TimeReference);
            UpdateRemainingTime(_remainingTime.RemainingSecs);
        }

        private void UpdateRemainingTime(float remainingTime)
        {
            // The timer object is shown only while seconds remain. Once it is hidden, Update stops
            // ticking, so it stays hidden until the next SetData.
            var hasTimer = _remainingTime.RemainingSecs > 0;
            if (hasTimer != _timerObject.activeSelf)
                _timerObject.SetActive(hasTimer);

            _timer.Invoke(TimeFormat.FormatTime((int)remainingTime, _localizationService));
        }
    }
}
