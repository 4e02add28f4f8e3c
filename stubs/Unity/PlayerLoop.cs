// Stand-in for Unity's scene and player loop: which objects exist, play mode, and the messages
// (Awake, OnEnable, Start, Update, OnDisable, OnDestroy) sent to MonoBehaviours by name.
// Edit mode sends nothing.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class PlayerLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static bool playing;

        static void Send(MonoBehaviour behaviour, string message)
        {
            for (var type = behaviour.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
                if (method != null)
                {
                    // An exception thrown by a message leaves this call and stops the loop that
                    // sent it. Unity instead logs an exception from a message and goes on with the
                    // other behaviours.
                    try { method.Invoke(behaviour, null); }
                    catch (TargetInvocationException e) { throw e.InnerException; }
                    return;
                }
            }
        }

        static IEnumerable<MonoBehaviour> Behaviours(GameObject go) => go.components.OfType<MonoBehaviour>().ToList();

        /// <summary>Awake once, then OnEnable, to a behaviour of an object that is active in the hierarchy.</summary>
        internal static void Enable(MonoBehaviour behaviour)
        {
            // Awake is sent here even when the object is inactive in the hierarchy. Unity does not
            // do this: it holds Awake back until the object is first activated.
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            if (!behaviour.destroyed && behaviour.gameObject.activeInHierarchy)
                Send(behaviour, "OnEnable");
        }

        static void Activate(GameObject go)
        {
            foreach (var behaviour in Behaviours(go))
                if (!behaviour.destroyed && go.activeInHierarchy)
                    Enable(behaviour);
            for (int i = 0; i < go.transform.childCount; i++)
                if (go.transform.GetChild(i).gameObject.activeInHierarchy)
                    Activate(go.transform.GetChild(i).gameObject);
        }

        static void Deactivate(GameObject go)
        {
            foreach (var behaviour in Behaviours(go))
                if (behaviour.awoken)
                    Send(behaviour, "OnDisable");
            for (int i = 0; i < go.transform.childCount; i++)
                if (go.transform.GetChild(i).gameObject.activeSelf)
                    Deactivate(go.transform.GetChild(i).gameObject);
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.activeSelf == value)
                return;
            bool wasActive = go.activeInHierarchy;
            go.activeSelf = value;
            if (!playing)
                return;
            if (value && go.activeInHierarchy)
                Activate(go);
            else if (!value && wasActive)
                Deactivate(go);
        }

        internal static void Destroy(Object obj)
        {
            if (obj.destroyed)
                return;
            if (obj is GameObject go)
            {
                while (go.transform.childCount > 0)
                {
                    var child = go.transform.GetChild(go.transform.childCount - 1);
                    Destroy(child.gameObject);
                    child.SetParent(null);
                }
                foreach (var component in go.components.ToList())
                    if (!(component is Transform))
                        Destroy(component);
                go.transform.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is MonoBehaviour behaviour && playing && behaviour.awoken)
            {
                if (behaviour.gameObject.activeInHierarchy)
                    Send(behaviour, "OnDisable");
                Send(behaviour, "OnDestroy");
            }
            if (obj is Component c && !(obj is Transform))
                c.gameObject.components.Remove(c);
            obj.destroyed = true;
        }

        internal static void EnterPlayMode()
        {
            playing = true;
            foreach (var go in objects.ToList())
                if (!go.destroyed && go.transform.parent == null && go.activeInHierarchy)
                    Activate(go);
        }

        /// <summary>One frame: Start to behaviours not started yet, then Update, on active objects.</summary>
        internal static void Step()
        {
            if (!playing)
                return;
            var behaviours = objects.ToList().SelectMany(Behaviours).ToList();
            foreach (var behaviour in behaviours)
                if (!behaviour.destroyed && !behaviour.started && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            foreach (var behaviour in behaviours)
                if (!behaviour.destroyed && behaviour.started && behaviour.gameObject.activeInHierarchy)
                    Send(behaviour, "Update");
        }

        /// <summary>Tears the play-mode scene down: OnDisable then OnDestroy, and every object destroyed.</summary>
        internal static void ExitPlayMode()
        {
            foreach (var go in objects.ToList())
                if (!go.destroyed && go.transform.parent == null)
                    Destroy(go);
            playing = false;
        }
    }
}
