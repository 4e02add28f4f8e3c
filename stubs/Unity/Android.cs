// Stand-in for Unity's Java bridge (AndroidJavaObject, AndroidJavaClass, AndroidJavaProxy,
// UnityEngine.Android.Permission) and for the Java classes that LibNFT names, which belong to
// Android, the device, Unity's player and the plug-in's Java side: calls go by name, through
// reflection, to the plain classes below whose full names are the Java names.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal readonly object instance;
        internal readonly Type type;

        internal AndroidJavaObject(object instance, Type type) { this.instance = instance; this.type = type; }

        public AndroidJavaObject(string className, params object[] args) : this((object)null, JavaClass(className))
        {
            instance = Activator.CreateInstance(type, Unwrap(args));
        }

        internal static Type JavaClass(string className) =>
            typeof(AndroidJavaObject).Assembly.GetType(className.Replace('$', '+')) ?? throw new Exception("java.lang.ClassNotFoundException: " + className);

        static object[] Unwrap(object[] args) => args.Select(a => a is AndroidJavaObject o ? o.instance : a).ToArray();

        static T Wrap<T>(object value) =>
            typeof(T) == typeof(AndroidJavaObject) ? (T)(object)(value == null ? null : new AndroidJavaObject(value, value.GetType())) : (T)value;

        public T Call<T>(string methodName, params object[] args)
        {
            var method = type.GetMethods().First(m => m.Name == methodName && m.GetParameters().Length == args.Length);
            return Wrap<T>(method.Invoke(instance, Unwrap(args)));
        }

        public void Call(string methodName, params object[] args) => Call<object>(methodName, args);

        public T GetStatic<T>(string fieldName) => Wrap<T>(type.GetField(fieldName, BindingFlags.Public | BindingFlags.Static).GetValue(null));

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base((object)null, JavaClass(className)) { }
    }

    /// <summary>Java calls reach the C# method of the same name.</summary>
    public class AndroidJavaProxy
    {
        public AndroidJavaProxy(string javaInterface) { }

        public virtual AndroidJavaObject Invoke(string methodName, object[] args)
        {
            GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.Instance).Invoke(this, args);
            return null;
        }
    }
}

namespace UnityEngine.Android
{
    public struct Permission
    {
        public const string Camera = "android.permission.CAMERA";
        public static bool HasUserAuthorizedPermission(string permission) => global::android.app.Activity.granted.Contains(permission);
    }
}

namespace android.content
{
    public class Context
    {
        public static string WINDOW_SERVICE = "window";
    }
}

namespace android.app
{
    /// <summary>The device: the permissions it holds, and what its user answers to the next request
    /// (the name of the callback to call); both settable.</summary>
    public class Activity
    {
        public static readonly HashSet<string> granted = new HashSet<string>();
        public static string answer = "OnPermissionGranted";

        public object getSystemService(string name) => name == content.Context.WINDOW_SERVICE ? new view.WindowManager() : null;
    }
}

namespace android.view
{
    public class Surface
    {
        public const int ROTATION_0 = 0, ROTATION_90 = 1, ROTATION_180 = 2, ROTATION_270 = 3;
    }

    public class WindowManager
    {
        public Display getDefaultDisplay() => new Display();
    }

    /// <summary>rotation (a Surface.ROTATION_ value) is settable, standing in for the device's turn.</summary>
    public class Display
    {
        public static int rotation = Surface.ROTATION_0;
        public int getRotation() => rotation;
    }
}

namespace com.unity3d.player
{
    public class UnityPlayer
    {
        public static android.app.Activity currentActivity = new android.app.Activity();
    }
}

namespace com.libNFT.Core
{
    /// <summary>The plug-in's Java side: asks the device, then calls the proxy's callback by name.</summary>
    public class AndroidPermissions
    {
        public void requestPermissionAsync(android.app.Activity activity, string[] permissionNames, UnityEngine.AndroidJavaProxy callback)
        {
            foreach (var permission in permissionNames)
            {
                if (android.app.Activity.answer == "OnPermissionGranted")
                    android.app.Activity.granted.Add(permission);
                callback.Invoke(android.app.Activity.answer, new object[] { permission });
            }
        }
    }
}
