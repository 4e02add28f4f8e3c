using UnityEngine;

namespace GallaRex.LibNFT {
    /// <summary>
    /// Asks the plug-in's Java side for permissions on the current activity; the answer comes back
    /// through the callback, by name.
    /// </summary>
    public static class AndroidPermissionsManager
    {
        public static void RequestPermission(string[] permissionNames, AndroidPermissionCallback callback)
        {
            using (AndroidJavaObject permissions = new AndroidJavaObject("com.libNFT.Core.AndroidPermissions"))
            {
                using (AndroidJavaClass c_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    using (AndroidJavaObject o_CurrentActivity = c_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                    {
                        permissions.Call("requestPermissionAsync", o_CurrentActivity, permissionNames, callback);
                    }
                }
            }
        }
    }
}
