using UnityEngine;

namespace TelriLia
{
    /// <summary>
    /// On iOS, Tapjoy only reports itself, and every ad call throws NotSupportedException from the
    /// base.
    /// </summary>
    public class IOSTapjoyAdapter : MediatorAdapter 
    {
        public IOSTapjoyAdapter()
        {
        }
        
        /// <summary>
        /// Any class name gives TAPJOY, even null.
        /// </summary>
        public override AdNetwork DecodeNetworkFromClass(string className)
        {
            return AdNetwork.TAPJOY;
        }

        public override AdMediator GetAdMediator()
        {
            return AdMediator.TAPJOY;
        }
    }

    public class AndroidTapjoyAdapter : MediatorAdapter
    {
        AndroidJavaClass tapjoyJavaClass;
        AndroidJavaClass offerwallJavaClass;

        public AndroidTapjoyAdapter()
        {
        }
        
        /// <summary>
        /// The offer wall class is created only here, so offer wall calls made before Init throw
        /// NullReferenceException.
        /// </summary>
        public override void Init(string adUnitId, string userId, string deviceToken)
        {
            base.Init(adUnitId, userId, deviceToken);
            tapjoyJavaClass = new AndroidJavaClass("com.cymetec.ads.networks.tapjoy.TapjoyMediator");
            tapjoyJavaClass.CallStatic("init", adUnitId, userId, deviceToken);
            offerwallJavaClass = new AndroidJavaClass("com.cymetec.ads.networks.tapjoy.offerwall.OfferwallTapjoyMediator");
        }

        public override bool IsOfferwallAvailable()
        {
            return offerwallJavaClass.CallStatic<bool>("isOfferwallAvailable");
        }

        public override void LoadOfferWall()
        {
            offerwallJavaClass.CallStatic("loadOfferWall");
        }

        public override void ShowOfferWall()
        {
            offerwallJavaClass.CallStatic("showOfferWall");
        }

        /// <summary>
        /// Any class name gives TAPJOY, even null.
        /// </summary>
        public override AdNetwork DecodeNetworkFromClass(string className)
        {
            return AdNetwork.TAPJOY;
        }

        public override AdMediator GetAdMediator()
        {
            return AdMediator.TAPJOY;
        }
    }
}
