// Stand-in for the Unity engine (UnityEngine): plain in-memory objects, no rendering.
// UnityEngine.Object, GameObject, Component, Behaviour and MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum HideFlags { None = 0, DontSave = 52, HideAndDontSave = 61 }

    /// <summary>Base of every engine object. A destroyed Object compares equal to null, as in Unity.</summary>
    public class Object
    {
        static int _nextId;
        [NonSerialized] internal int _instanceId = System.Threading.Interlocked.Increment(ref _nextId);
        [NonSerialized] internal bool _destroyed;
        [NonSerialized] internal string _name = "";

        public virtual string name { get { return _name; } set { _name = value ?? ""; } }
        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { return _instanceId; }

        internal bool IsAlive { get { return !_destroyed; } }

        static bool IsNull(Object o) { return o is null || o._destroyed; }

        public static implicit operator bool(Object o) { return !IsNull(o); }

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
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Cloner.Clone(original, parent, worldPositionStays); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var clone = (T)Cloner.Clone(original, null, false);
            var t = Cloner.TransformOf(clone);
            if (t != null) { t.position = position; t.rotation = rotation; }
            return clone;
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var clone = (T)Cloner.Clone(original, parent, false);
            var t = Cloner.TransformOf(clone);
            if (t != null) { t.position = position; t.rotation = rotation; }
            return clone;
        }
        public static Object Instantiate(Object original) { return Cloner.Clone(original, null, false); }

        /// <summary>Destroys at the end of the current frame (or after t seconds), as Unity.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
        {
            if (IsNull(obj)) return;
            Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target) { }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var o in Engine.FindObjects(typeof(T))) return (T)o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var o in Engine.FindObjects(typeof(T))) list.Add((T)o);
            return list.ToArray();
        }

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

        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool isStatic { get; set; }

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

        public bool CompareTag(string t) { return tag == t; }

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

        public Component GetComponent(Type type)
        {
            foreach (var c in _components) if (type.IsInstanceOfType(c) && Live(c)) return c;
            return null;
        }

        public Component GetComponent(string typeName)
        {
            foreach (var c in _components) if (c.GetType().Name == typeName && Live(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in _components) if (c is T t && Live(c)) list.Add(t);
            return list.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponents<T>());
        }

        public Component[] GetComponents(Type type)
        {
            var list = new List<Component>();
            foreach (var c in _components) if (type.IsInstanceOfType(c) && Live(c)) list.Add(c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            CollectInChildren(_transform, type, includeInactive, list);
            return list.Count > 0 ? list[0] : null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<Component>();
            CollectInChildren(_transform, typeof(T), includeInactive, list);
            var result = new T[list.Count];
            for (int i = 0; i < list.Count; i++) result[i] = (T)(object)list[i];
            return result;
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInChildren<T>(includeInactive));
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

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            var t = _transform;
            while (t != null)
            {
                if (includeInactive || t._gameObject.activeInHierarchy) list.AddRange(t._gameObject.GetComponents<T>());
                t = t._parent;
            }
            return list.ToArray();
        }

        // ---- messages ----

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            bool any = false;
            foreach (var c in _components.ToArray())
            {
                if (c is MonoBehaviour mb && !c._destroyed)
                    any |= Messages.Send(mb, methodName, value, true);
            }
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            var t = _transform;
            while (t != null) { t._gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver); t = t._parent; }
        }

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
            foreach (var ch in _transform._children.ToArray())
                ch._gameObject.BroadcastMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
        }

        public static GameObject Find(string name)
        {
            foreach (var go in Engine.AllGameObjects())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            foreach (var go in Engine.AllGameObjects())
                if (go.tag == tag && go.activeInHierarchy) return go;
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (var go in Engine.AllGameObjects())
                if (go.tag == tag && go.activeInHierarchy) list.Add(go);
            return list.ToArray();
        }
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

        public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }
        public bool CompareTag(string t) { return _gameObject.tag == t; }

        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
        public Component GetComponent(string type) { return _gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
        public void GetComponents<T>(List<T> results) { _gameObject.GetComponents(results); }
        public Component[] GetComponents(Type type) { return _gameObject.GetComponents(type); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return _gameObject.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type type, bool includeInactive = false) { return _gameObject.GetComponentInChildren(type, includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { _gameObject.GetComponentsInChildren(includeInactive, results); }
        public T GetComponentInParent<T>() { return _gameObject.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return _gameObject.GetComponentsInParent<T>(includeInactive); }

        public void SendMessage(string methodName) { _gameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { _gameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { _gameObject.SendMessage(methodName, value, options); }
        public void SendMessage(string methodName, SendMessageOptions options) { _gameObject.SendMessage(methodName, options); }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { _gameObject.SendMessageUpwards(methodName, value, options); }
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { _gameObject.BroadcastMessage(methodName, parameter, options); }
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

        public bool useGUILayout { get; set; } = true;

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
            return Engine.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var routine = Messages.Call(this, methodName, value == null ? new object[0] : new[] { value }) as IEnumerator;
            if (routine == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            if (_destroyed || !_gameObject.activeInHierarchy) return null;
            return Engine.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(Coroutine routine) { Engine.StopCoroutine(this, routine); }
        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutine(this, routine); }
        public void StopCoroutine(string methodName) { Engine.StopCoroutine(this, methodName); }
        public void StopAllCoroutines() { Engine.StopAllCoroutines(this); }

        // ---- invokes ----

        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Engine.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { Engine.CancelInvoke(this, methodName); }
        public bool IsInvoking() { return Engine.IsInvoking(this, null); }
        public bool IsInvoking(string methodName) { return Engine.IsInvoking(this, methodName); }
    }

    /// <summary>Handle of a running coroutine; yield it to wait for its end.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal IEnumerator Root;
        internal string MethodName;
        internal object Waiting;           // current yield value
        internal float WaitUntil;          // for WaitForSeconds (game time)
        internal float WaitUntilRealtime;  // for WaitForSecondsRealtime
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

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float _until;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; _until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < _until; } }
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

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting { get { return !_predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitWhile(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting { get { return _predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get { return isDone ? 1f : 0f; } }
    }
}
