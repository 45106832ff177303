// Stand-in for the Unity engine: Behaviour, MonoBehaviour, coroutines, Invoke and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        bool enabledValue = true;
        public bool enabled
        {
            get => enabledValue;
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (gameObject != null && gameObject.activeInHierarchy && this is MonoBehaviour mb && mb.awoken)
                {
                    if (value) mb.InvokeMessage("OnEnable", null); else mb.InvokeMessage("OnDisable", null);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal List<Coroutine> coroutines = new List<Coroutine>();
        internal List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();


        internal static MethodInfo FindMethod(Type type, string name)
        {
            lock (methodCache)
            {
                if (methodCache.TryGetValue((type, name), out MethodInfo m)) return m;
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                         .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                methodCache[(type, name)] = m;
                return m;
            }
        }

        /// <summary>Calls a message method by name; a method returning IEnumerator starts as a coroutine.</summary>
        internal bool InvokeMessage(string name, object arg)
        {
            MethodInfo m = FindMethod(GetType(), name);
            if (m == null) return false;
            object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
            object result;
            try { result = m.Invoke(this, args); }
            catch (TargetInvocationException e) { EngineHost.ReportException(e.InnerException, this, name); return true; }
            if (result is IEnumerator routine) StartCoroutine(routine);
            return true;
        }

        public Coroutine StartCoroutine(IEnumerator routine) => StartCoroutineNamed(routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = FindMethod(GetType(), methodName);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            return StartCoroutineNamed(routine, methodName);
        }
        Coroutine StartCoroutineNamed(IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + gameObject.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine, methodName);
            coroutines.Add(co);
            co.Advance();
            return co;
        }
        public void StopCoroutine(IEnumerator routine) { foreach (Coroutine c in coroutines.ToArray()) if (c.root == routine) c.Stop(); }
        public void StopCoroutine(Coroutine routine) { routine?.Stop(); }
        /// <summary>Stops only coroutines that were started by this method name.</summary>
        public void StopCoroutine(string methodName) { foreach (Coroutine c in coroutines.ToArray()) if (c.methodName == methodName) c.Stop(); }
        public void StopAllCoroutines() { foreach (Coroutine c in coroutines.ToArray()) c.Stop(); }

        public void Invoke(string methodName, float time) => invokes.Add(new InvokeEntry { method = methodName, at = Time.time + time, rate = -1 });
        /// <summary>
        /// A repeat rate of zero or less makes this a single call here, because RunInvokes drops
        /// any entry whose rate is not above zero; Unity instead rejects a repeat rate that small
        /// with an exception.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate) => invokes.Add(new InvokeEntry { method = methodName, at = Time.time + time, rate = repeatRate });
        public void CancelInvoke() => invokes.Clear();
        public void CancelInvoke(string methodName) => invokes.RemoveAll(i => i.method == methodName);
        public bool IsInvoking(string methodName) => invokes.Any(i => i.method == methodName);
        public bool IsInvoking() => invokes.Count > 0;

        internal void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (destroyed || !invokes.Contains(e) || e.at > Time.time + 1e-4f) continue;
                if (e.rate > 0) e.at += e.rate; else invokes.Remove(e);
                if (!InvokeMessage(e.method, null)) Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + e.method + " couldn't be called.");
            }
        }

        internal sealed class InvokeEntry { public string method; public float at; public float rate; }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly string methodName;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingOn;
        internal float resumeAt;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner; root = routine; this.methodName = methodName;
            stack.Push(routine);
        }

        internal void Stop() { done = true; owner.coroutines.Remove(this); }

        /// <summary>True when what the coroutine waits on lets it go on in this phase of the frame.</summary>
        internal bool Ready(bool endOfFrame)
        {
            switch (waitingOn)
            {
                case null: return !endOfFrame;
                case WaitForEndOfFrame _: return endOfFrame;
                case WaitForSeconds _: return !endOfFrame && Time.time + 1e-4f >= resumeAt;
                case Coroutine c: return !endOfFrame && c.done;
                case CustomYieldInstruction y: return !endOfFrame && !y.keepWaiting;
                case AsyncOperation op: return !endOfFrame && op.isDone;
                default: return !endOfFrame;
            }
        }

        internal void Advance()
        {
            while (!done)
            {
                if (stack.Count == 0) { Stop(); return; }
                IEnumerator top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { EngineHost.ReportException(e, owner, methodName ?? "coroutine"); Stop(); return; }
                if (done) return;
                if (!moved) { stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                waitingOn = y;
                if (y is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                if (y is Coroutine c && c.done) continue;
                return;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal Func<bool> doneCheck = () => true;
        /// <summary>
        /// This flag is never read: isDone and progress depend only on doneCheck. In Unity, setting
        /// it to false holds a scene load at progress 0.9 with isDone false. Progress here also
        /// jumps straight from 0 to 1, while Unity reports values in between.
        /// </summary>
        public bool allowSceneActivation = true;
        public virtual bool isDone => doneCheck();
        public virtual float progress => isDone ? 1f : 0f;
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) { this.type = type; }
    }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
}
