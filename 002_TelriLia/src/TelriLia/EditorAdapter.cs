using System.Collections.Generic;
using UnityEngine;

namespace TelriLia
{
    /// <summary>
    /// Used in the editor. It overrides every ad call so that none of them throws, and it logs the
    /// call name instead of showing an ad.
    /// </summary>
    public class EditorAdapter : MediatorAdapter
    {
        public EditorAdapter()
        {
        }

        /// <summary>
        /// Does not call base.Init, so the stored ids stay null in the editor.
        /// </summary>
        public override void Init(string adUnitId, string userId, string deviceToken){ }

        public override void LoadInterstitial(string adUnitId)
        {
            Debug.Log("LoadInterstitial");
        }

        public override void ShowInterstitial()
        {
            Debug.Log("ShowInterstitial");
        }
        
        public override void SetInterstitialKeywords(Dictionary<string, string> keywords)
        {
            Debug.Log("SetInterstitialKeywords");
        }
        
        /// <summary>
        /// Availability checks always return false, so code that waits for an available ad never
        /// shows one in the editor.
        /// </summary>
        public override bool IsInterstitialAvailable()
        {
            Debug.Log("IsInterstitialAvailable");
            return false;
        }
        
        /// <summary>
        /// Only the call name is logged, not the arguments.
        /// </summary>
        public override void SetBannerLayout(int x, int y, int width, int height)
        {
            Debug.Log("SetBannerLayout");
        }

        public override void LoadBanner(string adUnitId)
        {
            Debug.Log("LoadBanner");
        }

        public override void ShowBanner()
        {
            Debug.Log("ShowBanner");
        }
        public override void HideBanner()
        {
            Debug.Log("HideBanner");
        }
        
        public override bool IsBannerAvailable()
        {
            Debug.Log("IsBannerAvailable");
            return false;
        }

        public override void LoadRewarded(string adUnitId)
        {
            Debug.Log("LoadRewarded");
        }
        
        public override void ShowRewardedOpportunityReached()
        {
            Debug.Log("ShowRewardedOpportunityReached");
        }

        public override void ShowRewarded()
        {
            Debug.Log("ShowRewarded");
        }
        
        public override void ShowRewardedOpportunityExpired()
        {
            Debug.Log("ShowRewardedOpportunityExpired");
        }
        
        public override bool IsRewardedAvailable()
        {
            Debug.Log("IsRewardedAvailable");
            return false;
        }

        public override void LoadOfferWall()
        {
            Debug.Log("LoadOfferWall");
        }

        public override void ShowOfferWall()
        {
            Debug.Log("ShowOfferWall");
        }

        public override bool IsOfferwallAvailable()
        {
            Debug.Log("IsOfferwallAvailable");
            return false;
        }

        /// <summary>
        /// Always returns MOPUB whatever the name, matching GetAdMediator below.
        /// </summary>
        public override AdNetwork DecodeNetworkFromClass(string className)
        {
            Debug.Log("DecodeNetworkFromClass");
            return AdNetwork.MOPUB;
        }

        public override AdMediator GetAdMediator()
        {
            Debug.Log("GetAdMediator");
            return AdMediator.MOPUB;
        }
    }
}
