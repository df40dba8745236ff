// Stand-in for the Unity engine's MonoBehaviour: messages found by reflection, coroutines, Invoke timers, object lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        public MonoBehaviour() { }
        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (m_go == null || !m_go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = this, root = routine };
            c.stack.Push(routine);
            Coroutines.all.Add(c);
            Coroutines.Advance(c);
            return c;
        }
        public Coroutine StartCoroutine(string methodName)
        {
            var m = Messages.Find(GetType(), methodName, 0);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var c = StartCoroutine((IEnumerator)m.Invoke(this, null));
            return c;
        }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in Coroutines.all) if (c.owner == (object)this && c.root == routine) c.done = true; }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }

        public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, 0f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Coroutines.timers.Add(new Coroutines.Timer { owner = this, method = methodName, next = Time.time + time, rate = repeatRate });
        }
        public void CancelInvoke(string methodName) { Coroutines.timers.RemoveAll(t => t.owner == this && t.method == methodName); }
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int kind, frame;   // kind: 0 next frame, 1 seconds, 2 end of frame, 3 another coroutine, 4 async operation
        internal float until;
        internal object waitOn;
    }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public class AsyncOperation : YieldInstruction
    {
        bool m_done;
        public bool isDone { get { return m_done; } }
        public float progress { get; internal set; }
        internal void Complete() { m_done = true; progress = 1f; }
    }

    // Finds and calls messages: the most-derived declaration (any access) below MonoBehaviour, once.
    static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();
        internal static MethodInfo Find(Type t, string name, int argc)
        {
            lock (cache)
            {
                if (cache.TryGetValue((t, name, argc), out var r)) return r;
                for (var ty = t; ty != null && ty != typeof(MonoBehaviour) && r == null; ty = ty.BaseType)
                    r = ty.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argc && !m.IsGenericMethodDefinition);
                cache[(t, name, argc)] = r;
                return r;
            }
        }
        internal static object Send(MonoBehaviour mb, string name, object[] args = null)
        {
            var m = Find(mb.GetType(), name, args == null ? 0 : args.Length);
            if (m == null) return null;
            try
            {
                var r = m.Invoke(mb, args);
                if (r is IEnumerator e && name == "Start") mb.StartCoroutine(e);
                return r;
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return null;
        }
    }

    static class Coroutines
    {
        internal class Timer { public MonoBehaviour owner; public string method; public float next, rate; }
        internal static List<Coroutine> all = new List<Coroutine>();
        internal static List<Timer> timers = new List<Timer>();
        internal static void StopAll(MonoBehaviour mb) { foreach (var c in all) if (c.owner == (object)mb) c.done = true; }

        internal static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                if (co.stack.Count == 0) { co.done = true; return; }
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (co.done) return;
                if (!more) { co.stack.Pop(); continue; }
                object y = top.Current;
                co.frame = Time.frameCount; co.kind = 0; co.waitOn = null;
                if (y is WaitForSeconds w) { co.kind = 1; co.until = Time.time + w.seconds; }
                else if (y is WaitForEndOfFrame) co.kind = 2;
                else if (y is Coroutine c) { co.kind = 3; co.waitOn = c; }
                else if (y is AsyncOperation op) { co.kind = 4; co.waitOn = op; }
                else if (y is IEnumerator e) { co.stack.Push(e); continue; }
                return;
            }
        }
        static bool Ready(Coroutine c, bool endOfFrame)
        {
            switch (c.kind)
            {
                case 0: return !endOfFrame && Time.frameCount > c.frame;
                case 1: return !endOfFrame && Time.time >= c.until - 1e-5f;
                case 2: return endOfFrame;
                case 3: return ((Coroutine)c.waitOn).done;
                default: return ((AsyncOperation)c.waitOn).isDone;
            }
        }
        internal static void Tick(bool endOfFrame)
        {
            foreach (var c in all.ToArray())
            {
                if (!c.done && (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)) c.done = true;
                if (!c.done && Ready(c, endOfFrame)) Advance(c);
            }
            all.RemoveAll(c => c.done);
        }
        internal static void TickTimers()
        {
            foreach (var t in timers.ToArray())
            {
                if (t.owner.destroyed) { timers.Remove(t); continue; }
                if (Time.time + 1e-5f < t.next || !timers.Contains(t)) continue;
                if (t.rate > 0) t.next += t.rate; else timers.Remove(t);
                // When no method by that name is found, this stub does nothing. Unity logs an
                // error that the method couldn't be called.
                Messages.Send(t.owner, t.method);
            }
        }
    }

    // The live scene: every GameObject, every MonoBehaviour (creation order), pending destroys and the lifecycle calls.
    static class World
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Object> pendingDestroy = new List<Object>();
        internal static string activeScene = "Launcher";

        internal static void Activate(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.destroyed) return;
            if (!mb.awoken) { mb.awoken = true; Messages.Send(mb, "Awake"); }
            if (mb.m_enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Messages.Send(mb, "OnEnable");
        }
        internal static void Enable(Behaviour b) { if (b is MonoBehaviour mb) { if (!mb.awoken) Activate(mb); else Messages.Send(mb, "OnEnable"); } }
        internal static void Disable(Behaviour b) { if (b is MonoBehaviour mb && mb.awoken) Messages.Send(mb, "OnDisable"); }

        static void Tree(GameObject go, List<GameObject> into) { into.Add(go); foreach (var c in go.transform.children) Tree(c.gameObject, into); }
        // The object and everything below it, depth first, parents before children.
        internal static List<GameObject> Tree(GameObject root) { var list = new List<GameObject>(); Tree(root, list); return list; }
        // Runs a change of active state (SetActive, SetParent) and raises Awake/OnEnable/OnDisable where activeInHierarchy changed.
        internal static void ChangeActive(GameObject root, Action mutate)
        {
            var list = Tree(root);
            var before = list.Select(g => g.activeInHierarchy).ToArray();
            mutate();
            if (root.isAsset) return;
            for (int i = 0; i < list.Count; i++)
            {
                var go = list[i];
                if (go.destroyed || before[i] == go.activeInHierarchy) continue;
                foreach (var c in go.components.ToArray())
                {
                    if (c.destroyed) continue;
                    if (before[i]) { if (c is MonoBehaviour mb && mb.m_enabled) { Disable(mb); Coroutines.StopAll(mb); } }
                    else if (go.activeInHierarchy) Activate(c);
                }
            }
        }
        internal static void ActivateTree(GameObject root)
        {
            foreach (var go in Tree(root))
                if (go.activeInHierarchy) foreach (var c in go.components.ToArray()) Activate(c);
        }
        internal static void DestroyNow(Object o)
        {
            if ((object)o == null || o.destroyed) return;
            if (o is GameObject go)
            {
                var list = Tree(go);
                foreach (var g in list)
                    if (g.activeInHierarchy && !g.isAsset)
                        foreach (var c in g.components.ToArray()) if (c is MonoBehaviour mb && mb.m_enabled && mb.awoken) Disable(mb);
                foreach (var g in list)
                    foreach (var c in g.components.ToArray()) if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Messages.Send(mb, "OnDestroy");
                var p = go.transform.m_parent;
                if (p != null) p.children.Remove(go.transform);
                foreach (var g in list)
                {
                    g.destroyed = true; objects.Remove(g);
                    foreach (var c in g.components) { c.destroyed = true; if (c is MonoBehaviour mb) behaviours.Remove(mb); }
                }
            }
            else if (o is Component c)
            {
                if (c is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
                if (c is MonoBehaviour mb && mb.awoken)
                {
                    if (mb.m_enabled && mb.gameObject.activeInHierarchy) Disable(mb);
                    Messages.Send(mb, "OnDestroy");
                    behaviours.Remove(mb);
                }
                c.destroyed = true;
                c.gameObject?.components.Remove(c);
            }
            else o.destroyed = true;
        }
        internal static void FlushDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                var a = pendingDestroy.ToArray(); pendingDestroy.Clear();
                foreach (var o in a) DestroyNow(o);
            }
        }
        internal static IEnumerable<MonoBehaviour> Live()
        {
            foreach (var mb in behaviours.ToArray()) if (!mb.destroyed && mb.isActiveAndEnabled) yield return mb;
        }
    }
}
