// Stand-in for UnityEngine.Events: UnityEvent keeps the listeners added at run time and calls them
// in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>A call set up in the scene: a method of an object, by name.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object Target;
        public string MethodName;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] protected List<Delegate> Calls = new List<Delegate>();
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        public void RemoveAllListeners() => Calls.Clear();
        public int GetPersistentEventCount() => m_PersistentCalls.Count;

        /// <summary>What the scene sets up: Instantiate points the copy's call at the copied target.</summary>
        public void AddPersistentCall(Object target, string methodName) =>
            m_PersistentCalls.Add(new PersistentCall {Target = target, MethodName = methodName});

        protected void InvokePersistent(object arg)
        {
            foreach (var call in m_PersistentCalls.ToArray())
            {
                if (call.Target) Engine.CallByName(call.Target, call.MethodName, arg);
            }
        }

        protected void AddCall(Delegate d) => (Calls ??= new List<Delegate>()).Add(d);
        protected void RemoveCall(Delegate d) => Calls?.Remove(d);
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);
        public void RemoveListener(UnityAction call) => RemoveCall(call);
        public void Invoke()
        {
            InvokePersistent(null);
            foreach (var call in (Calls ??= new List<Delegate>()).ToArray()) ((UnityAction)call)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);
        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (var call in (Calls ??= new List<Delegate>()).ToArray()) ((UnityAction<T0>)call)(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0, T1> call) => RemoveCall(call);
        public void Invoke(T0 arg0, T1 arg1)
        {
            InvokePersistent(arg0);
            foreach (var call in (Calls ??= new List<Delegate>()).ToArray()) ((UnityAction<T0, T1>)call)(arg0, arg1);
        }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        /// <summary>
        /// The old name is dropped and no oldName property is kept, unlike Unity's attribute, which
        /// exposes it.
        /// </summary>
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}

namespace UnityEngine.Rendering
{
    public enum CompareFunction { Disabled, Never, Less, Equal, LessEqual, Greater, NotEqual, GreaterEqual, Always }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        /// <summary>
        /// Every live root is returned, including those kept with DontDestroyOnLoad. Unity keeps
        /// those in a separate scene and leaves them out of this list.
        /// </summary>
        public GameObject[] GetRootGameObjects() => System.Linq.Enumerable.ToArray(Engine.Roots());
    }

    /// <summary>Scenes are built by code the host registers for each build index.</summary>
    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene();

        private static readonly Dictionary<int, Action> Builders = new Dictionary<int, Action>();

        public static void Register(int buildIndex, Action build) => Builders[buildIndex] = build;

        /// <summary>The old scene is unloaded and the new one built at the end of the next frame.</summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            var op = new AsyncOperation();
            Engine.NextFrame(() => Load(sceneBuildIndex, op));
            return op;
        }

        /// <summary>
        /// The old scene is unloaded and the new one built at once. In Unity, LoadScene finishes
        /// loading only in the next frame.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) => Load(sceneBuildIndex, new AsyncOperation());

        private static void Load(int index, AsyncOperation op)
        {
            Engine.UnloadScene();
            Engine.Loading = true;
            Builders[index]();
            Engine.EndLoading();
            op.Complete();
        }
    }
}
