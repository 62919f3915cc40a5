// Stand-in for the game engine's object model (UnityEngine): objects, components, scripts,
// scriptable assets and the editor's attributes. It is not the engine; EngineLoop steps the frames
// and sends the messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Base of every engine object; a destroyed one equals null.
    /// </summary>
    public class Object
    {
        internal bool m_destroyed;
        private string m_name;

        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        internal virtual bool IsAlive
        {
            get { return !m_destroyed; }
        }

        private static bool IsDead(Object o)
        {
            return ReferenceEquals(o, null) || !o.IsAlive;
        }

        public static bool operator ==(Object a, Object b)
        {
            return IsDead(a) || IsDead(b) ? IsDead(a) && IsDead(b) : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsDead(o);
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other) || (other == null && IsDead(this));
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Returns the bare name here; Unity's Object.ToString adds the type in parentheses after
        /// the name.
        /// </summary>
        public override string ToString()
        {
            return name;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)EngineLoop.Clone(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)EngineLoop.Clone(original, parent);
        }

        /// <summary>
        /// Destroy and DestroyImmediate both go to the same EngineLoop.Destroy here, whereas
        /// Unity's Destroy waits until after the current Update loop and only DestroyImmediate acts
        /// at once.
        /// </summary>
        public static void Destroy(Object obj)
        {
            EngineLoop.Destroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            EngineLoop.Destroy(obj);
        }

        /// <summary>
        /// The first component of that type on an object active in the hierarchy.
        /// </summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in EngineLoop.s_objects.ToArray())
            {
                if (go.activeInHierarchy)
                {
                    T found = go.GetComponent<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }
    }

    /// <summary>
    /// A scene object: a name, a tag, a transform and its components.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_active = true;
        internal bool m_asset;
        private readonly Transform m_transform;

        /// <summary>
        /// A plain field that takes any string here; Unity's tag is a property whose setter throws
        /// for a tag not defined in the project.
        /// </summary>
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            m_transform = (Transform)AddRaw(typeof(Transform));
            EngineLoop.s_objects.Add(this);
        }

        public Transform transform
        {
            get { return m_transform; }
        }

        public bool activeSelf
        {
            get { return m_active; }
        }

        /// <summary>
        /// Active itself and under active parents; a prefab asset and its children never are.
        /// </summary>
        public bool activeInHierarchy
        {
            get
            {
                if (!m_active || m_destroyed)
                {
                    return false;
                }
                Transform parent = m_transform.parent;
                return parent == null ? !m_asset : parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_active == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            m_active = value;
            if (was != activeInHierarchy)
            {
                EngineLoop.SetLive(this, !was);
            }
        }

        public bool CompareTag(string value)
        {
            return tag == value;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component component = AddRaw(type);
            if (activeInHierarchy)
            {
                EngineLoop.Wake(component);
            }
            return component;
        }

        internal Component AddRaw(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.m_gameObject = this;
            m_components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_components)
            {
                if (c is T && c.IsAlive)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        /// <summary>
        /// Depth first, this object included; inactive objects are skipped unless asked for.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            found.AddRange(go.m_components.Where(c => c.IsAlive).OfType<T>());
            foreach (Transform child in go.transform)
            {
                Collect(child.gameObject, includeInactive, found);
            }
        }

        /// <summary>
        /// Calls the named method on each script of this object.
        /// </summary>
        public void SendMessage(string methodName)
        {
            foreach (MonoBehaviour script in m_components.OfType<MonoBehaviour>().ToArray())
            {
                EngineLoop.Send(script, methodName);
            }
        }
    }

    /// <summary>
    /// A part of a GameObject.
    /// </summary>
    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject
        {
            get { return m_gameObject; }
        }

        public Transform transform
        {
            get { return m_gameObject.transform; }
        }

        public override string name
        {
            get { return m_gameObject.name; }
            set { m_gameObject.name = value; }
        }

        internal override bool IsAlive
        {
            get { return !m_destroyed && !m_gameObject.m_destroyed; }
        }

        public bool CompareTag(string value)
        {
            return m_gameObject.CompareTag(value);
        }

        public T GetComponent<T>()
        {
            return m_gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return m_gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return m_gameObject.GetComponentsInChildren<T>(includeInactive);
        }
    }

    /// <summary>
    /// A component that can be switched on and off.
    /// </summary>
    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value)
                {
                    return;
                }
                m_enabled = value;
                var script = this as MonoBehaviour;
                if (script != null && gameObject.activeInHierarchy)
                {
                    EngineLoop.SetScriptLive(script, value);
                }
            }
        }
    }

    /// <summary>
    /// Base of the game's scripts: it receives the engine's messages and runs coroutines.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken;
        internal bool m_started;
        internal bool m_live;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return EngineLoop.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.m_done = true;
            }
        }

        public void StopAllCoroutines()
        {
            EngineLoop.StopCoroutines(this);
        }
    }

    /// <summary>
    /// A data asset, loaded from Resources.
    /// </summary>
    public class ScriptableObject : Object
    {
    }

    /// <summary>
    /// What a coroutine may wait for.
    /// </summary>
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float m_seconds;

        public WaitForSecondsRealtime(float seconds)
        {
            m_seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// A running coroutine and what it waits for.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal bool m_done;
        internal int m_frame;
        internal float m_until;
        internal bool m_realtime;
        internal bool m_endOfFrame;
    }

    #region Editor attributes, without behaviour

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public sealed class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height = 8)
        {
        }
    }

    /// <summary>
    /// The min and max arguments are dropped here, while Unity's RangeAttribute keeps them in
    /// public min and max fields.
    /// </summary>
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName;
        public string menuName;
        public int order;
    }
    #endregion
}
