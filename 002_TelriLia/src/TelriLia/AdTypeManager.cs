/*
 * Abstract base component for one ad type that stores the collaborators handed over by Init and
 * keeps one load funnel and one show funnel for the current placement. Subclasses supply the ad
 * type and the placement check; funnels come from the shared factory with the adapter's mediator
 * and that ad type, and a null placement becomes Placement.NonePlacement. Skip and expire calls
 * mark the stored funnel when its opportunity was reached, and otherwise a fresh funnel that is
 * marked and then dropped. Init has to run first, because the factory and adapter are unset until
 * then.
 */
using System.Collections.Generic;
using TelriLia.funnel;
using TelriLia.Util;
using UnityEngine;
using EventPayload = Cymetec.CymetecAnalytics.EventPayload;

namespace TelriLia
{
    public abstract class AdTypeManager : MonoBehaviour
    {
        protected AdShowOption AdShowOption;
        protected AdsManager AdsManager;
        protected MediatorAdapter Adapter;
        protected PlatformHelper Helper;
        /// <summary>
        /// Both funnels stay null until a load or show path creates them, which is why every status
        /// query below checks for null first.
        /// </summary>
        protected LoadFunnel LoadFunnel;
        protected ShowFunnel ShowFunnel;
        protected FunnelFactory FunnelFactory;
        protected AdManagerCatalog AdManagerCatalog;

        // key constants
        protected const string AlreadyShowingErrorMsg = "Ad being displayed";

        private void Awake()
        {
            // Keeps the manager, and with it its funnels, alive across scene loads.
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Only stores references and the ad unit id and creates no funnel; AdsManager calls it
        /// again when its debug flag changes, replacing the adapter, option and factory.
        /// </summary>
        public virtual void Init(AdsManager adsManager, MediatorAdapter adapter, AdShowOption adShowOption,
            PlatformHelper helper,
            FunnelFactory funnelFactory, string adUnitId, AdManagerCatalog adManagerCatalog)
        {
            AdsManager = adsManager;
            Adapter = adapter;
            AdShowOption = adShowOption;
            Helper = helper;
            AdUnitId = adUnitId;
            FunnelFactory = funnelFactory;
            AdManagerCatalog = adManagerCatalog;
        }

        public string AdUnitId { get; set; }

        /// <summary>
        /// Basic inheritance stuff. Everything gets get and useful from the child ahead of time
        /// since we shouldn't expect any dynamic information to come down after the fact.
        /// </summary>
        /// <returns></returns>
        protected abstract AdType ClassAdType();

        // Return wether the passed in placement is available
        protected abstract Availability IsPlacementAvailable(Placement placement);

        /// <summary>
        /// Replaces both funnels for the same placement without closing the old ones, so callers
        /// such as BannerAdsManager.Load dismiss or fail the previous funnels first.
        /// </summary>
        protected virtual void ResetFunnels(Placement placement)
        {
            LoadFunnel = CreateLoadFunnel(placement);
            ShowFunnel = CreateShowFunnel(placement);
        }

        protected LoadFunnel CreateLoadFunnel(Placement placement)
        {
            placement = placement ?? Placement.NonePlacement;
            return FunnelFactory.CreateLoadFunnel(placement, Adapter.GetAdMediator(), ClassAdType());
        }

        protected ShowFunnel CreateShowFunnel(Placement placement)
        {
            placement = placement ?? Placement.NonePlacement;
            return FunnelFactory.CreateShowFunnel(placement, Adapter.GetAdMediator(), ClassAdType());
        }

        protected virtual bool IsReadyToShow()
        {
            return isLoadedAd();
        }

        protected void SkipLoadOpportunity(Placement placement, string reason)
        {
            if (isLoadOpportunityReached())
            {
                LoadFunnel.SetIsOppSkipped(reason);
            }
            else
            {
                var unEnteredFunnel = CreateLoadFunnel(placement);
                unEnteredFunnel.SetIsOppReached(false);
                unEnteredFunnel.SetIsOppSkipped(reason);
            }
        }

        public void SkipShowOpportunity(Placement placement, string reason, bool expire = false)
        {
            if (isShowOpportunityReached())
            {
                ShowFunnel.SetIsOppSkipped(reason, expire);
            }
            else
            {
                var unEnteredFunnel = CreateShowFunnel(placement);
                unEnteredFunnel.SetIsOppReached(false);
                unEnteredFunnel.SetIsOppSkipped(reason, expire);
            }
        }

        public void ExpireShowOpportunity(Placement placement)
        {
            // Expiry is recorded as a skip with an empty reason and the expire flag set.
            SkipShowOpportunity(placement, string.Empty, true);
        }

        public void ShowOpportunityReached(Placement placement, bool overrideOpportunity = true)
        {
            // Three cases: while the current show funnel is in its showing process, the new
            // opportunity goes to SkipShowOpportunity with ALREADY_SHOWING and ShowFunnel is not
            // replaced; if an opportunity was already reached and overriding is allowed, that one
            // is expired and a new funnel started; if none was reached, a new funnel is started. A
            // reached opportunity with overrideOpportunity false leaves everything as it is.
            if (ShowFunnel != null && ShowFunnel.IsInShowingProcess())
            {
                SkipShowOpportunity(placement, AdFailureReason.ALREADY_SHOWING.ToString(), false);
            }
            else if (isShowOpportunityReached() && overrideOpportunity)
            {
                SkipShowOpportunity(placement, string.Empty, true);
                ShowFunnel = CreateShowFunnel(placement);
                ShowFunnel.SetIsOppReached(false);
            }
            else if (!isShowOpportunityReached())
            {
                ShowFunnel = CreateShowFunnel(placement);
                ShowFunnel.SetIsOppReached(false);
            }
        }


        public List<AdAttribute> LastAdInfo()
        {
            // Reads both funnels without null checks, so a load and a show funnel must exist;
            // AdsManager calls it only once a callback has set the last displayed manager.
            return new List<AdAttribute>
            {
                new AdAttribute("ad_type", ShowFunnel.AdType.ToString()),
                new AdAttribute("mediator", ShowFunnel.Mediator.ToString()),
                new AdAttribute("network", ShowFunnel.Network.ToString()),
                new AdAttribute("creative_id", ShowFunnel.CreativeId),
                new AdAttribute("ad_unit_id", ShowFunnel.AdUnitId),
                new AdAttribute("load_funnel_id", LoadFunnel.FunnelId),
                new AdAttribute("show_funnel_id", ShowFunnel.FunnelId)
            };
        }

        public bool IsShowingAd()
        {
            // Each of these queries returns false while its funnel is null.
            return ShowFunnel != null && ShowFunnel.IsShowing();
        }

        public bool isLoadedAd()
        {
            return LoadFunnel != null && LoadFunnel.IsLoaded();
        }

        private bool isLoadOpportunityReached()
        {
            return LoadFunnel != null && LoadFunnel.IsOppReached();
        }

        private bool isShowOpportunityReached()
        {
            return ShowFunnel != null && ShowFunnel.IsOppReached();
        }
    }
}
