/*
 * Routes native calls (local notifications, a readiness signal, a review request and a crash call)
 * through one shared NativeServices object. That object passes each call to a platform
 * implementation chosen on first use. On Android, calls go to static methods of a Java support
 * class through a short-lived AndroidJavaClass that is disposed after each call. On any other
 * runtime platform the stub turns every call into a no-op. Callers use NativeServices.Instance and
 * never see which implementation is active.
 */
using UnityEngine;

namespace Cymetec
{
    public class NativeServices : INativeServices
    {
        /// <summary>
        /// Null until the first member call, then holds the same implementation for the rest of the
        /// object's life.
        /// </summary>
        private INativeServices servicesImpl = null;

        private static NativeServices instance = new NativeServices();

        /// <summary>
        /// An explicit static constructor keeps the C# compiler from marking the type
        /// beforefieldinit, so the instance field is initialized when the type is first used.
        /// </summary>
        static NativeServices() { }
        /// <summary>
        /// Protected so outside code cannot create more instances, while subclasses still can.
        /// </summary>
        protected NativeServices() { }

        public static NativeServices Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Android gets the Android implementation; a player without the native layer gets
        /// NativeServicesStub.
        /// </summary>
        private INativeServices Impl
        {
            get
            {
                if( servicesImpl == null )
                {
                    // Chosen by Application.platform at run time rather than by compile symbols,
                    // so the editor gets the stub even when Android is the build target.
                    servicesImpl = Application.platform == RuntimePlatform.Android ? (INativeServices) new NativeServicesAndroid() : new NativeServicesStub();
                }
                return servicesImpl;
            }
        }

        public void TryToApproveNotifications()
        { 
            Impl.TryToApproveNotifications(); 
        }

        public void ScheduleLocalPushNotification( string msg, int secondsUntilShown )
        { 
            Impl.ScheduleLocalPushNotification( msg, secondsUntilShown );
        }

        public void ScheduleLocalPushNotification( string msg, int secondsUntilShown, string[] extraDataKeys, string[] extraDataValues )
        { 
            Impl.ScheduleLocalPushNotification( msg, secondsUntilShown, extraDataKeys, extraDataValues );
        }

        public void ClearLocalPushNotifications()
        { 
            Impl.ClearLocalPushNotifications(); 
        }

        public void Crash()
        { 
            Impl.Crash(); 
        }

        public void NotifyCymetecPlatformReady()
        {
            Impl.NotifyCymetecPlatformReady();
        }

        public void RequestAppReview()
        {
            Impl.RequestAppReview();
        }
    }

    public class NativeServicesAndroid : INativeServices
    {
        public NativeServicesAndroid() { }

        /// <summary>
        /// The Android implementation accepts this call and does nothing; RequestAppReview below
        /// behaves the same way.
        /// </summary>
        public void TryToApproveNotifications() { }
    
        public void ScheduleLocalPushNotification( string msg, int secondsUntilShown )
        {
            using (AndroidJavaClass androidJavaClass = new AndroidJavaClass( "com.cymetec.unity.UnitySupport" ))
                androidJavaClass.CallStatic( "scheduleLocalPushNotification", new object[] { msg, secondsUntilShown } );
        }

        public void ScheduleLocalPushNotification( string msg, int secondsUntilShown, string[] extraDataKeys, string[] extraDataValues )
        {
            using (AndroidJavaClass androidJavaClass = new AndroidJavaClass( "com.cymetec.unity.UnitySupport" ))
                androidJavaClass.CallStatic( "scheduleLocalPushNotificationWithExtras", new object[] { msg, secondsUntilShown, extraDataKeys, extraDataValues } );
        }

        public void ClearLocalPushNotifications()
        {
            using (AndroidJavaClass androidJavaClass = new AndroidJavaClass( "com.cymetec.unity.UnitySupport" ))
                androidJavaClass.CallStatic( "clearLocalPushNotifications", new object[0] );
        }

        public void Crash()
        {
            using (AndroidJavaClass androidJavaClass = new AndroidJavaClass( "com.cymetec.unity.UnitySupport" ))
                androidJavaClass.CallStatic( "DoesntExist", new object[ 0 ] );
        }
        
        public void NotifyCymetecPlatformReady()
        {
            using (AndroidJavaClass androidJavaClass = new AndroidJavaClass( "com.cymetec.unity.UnitySupport" ))
                androidJavaClass.CallStatic( "setCymetecPlatformReady", new object[ 0 ] );
        }
        
        public void RequestAppReview() { }
    }

    /// <summary>
    /// Used whenever the runtime platform is not Android; every member is empty, so notifications,
    /// crash and readiness calls have no effect there.
    /// </summary>
    public class NativeServicesStub : INativeServices
    {
        public NativeServicesStub() { }

        public void TryToApproveNotifications() { }
    
        public void ScheduleLocalPushNotification( string msg, int secondsUntilShown ) { }

        public void ScheduleLocalPushNotification( string msg, int secondsUntilShown, string[] extraDataKeys, string[] extraDataValues ) { }

        public void ClearLocalPushNotifications() { }

        public void Crash() { }
        
        public void NotifyCymetecPlatformReady() { }
        
        public void RequestAppReview() { }
    }
}
