namespace TelriLia
{
    /// <summary>
    /// Loading and showing of a full-screen ad type through its funnels. The Handle* methods are
    /// the platform plug-in's answers, sent by name to the manager's GameObject.
    /// </summary>
    public abstract class FullScreenAdsManager : AdTypeManager
    {
        protected override Availability IsPlacementAvailable(Placement placement)
        {
            return AdShowOption.IsPlacementAvailable(ClassAdType(), placement);
        }

        protected abstract void AdapterLoad();

        protected abstract void AdapterShow();

        protected abstract void LoadFailed(string reason);

        protected abstract void ShowFailed(string reason);

        public void Load(Placement placement)
        {
            if (LoadFunnel != null && (LoadFunnel.IsLoading() || LoadFunnel.IsLoaded()))
            {
                SkipLoadOpportunity(placement, (LoadFunnel.IsLoaded() ? AdFailureReason.ALREADY_LOADED : AdFailureReason.ALREADY_LOADING).ToString());
                return;
            }
            LoadFunnel = CreateLoadFunnel(placement);
            LoadFunnel.SetIsOppReached(false);
            Availability availability = IsPlacementAvailable(LoadFunnel.Placement);
            if (!availability.Available)
            {
                LoadFunnel.SetIsOppSkipped(availability.Reason);
                LoadFailed(availability.Reason);
                return;
            }
            LoadFunnel.SetIsLoading(AdUnitId);
            AdapterLoad();
        }

        public void Show(Placement placement)
        {
            if (ShowFunnel == null || !ShowFunnel.IsOppReached())
            {
                ShowOpportunityReached(placement);
            }
            if (AdManagerCatalog.DisplayingAd())
            {
                ShowFunnel.SetIsOppSkipped(AlreadyShowingErrorMsg, false);
                ShowFailed(AdFailureReason.ALREADY_SHOWING.ToString());
                return;
            }
            Availability availability = IsPlacementAvailable(ShowFunnel.Placement);
            if (!availability.Available)
            {
                ShowFunnel.SetIsOppSkipped(availability.Reason, false);
                ShowFailed(availability.Reason);
                return;
            }
            ShowFunnel.SetIsRequested(AdUnitId);
            if (!IsReadyToShow())
            {
                ShowFunnel.SetIsFailed(AdFailureReason.NO_AD_READY.ToString());
                ShowFailed(AdFailureReason.NO_AD_READY.ToString());
                return;
            }
            ShowFunnel.SetIsReady(LoadFunnel);
            AdapterShow();
        }

        /// <summary>A show that failed outside the manager (the game's own checks).</summary>
        public void TrackShowFailed(string reason)
        {
            if (ShowFunnel != null)
            {
                ShowFunnel.SetIsFailed(reason);
            }
        }

        public void HandleAttemptLoad(string networkClassName)
        {
            LoadFunnel.LoadAttempted(Adapter.DecodeNetworkFromClass(networkClassName));
        }

        public void HandleAttemptSucceeded(string creativeId)
        {
            LoadFunnel.LoadAttemptSucceeded(creativeId);
        }

        public void HandleAttemptFailed(string error)
        {
            LoadFunnel.LoadAttemptFailed(error);
        }

        public virtual void HandleReady(string msg)
        {
            LoadFunnel.SetIsLoaded();
        }

        public void HandleFailed(string reason)
        {
            LoadFunnel.SetIsFailed(reason);
            LoadFailed(reason);
        }

        public virtual void HandleShown(string msg)
        {
            ShowFunnel.SetIsShowing();
            string prefix = "ads_" + ClassAdType().ToString().ToLowerInvariant() + "_cap";
            Settings.AdVariableManager.Instance.UpdateVariable(prefix);
            Settings.AdVariableManager.Instance.UpdateVariable(prefix + "_", ShowFunnel.Placement);
        }

        public void HandleShowFailed(string reason)
        {
            ShowFunnel.SetIsFailed(reason);
            ShowFailed(reason);
        }

        public void HandleTapped(string msg)
        {
            ShowFunnel.Tapped();
        }

        /// <summary>The ad closed: it was used, so the next show needs a new load.</summary>
        public virtual void HandleDismissed(string msg)
        {
            ShowFunnel.SetIsDismissed();
            LoadFunnel = null;
        }
    }
}
