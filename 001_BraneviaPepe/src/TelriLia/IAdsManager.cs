/*
 * Contract for the ads layer: Init, optionally in debug mode, followed by load and show calls for
 * each format, each tied to a Placement. Rewarded calls also take a zone id, so rewarded
 * availability is checked per zone, while interstitial and offer-wall availability is a single
 * flag each. Rewarded and offer-wall shows also have OpportunityReached and OpportunityExpired
 * calls alongside the show itself. Targeting setters take a network name, so age, gender, birthday
 * and location tracking are set per network. Banner layout takes integer x, y, width and height,
 * and the banner size is read back in pixels.
 */
using System.Collections.Generic;

namespace TelriLia
{
    public interface IAdsManager
    {
        void                    Init();
        void                    Init(bool isDebug);
        void                    SetBannerLayout(Placement placement, int x, int y, int width, int height);
        void                    ShowBanner();
        void                    HideBanner();
        void                    LoadInterstitial(Placement placement);
        void                    ShowInterstitial(Placement placement);
        void                    LoadRewarded(Placement placement, string zoneId);
        void                    ShowRewardedOpportunityReached(Placement placement, string zoneId);
        void                    ShowRewarded(Placement placement, string zoneId);
        void                    ShowRewardedOpportunityExpired(Placement placement, string zoneId);
        void                    LoadOfferWall(Placement placement);
        void                    ShowOfferWallOpportunityReached(Placement placement);
        void                    ShowOfferWall(Placement placement);
        void                    ShowOfferWallOpportunityExpired(Placement placement);
        void                    SetUserId(string userId, string deviceToken);
        void                    SetBirthday(string networkName, int year, int month, int day);
        void                    SetAge(string networkName, int age);
        void                    SetGender (string networkName, string gender);
        void                    SetLocationTracking (string networkName, bool trackingEnabled);
        void                    SetInterstitialKeywords(Dictionary<string, string> keywords);
        bool                    IsInterstitialAvailable();
        bool                    IsRewardedAvailable(string zoneId);
        bool                    IsOfferWallAvailable();
        string                  GetAdsSDKVersion();
        int                     GetBannerWidthPxl();
        int                     GetBannerHeightPxl();
    }
}
