/*
 * The engine's player loop, which this stand-in hands to the host program: scene builders and loading, one frame at
 * a time (Start, Update, coroutines, end of frame, destroys), lifecycle messages found by name, deferred actions and
 * a full reset for tests. An exception in any call into game code is logged and the frame goes on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        private static readonly Dictionary<string, Action> _sceneBuilders = new Dictionary<string, Action>();
        private static readonly List<Behaviour> _behaviours = new List<Behaviour>();
        private static readonly List<Object> _toDestroy = new List<Object>();
        private static readonly List<KeyValuePair<double, Object>> _timedDestroys = new List<KeyValuePair<double, Object>>();
        private static readonly List<Action> _later = new List<Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        private static string _pendingScene;

        internal static readonly List<GameObject> Roots = new List<GameObject>();
        internal static int Frame;
        internal static bool InEndOfFrame;

        /// <summary>Live root objects (current scene and DontDestroyOnLoad ones) in creation order.</summary>
        public static IEnumerable<GameObject> RootObjects
        {
            get { return Roots.ToArray(); }
        }

        public static void RegisterScene(string name, Action build)
        {
            _sceneBuilders[name] = build;
        }

        /// <summary>Runs the action once at the start of the next frame. Safe to call from any thread.</summary>
        public static void RunLater(Action action)
        {
            lock (_later)
                _later.Add(action);
        }

        public static void RunFrame(float deltaTime)
        {
            Frame++;
            Time.Advance(deltaTime);
            if (_pendingScene != null)
                LoadPendingScene();
            Action[] actions;
            lock (_later)
            {
                actions = _later.ToArray();
                _later.Clear();
            }
            foreach (Action action in actions)
                Safe(action);

            Behaviour[] behaviours = _behaviours.ToArray();
            foreach (Behaviour behaviour in behaviours)
                if (behaviour._onEnableCalled && !behaviour._started && !IsDoomed(behaviour))
                {
                    behaviour._started = true;
                    Call(behaviour, "Start");
                }
            // The application gains focus once, at its first frame.
            if (Frame == 1)
                foreach (Behaviour behaviour in behaviours)
                    if (behaviour._onEnableCalled)
                        Call(behaviour, "OnApplicationFocus", true);
            // Only Start, Update and OnApplicationFocus run in this loop, unlike Unity, which also
            // calls FixedUpdate and LateUpdate on enabled behaviours.
            foreach (Behaviour behaviour in behaviours)
                if (behaviour._onEnableCalled && behaviour._started && !IsDoomed(behaviour))
                    Call(behaviour, "Update");

            CoroutineScheduler.Run(false);
            InEndOfFrame = true;
            CoroutineScheduler.Run(true);
            InEndOfFrame = false;
            // Destroys run after the end-of-frame coroutines here, while Unity destroys objects
            // after the update loop and before rendering, so before WaitForEndOfFrame coroutines
            // resume.
            ProcessDestroys();
        }

        /// <summary>
        /// Destroys every object (with OnDisable/OnDestroy) and forgets scenes, pending work and time; the other
        /// stand-ins drop their static events and cached state (PlayerPrefs, ads, native plug-ins).
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject root in Roots.ToArray())
                DestroyNow(root);
            Roots.Clear();
            _behaviours.Clear();
            _toDestroy.Clear();
            _timedDestroys.Clear();
            lock (_later)
                _later.Clear();
            CoroutineScheduler.Clear();
            _sceneBuilders.Clear();
            _pendingScene = null;
            Frame = 0;
            InEndOfFrame = false;
            Time.Reset();
            SceneManager.Reset();
            PlayerPrefs.ResetCache();
            AppodealAds.Unity.Api.Appodeal.Reset();
            VoxelBusters.NativePlugins.NPBinding.Reset();
        }

        internal static void RequestScene(string name)
        {
            _pendingScene = name;
        }

        private static void LoadPendingScene()
        {
            string name = _pendingScene;
            _pendingScene = null;
            if (!_sceneBuilders.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
                return;
            }
            foreach (GameObject root in Roots.ToArray())
                if (!root._persistent)
                    DestroyNow(root);
            SceneManager.SetActiveScene(name);
            Safe(build);
            SceneManager.RaiseSceneLoaded();
        }

        internal static void AddRoot(GameObject gameObject)
        {
            gameObject._inScene = true;
            Roots.Add(gameObject);
        }

        internal static void RemoveRoot(GameObject gameObject)
        {
            gameObject._inScene = false;
            Roots.Remove(gameObject);
        }

        internal static Component CreateComponent(Type type, GameObject gameObject)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component._gameObject = gameObject;
            if (component is Behaviour behaviour)
                _behaviours.Add(behaviour);
            return component;
        }

        /// <summary>
        /// Brings a behaviour's lifecycle in line with its state: Awake once it is first active in the hierarchy,
        /// OnEnable/OnDisable as "active and enabled" changes; coroutines stop when its object is deactivated.
        /// </summary>
        internal static void Refresh(Behaviour behaviour)
        {
            if (behaviour._destroyed)
                return;
            GameObject gameObject = behaviour.gameObject;
            if (!behaviour._awoken && !behaviour._dying && gameObject.activeInHierarchy)
            {
                behaviour._awoken = true;
                Call(behaviour, "Awake");
            }
            bool enabled = behaviour.enabled && !behaviour._dying && gameObject.activeInHierarchy;
            if (enabled != behaviour._onEnableCalled)
            {
                behaviour._onEnableCalled = enabled;
                Call(behaviour, enabled ? "OnEnable" : "OnDisable");
            }
            if ((behaviour._dying || !gameObject.activeInHierarchy) && behaviour is MonoBehaviour monoBehaviour)
                monoBehaviour.StopAllCoroutines();
        }

        internal static void RefreshTree(GameObject gameObject)
        {
            foreach (Behaviour behaviour in Behaviours(gameObject.Subtree(true)))
                Refresh(behaviour);
        }

        private static Behaviour[] Behaviours(IEnumerable<GameObject> objects)
        {
            return objects.SelectMany(o => o._components).OfType<Behaviour>().ToArray();
        }

        private static bool IsDoomed(Component component)
        {
            if (component._doomed)
                return true;
            for (Transform t = component.transform; t != null; t = t._parent)
                if (t.gameObject._doomed)
                    return true;
            return false;
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (delay > 0f)
            {
                _timedDestroys.Add(new KeyValuePair<double, Object>(Time._time + delay, obj));
                return;
            }
            obj._doomed = true;
            _toDestroy.Add(obj);
        }

        private static void ProcessDestroys()
        {
            foreach (KeyValuePair<double, Object> due in _timedDestroys.Where(d => d.Key <= Time._time + 1e-6).ToArray())
            {
                _timedDestroys.Remove(due);
                ScheduleDestroy(due.Value, 0f);
            }
            while (_toDestroy.Count > 0)
            {
                Object[] batch = _toDestroy.ToArray();
                _toDestroy.Clear();
                foreach (Object obj in batch)
                    DestroyNow(obj);
            }
            _behaviours.RemoveAll(b => b._destroyed);
        }

        private static void DestroyNow(Object obj)
        {
            if (obj._destroyed)
                return;
            switch (obj)
            {
                case GameObject gameObject:
                    gameObject._dying = true;
                    Behaviour[] behaviours = Behaviours(gameObject.Subtree(true));
                    foreach (Behaviour behaviour in behaviours)
                        Refresh(behaviour);
                    foreach (Behaviour behaviour in behaviours)
                        if (behaviour._awoken)
                            Call(behaviour, "OnDestroy");
                    gameObject.transform.Detach();
                    foreach (GameObject o in gameObject.Subtree(true))
                    {
                        o._destroyed = true;
                        foreach (Component component in o._components)
                            component._destroyed = true;
                    }
                    break;
                case Transform _:
                    Debug.LogError("Destroying the Transform component is not permitted; destroy the GameObject.");
                    obj._doomed = false;
                    break;
                case Component component:
                    component._dying = true;
                    if (component is Behaviour single)
                    {
                        Refresh(single);
                        if (single._awoken)
                            Call(single, "OnDestroy");
                    }
                    component.gameObject._components.Remove(component);
                    component._destroyed = true;
                    break;
                default:
                    obj._destroyed = true;
                    break;
            }
        }

        /// <summary>
        /// Calls a parameterless method found by name on the target's type or a base type (private too). A returned
        /// IEnumerator (Start as a coroutine) is started. An exception is logged, not thrown.
        /// </summary>
        internal static void Call(Component target, string method, params object[] args)
        {
            Type type = target.GetType();
            if (!_methods.TryGetValue((type, method), out MethodInfo info))
            {
                Type[] types = Array.ConvertAll(args, a => a.GetType());
                for (Type t = type; info == null && t != null; t = t.BaseType)
                    info = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                               BindingFlags.DeclaredOnly, null, types, null);
                _methods[(type, method)] = info;
            }
            if (info == null)
                return;
            try
            {
                if (info.Invoke(target, args) is IEnumerator routine && target is MonoBehaviour behaviour)
                    behaviour.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        private static void Safe(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
