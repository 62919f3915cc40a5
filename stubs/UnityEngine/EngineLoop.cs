// Stand-in for the game engine's player loop (UnityEngine): the host steps frames of game time;
// each frame runs Start, 2D physics and triggers, Update, coroutines, animation events and the
// end of the frame. Messages are found by name, whatever their access; an exception thrown from
// one is logged and the frame goes on, as the engine does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The host's side of the engine: stepping frames, pausing, quitting and clearing the scene.
    /// </summary>
    public static class EngineLoop
    {
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        private static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        private static readonly List<Timer> s_timers = new List<Timer>();
        private static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();

        /// <summary>
        /// Game time of one frame, in seconds.
        /// </summary>
        public static float FrameStep = 1f / 60f;

        #region Frames

        public static void Step()
        {
            Time.Advance(FrameStep);
            foreach (MonoBehaviour script in LiveScripts())
            {
                if (!script.m_started && script.m_live)
                {
                    script.m_started = true;
                    Send(script, "Start");
                }
            }
            // Physics runs once a frame by the frame's delta time, while Unity steps it in
            // fixed-size steps that can run zero or several times in one frame. No LateUpdate is
            // sent after Update.
            Physics2D.Simulate(Time.deltaTime);
            foreach (MonoBehaviour script in LiveScripts())
            {
                if (script.m_started && script.m_live)
                {
                    Send(script, "Update");
                }
            }
            foreach (Coroutine routine in s_coroutines.ToArray())
            {
                if (!routine.m_done && !routine.m_endOfFrame && IsReady(routine))
                {
                    Advance(routine);
                }
            }
            RunTimers();
            foreach (Coroutine routine in s_coroutines.ToArray())
            {
                if (!routine.m_done && routine.m_endOfFrame)
                {
                    Advance(routine);
                }
            }
            s_coroutines.RemoveAll(c => c.m_done);
        }

        /// <summary>
        /// Steps frames until the given game time has passed at a time scale of 1.
        /// </summary>
        public static void Run(float seconds)
        {
            for (int i = (int)Math.Ceiling(seconds / FrameStep - 0.001f); i > 0; i--)
            {
                Step();
            }
        }

        /// <summary>
        /// The app goes to the background (true) or comes back (false).
        /// </summary>
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour script in LiveScripts())
            {
                Send(script, "OnApplicationPause", paused);
            }
        }

        /// <summary>
        /// Closes the app as the engine does: OnApplicationQuit, then every object destroyed.
        /// </summary>
        public static void Quit()
        {
            foreach (MonoBehaviour script in LiveScripts())
            {
                Send(script, "OnApplicationQuit");
            }
            Clear();
        }

        /// <summary>
        /// Destroys every object and forgets coroutines, timers, input and time.
        /// </summary>
        public static void Clear()
        {
            foreach (GameObject go in s_objects.ToArray())
            {
                if (go.transform.parent == null)
                {
                    Destroy(go);
                }
            }
            s_objects.Clear();
            s_coroutines.Clear();
            s_timers.Clear();
            Time.Reset();
            Physics2D.s_touching.Clear();
            Input.SetTouches();
            AudioListener.volume = 1f;
            Resources.s_assets.Clear();
        }

        /// <summary>
        /// A prefab asset: it and its children are not in the scene until instantiated.
        /// </summary>
        public static GameObject NewPrefab(string name)
        {
            var prefab = new GameObject(name);
            prefab.m_asset = true;
            return prefab;
        }

        private static IEnumerable<MonoBehaviour> LiveScripts()
        {
            return s_objects.Where(go => go.activeInHierarchy)
                .SelectMany(go => go.m_components.OfType<MonoBehaviour>()).ToArray();
        }
        #endregion

        #region Messages

        internal static void Send(Component target, string method, params object[] args)
        {
            if (!target.IsAlive)
            {
                return;
            }
            MethodInfo info = FindMethod(target.GetType(), method, args.Length);
            if (info == null)
            {
                return;
            }
            try
            {
                // A message that returns IEnumerator, such as a coroutine Start, only builds the
                // iterator here and its body never runs; Unity starts such a message as a
                // coroutine.
                info.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        private static MethodInfo FindMethod(Type type, string method, int argCount)
        {
            string key = type.FullName + "." + method + argCount;
            MethodInfo info;
            if (!s_methods.TryGetValue(key, out info))
            {
                for (Type t = type; t != null && info == null; t = t.BaseType)
                {
                    info = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == argCount);
                }
                s_methods[key] = info;
            }
            return info;
        }

        /// <summary>
        /// Awake the first time, then OnEnable while the object stays active.
        /// </summary>
        internal static void Wake(Component component)
        {
            var script = component as MonoBehaviour;
            if (script == null)
            {
                return;
            }
            if (!script.m_awoken)
            {
                script.m_awoken = true;
                Send(script, "Awake");
            }
            if (script.enabled && script.gameObject.activeInHierarchy)
            {
                SetScriptLive(script, true);
            }
        }

        internal static void SetScriptLive(MonoBehaviour script, bool live)
        {
            if (script.m_live == live)
            {
                return;
            }
            script.m_live = live;
            Send(script, live ? "OnEnable" : "OnDisable");
        }

        /// <summary>
        /// Sends the messages of an object and its active children becoming active or inactive.
        /// </summary>
        internal static void SetLive(GameObject go, bool live)
        {
            foreach (Component component in go.m_components.ToArray())
            {
                if (live != go.activeInHierarchy)
                {
                    return;
                }
                var script = component as MonoBehaviour;
                if (live)
                {
                    Wake(component);
                }
                else if (script != null)
                {
                    SetScriptLive(script, false);
                    StopCoroutines(script);
                }
            }
            foreach (Transform child in go.transform)
            {
                if (child.gameObject.m_active)
                {
                    SetLive(child.gameObject, live);
                }
            }
        }
        #endregion

        #region Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine { m_owner = owner, m_routine = routine };
            s_coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine routine in s_coroutines)
            {
                if (routine.m_owner == (object)owner)
                {
                    routine.m_done = true;
                }
            }
        }

        private static bool IsReady(Coroutine routine)
        {
            return Time.frameCount >= routine.m_frame
                && (routine.m_realtime ? Time.unscaledTime : Time.time) >= routine.m_until;
        }

        private static void Advance(Coroutine routine)
        {
            routine.m_endOfFrame = false;
            try
            {
                if (!routine.m_owner.IsAlive || !routine.m_routine.MoveNext())
                {
                    routine.m_done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                routine.m_done = true;
                return;
            }
            object current = routine.m_routine.Current;
            routine.m_frame = Time.frameCount + 1;
            routine.m_until = 0;
            routine.m_realtime = false;
            // Any other yielded value, a nested Coroutine or IEnumerator included, waits just one
            // frame here, while Unity waits for the nested routine to finish.
            if (current is WaitForSeconds)
            {
                routine.m_until = Time.time + ((WaitForSeconds)current).m_seconds;
            }
            else if (current is WaitForSecondsRealtime)
            {
                routine.m_realtime = true;
                routine.m_until = Time.unscaledTime + ((WaitForSecondsRealtime)current).m_seconds;
            }
            else if (current is WaitForEndOfFrame)
            {
                routine.m_endOfFrame = true;
            }
        }

        /// <summary>
        /// Runs each action after its delay in game time while the owner stays active; a new
        /// schedule of the same owner replaces the older one.
        /// </summary>
        internal static void Schedule(Component owner, IEnumerable<KeyValuePair<float, Action>> actions)
        {
            s_timers.RemoveAll(t => t.m_owner == (object)owner);
            foreach (KeyValuePair<float, Action> action in actions)
            {
                s_timers.Add(new Timer { m_owner = owner, m_at = Time.time + action.Key, m_action = action.Value });
            }
        }

        private static void RunTimers()
        {
            foreach (Timer timer in s_timers.ToArray())
            {
                bool live = timer.m_owner.IsAlive && timer.m_owner.gameObject.activeInHierarchy;
                if (!live || Time.time >= timer.m_at)
                {
                    s_timers.Remove(timer);
                }
                if (live && Time.time >= timer.m_at)
                {
                    try
                    {
                        timer.m_action();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }

        private class Timer
        {
            public Component m_owner;
            public float m_at;
            public Action m_action;
        }
        #endregion

        #region Copies and destruction

        /// <summary>
        /// Copies an object with its children, components and field values, references inside the
        /// copied tree pointing at the copies, then wakes the copy.
        /// </summary>
        internal static Object Clone(Object original, Transform parent)
        {
            var component = original as Component;
            GameObject root = component != null ? component.gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(root, map);
            copy.name = root.name + "(Clone)";
            copy.transform.SetParent(parent, false);
            foreach (KeyValuePair<Object, Object> pair in map.ToArray())
            {
                CopyFields(pair.Key, pair.Value, map);
            }
            copy.SetActive(root.m_active);
            return map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, m_active = false };
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component component in source.m_components.Skip(1))
            {
                map[component] = copy.AddRaw(component.GetType());
            }
            foreach (Transform child in source.transform)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.SetParent(copy.transform, false);
                childCopy.m_active = child.gameObject.m_active;
            }
            return copy;
        }

        private static void CopyFields(Object source, Object target, Dictionary<Object, Object> map)
        {
            if (source is GameObject)
            {
                return;
            }
            for (Type type = source.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour)
                && type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public
                    | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (type == typeof(Transform) && (field.Name == "m_parent" || field.Name == "m_children"))
                    {
                        continue;
                    }
                    // Every instance field is copied, private and non-serialized ones too.
                    // References that are neither engine objects nor arrays of them, such as
                    // lists, stay shared with the original. Unity's Instantiate copies only
                    // serialized fields and gives the copy its own lists.
                    field.SetValue(target, Remap(field.GetValue(source), map));
                }
            }
            var behaviour = source as Behaviour;
            if (behaviour != null)
            {
                ((Behaviour)target).m_enabled = behaviour.m_enabled;
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object copy;
            var obj = value as Object;
            if (!ReferenceEquals(obj, null) && map.TryGetValue(obj, out copy))
            {
                return copy;
            }
            var array = value as Array;
            if (array != null && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
            {
                var result = (Array)array.Clone();
                for (int i = 0; i < result.Length; i++)
                {
                    result.SetValue(Remap(result.GetValue(i), map), i);
                }
                return result;
            }
            return value;
        }

        /// <summary>
        /// Destruction takes effect at once, as Unity's DestroyImmediate does, while Unity's
        /// Object.Destroy waits until the end of the current frame's update loop.
        /// </summary>
        internal static void Destroy(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_destroyed)
            {
                return;
            }
            var go = obj as GameObject;
            if (go != null)
            {
                if (go.activeInHierarchy)
                {
                    go.m_active = false;
                    SetLive(go, false);
                }
                DestroyTree(go);
                go.transform.SetParent(null, false);
                return;
            }
            var component = obj as Component;
            if (component == null)
            {
                obj.m_destroyed = true;
                return;
            }
            var script = component as MonoBehaviour;
            if (script != null)
            {
                SetScriptLive(script, false);
                StopCoroutines(script);
                if (script.m_awoken)
                {
                    Send(script, "OnDestroy");
                }
            }
            component.m_destroyed = true;
            component.gameObject.m_components.Remove(component);
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform)
            {
                DestroyTree(child.gameObject);
            }
            foreach (MonoBehaviour script in go.m_components.OfType<MonoBehaviour>().ToArray())
            {
                StopCoroutines(script);
                if (script.m_awoken)
                {
                    Send(script, "OnDestroy");
                }
            }
            go.m_destroyed = true;
            s_objects.Remove(go);
        }
        #endregion
    }
}
