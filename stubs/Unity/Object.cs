// Stand-in for the Unity engine (UnityEngine): plain in-memory objects, no rendering.
// UnityEngine.Object, GameObject, Component, Behaviour and MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Base of every engine object. A destroyed Object compares equal to null, as in Unity.</summary>
    public class Object
    {
        static int _nextId;
        [NonSerialized] internal int _instanceId = System.Threading.Interlocked.Increment(ref _nextId);
        [NonSerialized] internal bool _destroyed;
        [NonSerialized] internal string _name = "";

        public virtual string name { get { return _name; } set { _name = value ?? ""; } }

        public int GetInstanceID() { return _instanceId; }

        static bool IsNull(Object o) { return o is null || o._destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other)
        {
            if (other is null) return IsNull(this);
            return other is Object o && this == o;
        }

        public override int GetHashCode() { return _instanceId; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // ---- creation / destruction ----

        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, false); }

        /// <summary>Destroys at the end of the current frame (or after t seconds), as Unity.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }

        /// <summary>
        /// Empty in this stub, so the call has no effect; in Unity it keeps the object and its
        /// hierarchy alive when a new scene is loaded.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        internal virtual Object ShallowCopy()
        {
            var c = (Object)MemberwiseClone();
            c._instanceId = System.Threading.Interlocked.Increment(ref _nextId);
            c._destroyed = false;
            return c;
        }

        /// <summary>Called by Engine when the object is destroyed.</summary>
        internal virtual void OnEngineDestroy() { _destroyed = true; }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> _components = new List<Component>();
        [NonSerialized] internal bool _activeSelf = true;
        [NonSerialized] internal Transform _transform;

        /// <summary>
        /// Any string is accepted here, while Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored here, while Unity only allows layers 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components)
        {
            _name = name ?? "";
            _transform = new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            Engine.Register(this);
            if (components != null)
                foreach (var c in components) AddComponent(c);
        }

        /// <summary>Creates the object without its Transform (used by Instantiate).</summary>
        internal GameObject(bool bare)
        {
            Engine.Register(this);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return _transform; } }

        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (_destroyed) return false;
                var t = _transform;
                while (t != null)
                {
                    if (!t._gameObject._activeSelf) return false;
                    t = t._parent;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (_destroyed || _activeSelf == value) return;
            bool parentActive = _transform._parent == null || _transform._parent.gameObject.activeInHierarchy;
            _activeSelf = value;
            if (!parentActive) return;
            if (value) Engine.Activated(this);
            else Engine.Deactivated(this);
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (_destroyed) throw new InvalidOperationException("AddComponent on a destroyed GameObject");
            if (type == typeof(Transform)) return _transform;
            if (type == typeof(RectTransform))
                return EnsureRectTransform();
            if (typeof(UnityEngine.EventSystems.UIBehaviour).IsAssignableFrom(type) || type == typeof(Canvas))
                EnsureRectTransform();
            var c = (Component)Activator.CreateInstance(type, true);
            AttachComponent(c);
            if (activeInHierarchy) Engine.ComponentAdded(c);
            return c;
        }

        internal void AttachComponent(Component c)
        {
            c._gameObject = this;
            _components.Add(c);
            Engine.RegisterComponent(c);
        }

        /// <summary>Replaces a plain Transform with a RectTransform (keeping the hierarchy), as Unity does
        /// when a UI component is added.</summary>
        internal RectTransform EnsureRectTransform()
        {
            if (_transform is RectTransform rt) return rt;
            var old = _transform;
            rt = new RectTransform();
            rt._gameObject = this;
            rt._localPosition = old._localPosition;
            rt._localRotation = old._localRotation;
            rt._localScale = old._localScale;
            rt._parent = old._parent;
            rt._children.AddRange(old._children);
            foreach (var ch in rt._children) ch._parent = rt;
            if (old._parent != null)
            {
                int i = old._parent._children.IndexOf(old);
                old._parent._children[i] = rt;
            }
            old._children.Clear();
            old._parent = null;
            old._destroyed = true;
            _components[_components.IndexOf(old)] = rt;
            _transform = rt;
            return rt;
        }

        static bool Live(Component c) { return !c._destroyed; }

        public T GetComponent<T>()
        {
            foreach (var c in _components) if (c is T t && Live(c)) return t;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in _components) if (c is T t && Live(c)) list.Add(t);
            return list.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<Component>();
            CollectInChildren(_transform, typeof(T), includeInactive, list);
            var result = new T[list.Count];
            for (int i = 0; i < list.Count; i++) result[i] = (T)(object)list[i];
            return result;
        }

        static void CollectInChildren(Transform t, Type type, bool includeInactive, List<Component> list)
        {
            var go = t._gameObject;
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (var c in go._components) if (type.IsInstanceOfType(c) && Live(c)) list.Add(c);
            foreach (var ch in t._children.ToArray()) CollectInChildren(ch, type, includeInactive, list);
        }

        public T GetComponentInParent<T>()
        {
            var t = _transform;
            while (t != null)
            {
                if (t._gameObject.activeInHierarchy)
                {
                    var c = t._gameObject.GetComponent<T>();
                    if (c != null) return c;
                }
                t = t._parent;
            }
            return default(T);
        }

        // ---- messages ----
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject _gameObject;

        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _gameObject?._transform; } }

        public override string name
        {
            get { return _gameObject != null ? _gameObject.name : _name; }
            set { if (_gameObject != null) _gameObject.name = value; else _name = value; }
        }

        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return _gameObject.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (_destroyed || _gameObject == null || !_gameObject.activeInHierarchy) return;
                if (this is MonoBehaviour mb)
                {
                    if (value) Engine.BehaviourEnabled(mb);
                    else Engine.BehaviourDisabled(mb);
                }
            }
        }

        public bool isActiveAndEnabled { get { return _enabled && !_destroyed && _gameObject != null && _gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool _awoken;
        [NonSerialized] internal bool _started;
        [NonSerialized] internal bool _onEnableCalled;

        public static void print(object message) { Debug.Log(message); }

        // ---- coroutines ----

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (_destroyed || _gameObject == null || !_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine);
        }

        // ---- invokes ----

        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }
        public void CancelInvoke(string methodName) { Engine.CancelInvoke(this, methodName); }
    }

    /// <summary>Handle of a running coroutine; yield it to wait for its end.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal object Waiting;           // current yield value
        internal float WaitUntil;          // for WaitForSeconds (game time)
        internal int ResumeFrame;          // earliest frame to resume
        internal bool Finished;
        internal bool AtEndOfFrame;
        internal Coroutine() { }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}
