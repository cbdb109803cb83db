// Stand-in for the Unity engine (UnityEngine): plain in-memory objects, no rendering.
// Engine is not a Unity API: it is the frame loop that the host program and the tests drive
// (see /work/contract.md). It owns object registration, MonoBehaviour messages, coroutines,
// invokes, deferred destruction, posted actions and the frame loop's TaskScheduler.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Seconds of game time a frame.</summary>
        public static float FrameStep = 0.02f;

        /// <summary>Exceptions thrown by game code called from the frame loop (logged and swallowed, as Unity does).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        static List<GameObject> _gameObjects = new List<GameObject>();
        static List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        static List<Coroutine> _coroutines = new List<Coroutine>();
        static List<InvokeEntry> _invokes = new List<InvokeEntry>();
        static List<KeyValuePair<Object, float>> _destroyQueue = new List<KeyValuePair<Object, float>>();
        static ConcurrentQueue<Action> _posted = new ConcurrentQueue<Action>();
        static FrameScheduler _scheduler = new FrameScheduler();
        static GameObject _mouseDownTarget;
        static string _dataFolder;

        [ThreadStatic] static int _engineDepth;
        internal static bool OnEngineThread { get { return _engineDepth > 0; } }

        sealed class InvokeEntry
        {
            public MonoBehaviour Target;
            public string Method;
            public float Due;
            public float Repeat;
            public bool Cancelled;
        }

        // =====================================================================
        // Host API
        // =====================================================================

        /// <summary>Folder for files that must survive a restart. Default: env RUMMI_DATA, else "./data". Created on demand.</summary>
        public static string DataFolder
        {
            get
            {
                var f = _dataFolder;
                if (string.IsNullOrEmpty(f))
                {
                    f = Environment.GetEnvironmentVariable("RUMMI_DATA");
                    if (string.IsNullOrEmpty(f)) f = Path.Combine(Directory.GetCurrentDirectory(), "data");
                }
                Directory.CreateDirectory(f);
                return f;
            }
            set
            {
                _dataFolder = value;
                PlayerPrefs.Forget();
            }
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            Time.BeginFrame(FrameStep);
            RunOnScheduler(FrameBody);
        }

        /// <summary>Steps until `seconds` of game time (unscaled) pass.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameStep - 1e-4);
            for (int i = 0; i < frames; i++) Step();
        }

        /// <summary>Steps until the condition holds (checked after each frame) or maxSeconds pass; returns the condition.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            int frames = (int)Math.Ceiling(maxSeconds / FrameStep - 1e-4);
            if (Execute(condition)) return true;
            for (int i = 0; i < frames; i++)
            {
                Step();
                if (Execute(condition)) return true;
            }
            return false;
        }

        /// <summary>Thread-safe: runs the action on the frame loop during the next frame.</summary>
        public static void Post(Action a)
        {
            if (a != null) _posted.Enqueue(a);
        }

        /// <summary>Runs the action now, as frame-loop code (inside a Task on the frame loop's scheduler).
        /// Exceptions propagate to the caller.</summary>
        public static void Execute(Action a)
        {
            RunOnScheduler(a);
        }

        public static T Execute<T>(Func<T> f)
        {
            T result = default(T);
            RunOnScheduler(() => { result = f(); });
            return result;
        }

        /// <summary>Calls the method (any visibility, matching argument count) on every active and enabled
        /// MonoBehaviour that declares it.</summary>
        public static void SendMessageToAll(string method, params object[] args)
        {
            if (args == null) args = new object[0];
            foreach (var mb in _behaviours.ToArray())
            {
                if (!mb.isActiveAndEnabled) continue;
                var m = Messages.Find(mb.GetType(), method, args.Length);
                if (m == null) continue;
                Messages.InvokeLogged(mb, m, args);
            }
        }

        /// <summary>Sends OnApplicationQuit to every behaviour, as at the end of the program.</summary>
        public static void ApplicationQuit() { SendMessageToAll("OnApplicationQuit"); }

        /// <summary>Forgets all objects (they compare equal to null afterwards), timers, coroutines and queues; Time back to 0.</summary>
        public static void Reset()
        {
            foreach (var go in _gameObjects)
            {
                foreach (var c in go._components) c._destroyed = true;
                go._destroyed = true;
            }
            _gameObjects = new List<GameObject>();
            _behaviours = new List<MonoBehaviour>();
            _coroutines = new List<Coroutine>();
            _invokes = new List<InvokeEntry>();
            _destroyQueue = new List<KeyValuePair<Object, float>>();
            _posted = new ConcurrentQueue<Action>();
            _scheduler = new FrameScheduler();
            _mouseDownTarget = null;
            Exceptions.Clear();
            Time.ResetTime();
            Input.ResetState();
            PlayerPrefs.Forget();
            Application.ResetState();
            AudioSource.PlayedClips.Clear();
            UnityEngine.EventSystems.EventSystem.current = null;
        }

        // =====================================================================
        // Frame
        // =====================================================================

        static void RunOnScheduler(Action body)
        {
            _engineDepth++;
            try
            {
                var t = new Task(body);
                t.RunSynchronously(_scheduler);
                if (t.IsFaulted)
                {
                    var ex = t.Exception.InnerExceptions.Count == 1 ? t.Exception.InnerException : t.Exception;
                    ExceptionDispatchInfo.Capture(ex).Throw();
                }
            }
            finally { _engineDepth--; }
        }

        static void FrameBody()
        {
            var snapshot = _behaviours.ToArray();

            // Start for behaviours that have not started yet
            foreach (var mb in snapshot)
            {
                if (mb._started || !mb.isActiveAndEnabled) continue;
                mb._started = true;
                Messages.Call0(mb, "Start");
            }

            // FixedUpdate runs exactly once per frame here, unlike Unity, which may call it zero
            // or several times a frame depending on the fixed timestep.
            foreach (var mb in snapshot)
                if (mb._started && mb.isActiveAndEnabled) Messages.Call0(mb, "FixedUpdate");

            MouseMessages();

            foreach (var mb in snapshot)
                if (mb._started && mb.isActiveAndEnabled) Messages.Call0(mb, "Update");

            RunInvokes();
            ResumeCoroutines();

            foreach (var mb in snapshot)
                if (mb._started && mb.isActiveAndEnabled) Messages.Call0(mb, "LateUpdate");

            // With no rendering, WaitForEndOfFrame coroutines resume straight after LateUpdate,
            // whereas Unity resumes them after the cameras and GUI have rendered.
            EndOfFrameCoroutines();

            // posted actions and queued task continuations (only those queued before this point;
            // anything they queue runs next frame)
            int n = _posted.Count;
            for (int i = 0; i < n && _posted.TryDequeue(out var a); i++)
            {
                try { a(); } catch (Exception ex) { Report(ex); }
            }
            _scheduler.Pump();

            ProcessDestroyQueue();
            Input.EndFrame();
        }

        internal static void Report(Exception ex)
        {
            if (ex is System.Reflection.TargetInvocationException tie && tie.InnerException != null) ex = tie.InnerException;
            Exceptions.Add(ex);
            Debug.LogException(ex);
        }

        // ---- OnMouseDown / OnMouseDrag / OnMouseUp to Input.MouseTarget ----

        static void MouseMessages()
        {
            if (Input.GetMouseButtonDown(0))
            {
                // The target comes from Input.MouseTarget rather than, as in Unity, from a raycast
                // against colliders under the cursor.
                var target = Input.MouseTarget;
                if (target != null && target.activeInHierarchy)
                {
                    _mouseDownTarget = target;
                    SendToObject(target, "OnMouseDown");
                }
            }
            else if (Input.GetMouseButton(0) && _mouseDownTarget != null)
            {
                if (_mouseDownTarget.activeInHierarchy) SendToObject(_mouseDownTarget, "OnMouseDrag");
            }
            if (Input.GetMouseButtonUp(0) && _mouseDownTarget != null)
            {
                var t = _mouseDownTarget;
                _mouseDownTarget = null;
                if (t.activeInHierarchy)
                {
                    SendToObject(t, "OnMouseUp");
                    if (Input.MouseTarget == t) SendToObject(t, "OnMouseUpAsButton");
                }
            }
        }

        static void SendToObject(GameObject go, string message)
        {
            foreach (var c in go._components.ToArray())
                if (c is MonoBehaviour mb && mb.isActiveAndEnabled) Messages.Call0(mb, message);
        }

        // =====================================================================
        // Registration and lifecycle (called by GameObject/Component)
        // =====================================================================

        internal static void Register(GameObject go) { _gameObjects.Add(go); }

        internal static void RegisterComponent(Component c)
        {
            if (c is MonoBehaviour mb) _behaviours.Add(mb);
        }

        /// <summary>A component was added to an active object: Awake, then OnEnable.</summary>
        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb) AwakeAndEnable(mb);
        }

        static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (mb._destroyed || !mb._gameObject.activeInHierarchy) return;
            if (!mb._awoken)
            {
                mb._awoken = true;
                Messages.Call0(mb, "Awake");
            }
            if (mb._enabled && !mb._onEnableCalled && !mb._destroyed && mb._gameObject.activeInHierarchy)
            {
                mb._onEnableCalled = true;
                Messages.Call0(mb, "OnEnable");
            }
        }

        /// <summary>The object became active in the hierarchy: Awake/OnEnable through the subtree.</summary>
        internal static void Activated(GameObject go)
        {
            if (go._destroyed || !go.activeInHierarchy) return;
            foreach (var c in go._components.ToArray())
                if (c is MonoBehaviour mb) AwakeAndEnable(mb);
            foreach (var ch in go._transform._children.ToArray())
                if (ch._gameObject._activeSelf) Activated(ch._gameObject);
        }

        /// <summary>The object became inactive in the hierarchy: OnDisable and coroutines stopped through the subtree.</summary>
        internal static void Deactivated(GameObject go)
        {
            foreach (var c in go._components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb._destroyed)
                {
                    StopAllCoroutines(mb);
                    if (mb._onEnableCalled)
                    {
                        mb._onEnableCalled = false;
                        Messages.Call0(mb, "OnDisable");
                    }
                }
            }
            foreach (var ch in go._transform._children.ToArray())
                if (ch._gameObject._activeSelf) Deactivated(ch._gameObject);
        }

        internal static void BehaviourEnabled(MonoBehaviour mb) { AwakeAndEnable(mb); }

        internal static void BehaviourDisabled(MonoBehaviour mb)
        {
            if (mb._onEnableCalled)
            {
                mb._onEnableCalled = false;
                Messages.Call0(mb, "OnDisable");
            }
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            _destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, delay)));
        }

        static void ProcessDestroyQueue()
        {
            if (_destroyQueue.Count == 0) return;
            var due = new List<Object>();
            var keep = new List<KeyValuePair<Object, float>>();
            foreach (var kv in _destroyQueue)
            {
                if (kv.Value <= Time.time + 1e-6f) due.Add(kv.Key);
                else keep.Add(kv);
            }
            _destroyQueue = keep;
            foreach (var o in due) if (!o._destroyed) DestroyNow(o);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj._destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivated(go);
                if (go._transform._parent != null) go._transform._parent._children.Remove(go._transform);
                go._transform._parent = null;
                DestroySubtree(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb) FinishBehaviour(mb);
                c._destroyed = true;
                c._gameObject?._components.Remove(c);
                if (c is MonoBehaviour mb2) _behaviours.Remove(mb2);
            }
            else
            {
                obj.OnEngineDestroy();
            }
        }

        static void DestroySubtree(GameObject go)
        {
            foreach (var ch in go._transform._children.ToArray()) DestroySubtree(ch._gameObject);
            foreach (var c in go._components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    FinishBehaviour(mb);
                    _behaviours.Remove(mb);
                }
                c._destroyed = true;
            }
            go._destroyed = true;
            _gameObjects.Remove(go);
        }

        static void FinishBehaviour(MonoBehaviour mb)
        {
            StopAllCoroutines(mb);
            CancelInvoke(mb, null);
            if (mb._onEnableCalled)
            {
                mb._onEnableCalled = false;
                Messages.Call0(mb, "OnDisable");
            }
            if (mb._awoken) Messages.Call0(mb, "OnDestroy");
        }

        // =====================================================================
        // Invokes
        // =====================================================================

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
        {
            _invokes.Add(new InvokeEntry { Target = target, Method = method, Due = Time.time + Math.Max(0f, time), Repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            foreach (var e in _invokes)
                if (e.Target == (object)target && (method == null || e.Method == method)) e.Cancelled = true;
            _invokes.RemoveAll(e => e.Cancelled);
        }

        static void RunInvokes()
        {
            if (_invokes.Count == 0) return;
            var due = new List<InvokeEntry>();
            foreach (var e in _invokes) if (!e.Cancelled && e.Due <= Time.time + 1e-5f) due.Add(e);
            due.Sort((a, b) => a.Due.CompareTo(b.Due));
            foreach (var e in due)
            {
                if (e.Cancelled) continue;
                if (e.Target._destroyed) { e.Cancelled = true; continue; }
                if (e.Repeat > 0f) e.Due += e.Repeat;
                else e.Cancelled = true;
                var m = Messages.Find(e.Target.GetType(), e.Method, 0);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + e.Target.GetType().Name + "." + e.Method + " couldn't be called."); continue; }
                Messages.InvokeLogged(e.Target, m, new object[0]);
            }
            _invokes.RemoveAll(e => e.Cancelled);
        }

        // =====================================================================
        // Coroutines
        // =====================================================================

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { Owner = owner };
            co.Stack.Push(routine);
            _coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var co in _coroutines.ToArray())
                if (co.Owner == (object)owner) Finish(co);
        }

        static void Finish(Coroutine co)
        {
            co.Finished = true;
            co.Stack.Clear();
            _coroutines.Remove(co);
        }

        /// <summary>Runs the coroutine until it yields something to wait for, or ends.</summary>
        static void Advance(Coroutine co)
        {
            while (!co.Finished && co.Stack.Count > 0)
            {
                var e = co.Stack.Peek();
                bool moved;
                try { moved = e.MoveNext(); }
                catch (Exception ex) { Report(ex); Finish(co); return; }
                if (co.Finished) return;
                if (!moved)
                {
                    co.Stack.Pop();
                    continue;
                }
                var cur = e.Current;
                co.Waiting = null;
                co.AtEndOfFrame = false;
                co.WaitUntil = 0f;
                co.ResumeFrame = Time.frameCount + 1;
                // WaitForFixedUpdate is handled like yield return null, so the coroutine resumes
                // after the next frame's Update, unlike Unity, which resumes it right after the
                // next FixedUpdate.
                if (cur == null || cur is WaitForFixedUpdate) return;
                if (cur is WaitForSeconds w) { co.WaitUntil = Time.time + w.Seconds; return; }
                if (cur is WaitForEndOfFrame) { co.AtEndOfFrame = true; return; }
                if (cur is Coroutine c)
                {
                    if (c.Finished) return;
                    co.Waiting = c; return;
                }
                if (cur is AsyncOperation op) { co.Waiting = op; return; }
                if (cur is IEnumerator nested)
                {
                    // nested coroutine: runs right away, the outer one continues when it ends
                    co.Stack.Push(nested);
                    continue;
                }
                return; // any other value: next frame
            }
            if (!co.Finished)
            {
                Finish(co);
                // coroutines waiting for this one continue right away, as in Unity
                foreach (var w in _coroutines.ToArray())
                    if (!w.Finished && w.Waiting == co && !w.AtEndOfFrame && OwnerRunning(w)) Advance(w);
            }
        }

        static bool Ready(Coroutine co)
        {
            if (co.AtEndOfFrame) return false;
            if (Time.frameCount < co.ResumeFrame) return false;
            if (co.Waiting is Coroutine c) return c.Finished;
            if (co.Waiting is AsyncOperation op) return op.isDone;
            return Time.time + 1e-5f >= co.WaitUntil;
        }

        static bool OwnerRunning(Coroutine co)
        {
            var o = co.Owner;
            return !o._destroyed && o._gameObject != null && o._gameObject.activeInHierarchy;
        }

        static void ResumeCoroutines()
        {
            foreach (var co in _coroutines.ToArray())
            {
                if (co.Finished) continue;
                if (!OwnerRunning(co)) { Finish(co); continue; }
                if (Ready(co)) Advance(co);
            }
        }

        static void EndOfFrameCoroutines()
        {
            foreach (var co in _coroutines.ToArray())
            {
                if (co.Finished || !co.AtEndOfFrame) continue;
                if (!OwnerRunning(co)) { Finish(co); continue; }
                co.AtEndOfFrame = false;
                Advance(co);
            }
        }

        // =====================================================================
        // The frame loop's TaskScheduler: tasks started from frame-loop code (and continuations that
        // use TaskScheduler.Current) are queued here and run on the frame loop's thread in a later frame.
        // =====================================================================

        sealed class FrameScheduler : TaskScheduler
        {
            readonly ConcurrentQueue<Task> _queue = new ConcurrentQueue<Task>();

            protected override void QueueTask(Task task) { _queue.Enqueue(task); }

            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
            {
                if (!OnEngineThread) return false;
                return TryExecuteTask(task);
            }

            protected override IEnumerable<Task> GetScheduledTasks() { return _queue.ToArray(); }

            public override int MaximumConcurrencyLevel { get { return 1; } }

            /// <summary>Runs the tasks queued so far (not those they queue).</summary>
            public void Pump()
            {
                int n = _queue.Count;
                for (int i = 0; i < n && _queue.TryDequeue(out var t); i++)
                    TryExecuteTask(t);
            }
        }
    }
}
