using System;
using UnityEngine;

namespace Cymetec
{
    public class AndroidManifestPermission : MonoBehaviour
    {
        private static Action<string> permittedCallBack;
        private static Action<string> notPermittedCallBack;
        private static Action<string> notPermittedShowRationaleCallBack;

        public static bool IsPermitted(DangerousAndroidPermission permission)
        {
#if UNITY_ANDROID
            return PermissionManagerJavaClass().CallStatic<bool>("hasPermission", GetPermissionsString(permission));
#else
            return true;
#endif
        }

        public static void RequestPermission(DangerousAndroidPermission permission, Action<string> onPermitted = null, Action<string> notPermittedShowRationale = null, Action<string> notPermitted = null)
        {
#if UNITY_ANDROID
            PermissionManagerJavaClass().CallStatic("requestPermission", GetPermissionsString(permission));
            permittedCallBack = onPermitted;
            notPermittedShowRationaleCallBack = notPermittedShowRationale;
            notPermittedCallBack = notPermitted;
#else
            if (onPermitted != null) onPermitted(GetPermissionsString(permission));
#endif
        }

        public static void ShowAppInfo()
        {
#if UNITY_ANDROID
            PermissionManagerJavaClass().CallStatic("showAppInfo");
#endif
        }

#if UNITY_ANDROID
        private static AndroidJavaClass PermissionManagerJavaClass()
        {
            AndroidJavaClass permissionManager = new AndroidJavaClass("com.cymetec.unity.PermissionManager");
            return permissionManager;
        }
#endif

        private static string GetPermissionsString(DangerousAndroidPermission permission)
        {
            return "android.permission." + permission.ToString();
        }

        public void OnPermissionGranted(string permission)
        {
            if (permittedCallBack != null) permittedCallBack(permission);
            ResetCallBacks();
        }

        public void OnPermissionDenied(string permission)
        {
            if (notPermittedCallBack != null) notPermittedCallBack(permission);
            ResetCallBacks();
        }

        public void OnPermissionDeniedShowRationale(string permission)
        {
            if (notPermittedShowRationaleCallBack != null) notPermittedShowRationaleCallBack(permission);
            ResetCallBacks();
        }

        private void ResetCallBacks()
        {
            permittedCallBack = null;
            notPermittedShowRationaleCallBack = null;
            notPermittedCallBack = null;
        }
    }
}
