/*
 * Bridges a Java permission-result interface to C# delegates. The base constructor names the Java
 * interface this proxy implements, and the Java side invokes the three methods by name. Null
 * callbacks are skipped when subscribing, so an outcome with no callback is ignored.
 */
using UnityEngine;

namespace GallaRex.LibNFT {
    public class AndroidPermissionCallback : AndroidJavaProxy
    {
        public AndroidPermissionCallback(
            System.Action<string> onGrantedCallback,
            System.Action<string> onDeniedCallback,
            System.Action<string> onDeniedAndDontAskAgainCallback)
                : base("com.libNFT.Core.AndroidPermissions$IPermissionRequestResult2")
        {
            if (onGrantedCallback != null)
                OnPermissionGrantedAction += new System.Action<string>(onGrantedCallback);
            if (onDeniedCallback != null)
                OnPermissionDeniedAction += new System.Action<string>(onDeniedCallback);
            if (onDeniedAndDontAskAgainCallback != null)
                OnPermissionDeniedAndDontAskAgainAction += new System.Action<string>(onDeniedAndDontAskAgainCallback);
        }

        event System.Action<string> OnPermissionGrantedAction;
        event System.Action<string> OnPermissionDeniedAction;
        event System.Action<string> OnPermissionDeniedAndDontAskAgainAction;

        /// <summary>
        /// Each method checks for subscribers first, because an event with none is null in C#.
        /// </summary>
        public virtual void OnPermissionGranted(string permissionName)
        {
            if (OnPermissionGrantedAction != null)
                OnPermissionGrantedAction(permissionName);
        }

        public virtual void OnPermissionDenied(string permissionName)
        {
            if (OnPermissionDeniedAction != null)
                OnPermissionDeniedAction(permissionName);
        }

        /// <summary>
        /// With no dedicated handler, a permanent denial falls back to the plain denial handler.
        /// </summary>
        public virtual void OnPermissionDeniedAndDontAskAgain(string permissionName)
        {
            if (OnPermissionDeniedAndDontAskAgainAction != null)
                OnPermissionDeniedAndDontAskAgainAction(permissionName);
            else if (OnPermissionDeniedAction != null)
                OnPermissionDeniedAction(permissionName);
        }
    }

}
