// Stand-in for the Unity player loop: the registry of live objects, Awake/OnEnable/Start/Update/
// OnDisable/OnDestroy, coroutines, Invoke, SendMessage and deferred Destroy. The host calls
// Engine.Frame() once per frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Seconds of game time one frame advances.</summary>
        public const float FrameStep = 1f / 30f;

        private static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly HashSet<GameObject> Persistent = new HashSet<GameObject>();
        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<Scheduled> Timers = new List<Scheduled>();
        private static readonly List<Object> PendingDestroy = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>While true, Awake and OnEnable wait for EndLoading, as while a scene loads.</summary>
        public static bool Loading;

        private class Scheduled
        {
            public float Due;
            public bool Realtime;
            public float Repeat = -1f;
            public MonoBehaviour Owner;
            public string Method;
            public Action Action;
        }

        internal static void Register(GameObject go) => Objects.Add(go);

        internal static IEnumerable<GameObject> AllGameObjects() => Objects.Where(o => !o.Destroyed).ToArray();

        public static IEnumerable<GameObject> Roots() => AllGameObjects().Where(o => o.transform.parent == null);

        internal static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) Persistent.Add(go.transform.root.gameObject);
        }

        public static void EndLoading()
        {
            Loading = false;
            foreach (var root in Roots()) Refresh(root);
        }

        /// <summary>Destroys every root object not kept with DontDestroyOnLoad.</summary>
        public static void UnloadScene()
        {
            foreach (var root in Roots())
            {
                if (!Persistent.Contains(root)) Destroy(root);
            }
        }

        /// <summary>
        /// What quitting the player does: every object and loaded asset is gone, so a next launch
        /// in the same process (a test's) starts as a new run does.
        /// </summary>
        public static void Quit()
        {
            foreach (var root in Roots()) Destroy(root);
            Persistent.Clear();
            Coroutines.Clear();
            Timers.Clear();
            PendingDestroy.Clear();
            Resources.UnloadAll();
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (Methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            }
            Methods[(type, name)] = m;
            return m;
        }

        internal static object CallByName(object target, string name, object arg)
        {
            var m = FindMethod(target.GetType(), name);
            if (m == null) return null;
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 1 ? new[] {arg} : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static void Awake(ScriptableObject so)
        {
            CallByName(so, "Awake", null);
            CallByName(so, "OnEnable", null);
        }

        /// <summary>
        /// Brings each behaviour under go in line with its activation: Awake once when first
        /// active, then OnEnable or OnDisable as activation changes.
        /// </summary>
        internal static void Refresh(GameObject go)
        {
            if (Loading) return;
            foreach (var b in go.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (b.Destroyed) continue;
                var active = b.gameObject.activeInHierarchy;
                if (active && !b.Awoken)
                {
                    b.Awoken = true;
                    CallByName(b, "Awake", null);
                }
                if (active && b.enabled && !b.EnableCalled && !b.Destroyed)
                {
                    b.EnableCalled = true;
                    CallByName(b, "OnEnable", null);
                }
                else if ((!active || !b.enabled) && b.EnableCalled)
                {
                    b.EnableCalled = false;
                    CallByName(b, "OnDisable", null);
                }
                if (!active) StopCoroutines(b, null);
            }
        }

        /// <summary>One frame of the player loop.</summary>
        public static void Frame()
        {
            // Each frame advances game time by the fixed FrameStep, 1/30 s at a time scale of 1.
            // In Unity, deltaTime follows the real time the last frame took.
            Time.Advance(FrameStep);
            var behaviours = AllGameObjects().SelectMany(g => g.Components.OfType<MonoBehaviour>()).ToArray();
            foreach (var b in behaviours)
            {
                if (b.isActiveAndEnabled && !b.Destroyed && !b.Started)
                {
                    b.Started = true;
                    if (CallByName(b, "Start", null) is IEnumerator routine) b.StartCoroutine(routine);
                }
            }
            foreach (var b in behaviours)
            {
                if (b.isActiveAndEnabled && !b.Destroyed && b.Started) CallByName(b, "Update", null);
            }
            RunTimers();
            StepCoroutines(false);
            foreach (var b in behaviours)
            {
                if (b.isActiveAndEnabled && !b.Destroyed && b.Started) CallByName(b, "LateUpdate", null);
            }
            StepCoroutines(true);
            foreach (var o in PendingDestroy.ToArray()) Destroy(o);
            PendingDestroy.Clear();
        }

        internal static void DestroyAtEndOfFrame(Object obj)
        {
            if (!PendingDestroy.Contains(obj)) PendingDestroy.Add(obj);
        }

        /// <summary>
        /// This destroys the object at once, as Unity's DestroyImmediate does, rather than at the
        /// end of the frame as Unity's Destroy does. The deferred kind goes through
        /// DestroyAtEndOfFrame, whose queue Frame empties after the end-of-frame coroutines have
        /// run.
        /// </summary>
        internal static void Destroy(Object obj)
        {
            if (obj is null || obj.Destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.Children.ToArray()) Destroy(child.gameObject);
                foreach (var c in go.Components.ToArray()) Destroy(c);
                go.transform.SetParent(null);
                go.Destroyed = true;
                Objects.Remove(go);
                Persistent.Remove(go);
                return;
            }
            if (obj is MonoBehaviour b)
            {
                if (b.EnableCalled)
                {
                    b.EnableCalled = false;
                    CallByName(b, "OnDisable", null);
                }
                StopCoroutines(b, null);
                CancelInvoke(b, null);
                if (b.Awoken) CallByName(b, "OnDestroy", null);
            }
            if (obj is Component c2 && !(obj is Transform) && c2.gameObject != null) c2.gameObject.Components.Remove(c2);
            obj.Destroyed = true;
        }

        // ---------------- coroutines ----------------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            Coroutines.Add(co);
            co.Step();
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var co in Coroutines.ToArray())
            {
                if (co.Owner == owner && (routine == null || co.Root == routine)) co.Stop();
            }
        }

        private static void StepCoroutines(bool endOfFrame)
        {
            foreach (var co in Coroutines.ToArray())
            {
                if (co.Done) continue;
                if (co.Owner.Destroyed || !co.Owner.gameObject.activeInHierarchy)
                {
                    co.Stop();
                    continue;
                }
                if (co.Ready(endOfFrame)) co.Step();
            }
            Coroutines.RemoveAll(c => c.Done);
        }

        // ---------------- Invoke ----------------

        /// <summary>Runs the action during the next frame.</summary>
        public static void NextFrame(Action action) => Schedule(0f, true, action);

        internal static void Schedule(float due, bool realtime, Action action) =>
            Timers.Add(new Scheduled {Due = due, Realtime = realtime, Action = action});

        internal static void Invoke(MonoBehaviour owner, string method, float delay, float repeat) =>
            Timers.Add(new Scheduled {Due = Time.time + delay, Owner = owner, Method = method, Repeat = repeat});

        internal static void CancelInvoke(MonoBehaviour owner, string method) =>
            Timers.RemoveAll(t => t.Owner == (object)owner && (method == null || t.Method == method));

        internal static bool IsInvoking(MonoBehaviour owner, string method) =>
            Timers.Any(t => t.Owner == (object)owner && t.Method == method);

        private static void RunTimers()
        {
            foreach (var t in Timers.ToArray())
            {
                if ((t.Realtime ? Time.unscaledTime : Time.time) < t.Due || !Timers.Contains(t)) continue;
                if (t.Repeat > 0f) t.Due += t.Repeat;
                else Timers.Remove(t);
                if (t.Action != null) t.Action();
                else if (!t.Owner.Destroyed) CallByName(t.Owner, t.Method, null);
            }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float _until;
        public WaitForSecondsRealtime(float time) { _until = Time.unscaledTime + time; }
        public override bool keepWaiting => Time.unscaledTime < _until;
    }

    /// <summary>
    /// A running coroutine: a stack of enumerators (nested ones run inside their parent) and what
    /// the top one waits for.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Root;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private object _wait;
        private float _until;
        internal bool Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Root = routine;
            if (routine != null) _stack.Push(routine);
            else Done = true;
        }

        internal void Stop() => Done = true;

        internal bool Ready(bool endOfFrame)
        {
            switch (_wait)
            {
                case WaitForEndOfFrame _: return endOfFrame;
                case WaitForSeconds _: return !endOfFrame && Time.time >= _until;
                case Coroutine c: return !endOfFrame && c.Done;
                case AsyncOperation op: return !endOfFrame && op.isDone;
                default: return !endOfFrame;
            }
        }

        internal void Step()
        {
            _wait = null;
            while (!Done && _stack.Count > 0)
            {
                var top = _stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Done = true;
                    return;
                }
                if (!moved)
                {
                    _stack.Pop();
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    _stack.Push(nested);
                    continue;
                }
                if (current is CustomYieldInstruction custom)
                {
                    if (!custom.keepWaiting) continue;
                    _stack.Push(custom);
                    return;
                }
                if (current is WaitForSeconds w) _until = Time.time + w.Seconds;
                _wait = current;
                return;
            }
            Done = true;
        }
    }
}
