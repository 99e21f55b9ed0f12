using System;
using System.Collections.Generic;

namespace TelriLia
{
    /// <summary>
    /// Base for one mediation service on one platform. Every ad call throws NotSupportedException
    /// unless a subclass overrides it, so callers may only use the formats the chosen adapter
    /// implements.
    /// </summary>
    public abstract class MediatorAdapter
    {
        protected string _adUnitId;
        protected string _userId;
        protected string _deviceToken;

        protected MediatorAdapter()
        {
        }

        /// <summary>
        /// Overrides that read these fields must call this first, or _userId and the others stay
        /// null.
        /// </summary>
        public virtual void Init(string adUnitId, string userId, string deviceToken)
        {
            _adUnitId = adUnitId;
            _userId = userId;
            _deviceToken = deviceToken;
        }
        
        public virtual void LoadInterstitial(string adUnitId)
        {
            throw new NotSupportedException();
        }

        public virtual void ShowInterstitial()
        {
            throw new NotSupportedException();
        }
        
        public virtual void SetInterstitialKeywords(Dictionary<string, string> keywords)
        {
            throw new NotSupportedException();
        }
        
        public virtual bool IsInterstitialAvailable()
        {
            throw new NotSupportedException();
        }
        
        public virtual void SetBannerLayout(int x, int y, int width, int height)
        {
            throw new NotSupportedException();
        }

        public virtual void LoadBanner(string adUnitId)
        {
            throw new NotSupportedException();
        }

        public virtual void ShowBanner()
        {
            throw new NotSupportedException();
        }

        public virtual void HideBanner()
        {
            throw new NotSupportedException();
        }

        public virtual bool IsBannerAvailable()
        {
            throw new NotSupportedException();
        }

        public virtual void LoadRewarded(string adUnitId)
        {
            throw new NotSupportedException();
        }

        public virtual void ShowRewardedOpportunityReached()
        {
            throw new NotSupportedException();
        }

        public virtual void ShowRewarded()
        {
            throw new NotSupportedException();
        }

        public virtual void ShowRewardedOpportunityExpired()
        {
            throw new NotSupportedException();
        }

        public virtual bool IsRewardedAvailable()
        {
            throw new NotSupportedException();
        }

        public virtual void LoadOfferWall()
        {
            throw new NotSupportedException();
        }

        public virtual void ShowOfferWall()
        {
            throw new NotSupportedException();
        }

        public virtual bool IsOfferwallAvailable()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Maps the class name the mediator reports for a served ad to the network behind it.
        /// </summary>
        public abstract AdNetwork DecodeNetworkFromClass(string className);

        /// <summary>
        /// Names the mediation service, whichever network served the ad.
        /// </summary>
        public abstract AdMediator GetAdMediator();
    }
}
