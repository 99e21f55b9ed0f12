/*
 * Rotates the home screen carousel through up to three live-ops event banners, falling back to a
 * default banner when none qualify. Each enable, and each events-updated message while enabled,
 * rebuilds the list from the facade's sorted carousel events. Existing BannerData is reused so
 * loaded images survive, and dropped entries are disposed. Update counts down _secsPerItem and
 * picks the next valid index that has a loaded image. A change fills and animates in the next
 * banner, and deep links stay blocked until OnCarouselTransitionFinished copies it onto the
 * current banner.
 */
using Branevia.Messaging;
using Branevia.Pepe.source.Business.Gameplay.HomeScreen.Carousel;
using Branevia.Pepe.Business.Gameplay.Inventory.LiveOps;
using Branevia.Pepe.Business.Manager.DeepLink;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents;
using Branevia.Pepe.Core.PepePlatform.Services.LiveOps;
using Frictionless;
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.HomeScreen.Carousel
{
    [RequireComponent(typeof(Animator))]
    public class HomeScreenEventCarouselItem : MonoBehaviour
    {
        private const int _maxCarouselBanners = 3;

        private readonly int _changeItemTrigger = Animator.StringToHash("next");

        [SerializeField]
        private BannerData _defaultItemData;
        [SerializeField]
        private float _secsPerItem;

        [SerializeField]
        private CarouselBanner _currentBanner;
        [SerializeField]
        private CarouselBanner _nextBanner;

        /// <summary>
        /// Created on the first enable only; SetCarouselItems later replaces its contents in place.
        /// </summary>
        private List<BannerData> _items;
        private Animator _animator;
        /// <summary>
        /// -1 means no event is shown and the default banner is in place.
        /// </summary>
        private int _currentItemIndex = -1;
        private bool _started;
        private float _timeToUpdate;
        private bool _blockDeeplinks;

        public void Update()
        {
            if (_items == null || _items.Count == 0 || !_started)
                return;

            _timeToUpdate -= Time.deltaTime;
            if (_timeToUpdate > 0)
                return;

            // The timer restarts even when no new index is found, so a lone item is rechecked once
            // per period.
            _timeToUpdate = _secsPerItem;

            int nextIndex = GetNextIndex();
            if (nextIndex == _currentItemIndex)
                return;

            UpdateCarouselImage(nextIndex);
        }

        private void OnEnable()
        {
            // Setup runs on the first enable only; later enables just refresh the events and
            // subscribe again, which OnDisable undoes.
            if (!_started)
            {
                _items = new List<BannerData>();
                _currentBanner.SetData(_defaultItemData);

                _animator = GetComponent<Animator>();

                _started = true;
            }

            UpdateCarouselEvents();
            MessageRouter.AddListener<LiveOpsEventsUpdatedMessage>(OnUpdated);
        }
         
        private void OnUpdated(LiveOpsEventsUpdatedMessage obj)
        {
            UpdateCarouselEvents();
        }

        private void OnDisable()
        {
            MessageRouter.RemoveListener<LiveOpsEventsUpdatedMessage>(OnUpdated);
        }

        private BannerData GetCarouselData(PlayerItemLiveOpsEvent loEvent)
        {
            // Matching by event keeps the existing BannerData and its image handle instead of
            // loading the background again.
            foreach (var loData in _items)
                if (loData.PlayerItem == loEvent)
                    return loData;

            var item = new BannerData();
            item.SetData(loEvent, loEvent.GetGameItem<GICarouselEvent>());
            return item;
        }

        private void UpdateCarouselEvents()
        {
            _timeToUpdate = _secsPerItem;

            var currentItems = new List<BannerData>();

            var events = ServiceFactory.Instance.Resolve<LiveOpsEventFacade>().GetCarouselEvents();
            events.Sort();

            int size = 0;
            for (int i = 0; i < events.Count; ++i)
            {
                PlayerItemLiveOpsEvent lo = events[i];
                BannerData item = GetCarouselData(lo);

                // Invalid entries don't count toward the limit, so later events can fill the three
                // places.
                if(!item.IsValid())
                {
                    continue;
                }

                currentItems.Add(item);

                if (++size == _maxCarouselBanners)
                    break;
            }

            SetCarouselItems(currentItems);
        }

        private void SetCarouselItems(List<BannerData> newItems)
        {
            // Dispose unused assets
            foreach (BannerData currentLoData in _items)
            {
                // An old item is kept when any new item shares its event, because GetCarouselData
                // handed back that same instance.
                bool disposable = true;
                foreach (BannerData newLoData in newItems)
                {
                    if (newLoData.PlayerItem == currentLoData.PlayerItem)
                    {
                        disposable = false;
                        break;
                    }
                }

                if (disposable)
                    currentLoData.Dispose();
            }

            _items.Clear();
            _items.AddRange(newItems);

            // With nothing to show, both banners fall back to the default.
            if (_items.Count == 0)
            {
                _currentBanner.SetData(_defaultItemData);
                _nextBanner.SetData(_defaultItemData);
                _currentItemIndex = -1;
            }
            else if (_started && _currentItemIndex == -1)
            {
                // Coming from the default banner, the first item is shown directly.
                UpdateCarouselImage(GetNextIndex());
            }
            else
            {
                // Otherwise the index is parked on the last item so the next tick wraps to 0: with
                // three items it becomes 2, and GetNextIndex starts at (2 + 1) % 3 = 0.
                _currentItemIndex = _items.Count - 1;
            }
        }

        private int GetNextIndex()
        {
            if (_items.Count == 0)
                return -1;

            // The search starts after the current index and wraps around once, so from -1 it
            // starts at 0. Items whose image is still loading are skipped, and -1 is returned when
            // none qualifies.
            var startOffset = (_currentItemIndex + 1) % _items.Count;
            for (int i = 0; i < _items.Count; i++)
            {
                var index = (startOffset + i) % _items.Count;
                if (_items[index].IsValid() && _items[index].Image != null)
                    return index;
            }
            return -1;
        }

        private void UpdateCarouselImage(int nextItemIndex)
        {
            if (nextItemIndex == _currentItemIndex)
                return;

            // Any move away from a shown item, or back to the default, is animated; only the first
            // move from the default to an item is applied straight to the current banner.
            if (_currentItemIndex != -1 || nextItemIndex == -1)
            {
                if (nextItemIndex >= _items.Count || nextItemIndex == -1)
                {
                    nextItemIndex = -1;
                    _nextBanner.SetData(_defaultItemData);
                }
                else
                {
                    _nextBanner.SetData(_items[nextItemIndex]);
                }

                _animator.SetTrigger(_changeItemTrigger);
                // Clicks are ignored until the transition finishes, so no deep link opens for a
                // banner that is being replaced.
                _blockDeeplinks = true;
            }
            else
            {
                _currentBanner.SetData(_items[nextItemIndex]);
            }

            _currentItemIndex = nextItemIndex;
        }

        // Animation Event
        public void OnCarouselTransitionFinished()
        {
            // An index outside the list, such as -1 or one left over after the list shrank,
            // restores the default banner; either way clicks are allowed again.
            if (_currentItemIndex < 0 || _currentItemIndex >= _items.Count)
            {
                _currentBanner.SetData(_defaultItemData);
            }
            else
            {
                _currentBanner.SetData(_items[_currentItemIndex]);
            }

            _blockDeeplinks = false;
        }

        public void Click()
        {
            // Opens the current banner's link only when no transition is running, an event is
            // selected and the banner has a link.
            if (!_blockDeeplinks &&
                _currentItemIndex != -1 &&
                !string.IsNullOrEmpty(_currentBanner.DeepLink))
            {
                DeepLinkManager.Instance.OpenUri(_currentBanner.DeepLink);
            }
        }
    }
}
