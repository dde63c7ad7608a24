// Stand-in for the Unity engine's player loop: scenes, life cycle messages, coroutines, invokes, destruction and frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>
        /// Every step advances game time by exactly this amount, whereas Unity's frame time follows
        /// real elapsed time.
        /// </summary>
        public const float FrameTime = 1f / 60f;

        public static event Action<float> FixedStepped;
        public static event Action<float> Updated;
        public static event Action Resetting;
        public static readonly List<string> ErrorLog = new List<string>();
        public static string ActiveScene { get; private set; }

        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> allComps = new List<Component>();
        static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
        static List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<(Object obj, double due)> pendingDestroy = new List<(Object, double)>();
        static string pendingScene;
        internal static bool dirty;
        internal static int prefabDepth, deferDepth;

        sealed class InvokeEntry { public MonoBehaviour owner; public string method; public double due; public float repeat; public bool cancelled; }
        sealed class Scope : IDisposable { bool done; public void Dispose() { if (!done) { done = true; prefabDepth--; } } }

        public static void RegisterScene(string name, Action build) => scenes[name] = build;
        public static IDisposable PrefabScope() { prefabDepth++; return new Scope(); }

        public static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out var build))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been registered.");
                return;
            }
            foreach (var g in objects.ToArray())
                if (!g.destroyed && !g.prefab && g.tr.par is null && !g.keep) DestroyNow(g);
            Compact();
            ActiveScene = name;
            Time.levelLoad = Time.t;
            deferDepth++;
            try { build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { deferDepth--; }
            Flush();
        }
        internal static void RequestScene(string name) => pendingScene = name;

        public static void Step()
        {
            Input.BeginFrame();
            Time.frames++;
            Time.t += 1.0 / 60;
            RunStarts();
            Time.fixedAcc += 1.0 / 60;
            while (Time.fixedAcc >= Time.fixedDeltaTime - 1e-9)
            {
                Time.fixedAcc -= Time.fixedDeltaTime;
                Time.fixedT += Time.fixedDeltaTime;
                Time.inFixed = true;
                try
                {
                    int n = scripts.Count;
                    for (int i = 0; i < n; i++)
                    {
                        var mb = scripts[i];
                        var m = ScriptInfo.Of(mb).FixedUpdate;
                        if (m != null && mb.started && mb.enabledCb && !mb.destroyed) ScriptInfo.Call(mb, m);
                    }
                    try { FixedStepped?.Invoke(Time.fixedDeltaTime); } catch (Exception e) { Debug.LogException(e); }
                }
                finally { Time.inFixed = false; }
            }
            RunStarts();
            RunPass(s => s.Update);
            RunCoroutines();
            RunInvokes();
            try { Updated?.Invoke(FrameTime); } catch (Exception e) { Debug.LogException(e); }
            RunPass(s => s.LateUpdate);
            EndOfFrame();
        }

        public static void Run(float seconds)
        {
            double end = Time.t + seconds - 1e-6;
            while (Time.t < end) Step();
        }

        public static void Reset()
        {
            foreach (var c in allComps) c.destroyed = true;
            foreach (var g in objects) g.destroyed = true;
            objects.Clear(); allComps.Clear(); scripts.Clear(); pendingAwake.Clear(); pendingStart.Clear();
            coroutines.Clear(); invokes.Clear(); pendingDestroy.Clear();
            pendingScene = null; ActiveScene = null; prefabDepth = 0; deferDepth = 0;
            Time.Reset();
            Input.Clear();
            ErrorLog.Clear();
            Resetting?.Invoke();
        }

        public static void Quit() => Broadcast(s => s.OnApplicationQuit);
        public static void Focus(bool hasFocus) => Broadcast(s => s.OnApplicationFocus, hasFocus);
        public static void Pause(bool paused) => Broadcast(s => s.OnApplicationPause, paused);

        static void Broadcast(Func<ScriptInfo, MethodInfo> pick, params object[] args)
        {
            foreach (var mb in scripts.ToArray())
            {
                var m = pick(ScriptInfo.Of(mb));
                if (m != null && mb.awoken && !mb.destroyed) ScriptInfo.Call(mb, m, m.GetParameters().Length == 0 ? null : args);
            }
        }

        internal static void Register(GameObject g) => objects.Add(g);

        internal static IEnumerable<Object> Find(Type type)
        {
            foreach (var c in allComps)
                if (!c.destroyed && !c.go.prefab && type.IsInstanceOfType(c) && c.go.activeInHierarchy) yield return c;
            if (type.IsAssignableFrom(typeof(GameObject)))
                foreach (var g in objects)
                    if (!g.destroyed && !g.prefab && g.activeInHierarchy) yield return g;
        }

        internal static void ComponentAdded(Component c)
        {
            if (c.go.prefab || c is not MonoBehaviour mb) return;
            scripts.Add(mb);
            if (c.go.activeInHierarchy) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (deferDepth > 0) pendingAwake.Add(mb);
            else DoAwake(mb);
        }

        static void DoAwake(MonoBehaviour mb)
        {
            if (mb.awoken || mb.destroyed || !mb.go.activeInHierarchy) return;
            mb.awoken = true;
            pendingStart.Add(mb);
            var info = ScriptInfo.Of(mb);
            if (info.Awake != null) ScriptInfo.Call(mb, info.Awake);
            Refresh(mb);
        }

        internal static void Flush()
        {
            if (deferDepth > 0) return;
            while (pendingAwake.Count > 0)
            {
                var list = pendingAwake.ToArray();
                pendingAwake.Clear();
                foreach (var mb in list) DoAwake(mb);
            }
        }

        internal static void Refresh(MonoBehaviour mb)
        {
            if (mb.go is null || mb.go.prefab) return;
            bool want = mb.awoken && !mb.destroyed && mb.en && mb.go.activeInHierarchy;
            if (want == mb.enabledCb) return;
            mb.enabledCb = want;
            var info = ScriptInfo.Of(mb);
            var m = want ? info.OnEnable : info.OnDisable;
            if (m != null) ScriptInfo.Call(mb, m);
        }

        internal static void ActiveChanged(GameObject g, bool nowActive)
        {
            if (g.prefab) return;
            var list = new List<MonoBehaviour>();
            Gather(g, list);
            foreach (var mb in list)
            {
                if (mb.destroyed) continue;
                if (nowActive)
                {
                    if (!mb.awoken) Wake(mb);
                    else Refresh(mb);
                }
                else
                {
                    Refresh(mb);
                    StopCoroutines(mb, null);
                }
            }
            Flush();
        }

        static void Gather(GameObject g, List<MonoBehaviour> into)
        {
            foreach (var c in g.comps) if (c is MonoBehaviour mb) into.Add(mb);
            foreach (var k in g.tr.kids) if (k.go.active) Gather(k.go, into);
        }

        static void RunStarts()
        {
            bool any = true;
            while (any && pendingStart.Count > 0)
            {
                any = false;
                var list = pendingStart;
                pendingStart = new List<MonoBehaviour>();
                var keep = new List<MonoBehaviour>();
                foreach (var mb in list)
                {
                    if (mb.destroyed || mb.started) continue;
                    if (!mb.enabledCb) { keep.Add(mb); continue; }
                    mb.started = true;
                    any = true;
                    var m = ScriptInfo.Of(mb).Start;
                    if (m != null) ScriptInfo.Call(mb, m);
                }
                keep.AddRange(pendingStart);
                pendingStart = keep;
            }
        }

        static void RunPass(Func<ScriptInfo, MethodInfo> pick)
        {
            int n = scripts.Count;
            for (int i = 0; i < n; i++)
            {
                var mb = scripts[i];
                var m = pick(ScriptInfo.Of(mb));
                if (m != null && mb.started && mb.enabledCb && !mb.destroyed) ScriptInfo.Call(mb, m);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner.go is null || !owner.go.activeInHierarchy || owner.destroyed)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, root = routine };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var c in coroutines)
                if (ReferenceEquals(c.owner, owner) && (routine == null || ReferenceEquals(c.root, routine))) c.done = true;
        }

        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                if (c.owner.destroyed) { c.done = true; return; }
                if (Time.frames < c.resumeFrame || Time.t + 1e-6 < c.waitUntil) return;
                if (c.waitOn is Coroutine other && !other.done) return;
                if (c.waitOn is CustomYieldInstruction cy)
                {
                    bool wait;
                    try { wait = cy.keepWaiting; }
                    catch (Exception e) { Debug.LogException(e); wait = false; }
                    if (wait) return;
                }
                c.waitOn = null;
                var top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; return; }
                if (c.done) return;
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                var y = top.Current;
                if (y is CustomYieldInstruction || y is Coroutine) { c.waitOn = y; c.resumeFrame = Time.frames + 1; return; }
                if (y is IEnumerator e2) { c.stack.Push(e2); continue; }
                if (y is WaitForSeconds w) c.waitUntil = Time.t + w.seconds;
                c.resumeFrame = Time.frames + 1;
                return;
            }
        }

        static void RunCoroutines()
        {
            int n = coroutines.Count;
            for (int i = 0; i < n; i++) Advance(coroutines[i]);
            coroutines.RemoveAll(c => c.done);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat) =>
            invokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.t + time, repeat = repeat });

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            foreach (var e in invokes)
                if (ReferenceEquals(e.owner, owner) && (method == null || e.method == method)) e.cancelled = true;
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            foreach (var e in invokes)
                if (!e.cancelled && ReferenceEquals(e.owner, owner) && (method == null || e.method == method)) return true;
            return false;
        }

        static void RunInvokes()
        {
            int n = invokes.Count;
            for (int i = 0; i < n; i++)
            {
                var e = invokes[i];
                if (e.cancelled) continue;
                if (e.owner.destroyed) { e.cancelled = true; continue; }
                if (e.due > Time.t + 1e-6) continue;
                if (e.repeat > 0) e.due += e.repeat; else e.cancelled = true;
                var m = ScriptInfo.Find(e.owner.GetType(), e.method, 0);
                if (m == null) Debug.LogError($"Trying to Invoke method: {e.owner.GetType().Name}.{e.method} couldn't be called.");
                else ScriptInfo.Call(e.owner, m);
            }
            invokes.RemoveAll(e => e.cancelled);
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (obj is null) return;
            pendingDestroy.Add((obj, Time.t + t));
        }

        static void EndOfFrame()
        {
            while (true)
            {
                var due = new List<Object>();
                pendingDestroy.RemoveAll(p =>
                {
                    if (p.due > Time.t + 1e-6 && !p.obj.destroyed) return false;
                    due.Add(p.obj);
                    return true;
                });
                if (due.Count == 0) break;
                foreach (var o in due) DestroyNow(o);
            }
            Compact();
            if (pendingScene != null)
            {
                var s = pendingScene;
                pendingScene = null;
                LoadScene(s);
            }
        }

        static void Compact()
        {
            if (!dirty) return;
            dirty = false;
            objects.RemoveAll(g => g.destroyed);
            allComps.RemoveAll(c => c.destroyed);
            scripts.RemoveAll(c => c.destroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            dirty = true;
            if (obj is GameObject g)
            {
                KillTree(g);
                if (g.tr.par is not null) g.tr.par.kids.Remove(g.tr);
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c)
            {
                KillComponent(c);
                c.go.comps.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void KillTree(GameObject g)
        {
            foreach (var c in g.comps.ToArray()) KillComponent(c);
            g.destroyed = true;
            foreach (var k in g.tr.kids.ToArray()) KillTree(k.go);
        }

        static void KillComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb && !c.go.prefab)
            {
                var info = ScriptInfo.Of(mb);
                if (mb.enabledCb)
                {
                    mb.enabledCb = false;
                    if (info.OnDisable != null) ScriptInfo.Call(mb, info.OnDisable);
                }
                if (mb.awoken && info.OnDestroy != null) ScriptInfo.Call(mb, info.OnDestroy);
                StopCoroutines(mb, null);
                CancelInvokes(mb, null);
            }
            c.destroyed = true;
            dirty = true;
        }

        public static bool IsPrefab(Object o) => (o as GameObject ?? (o as Component)?.go)?.prefab == true;
    }

    internal sealed class ScriptInfo
    {
        static readonly Dictionary<Type, ScriptInfo> cache = new Dictionary<Type, ScriptInfo>();
        public MethodInfo Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit, OnApplicationFocus, OnApplicationPause;

        public static ScriptInfo Of(MonoBehaviour mb)
        {
            var t = mb.GetType();
            if (cache.TryGetValue(t, out var info)) return info;
            info = new ScriptInfo
            {
                Awake = Find(t, "Awake", 0), OnEnable = Find(t, "OnEnable", 0), Start = Find(t, "Start", 0),
                Update = Find(t, "Update", 0), FixedUpdate = Find(t, "FixedUpdate", 0), LateUpdate = Find(t, "LateUpdate", 0),
                OnDisable = Find(t, "OnDisable", 0), OnDestroy = Find(t, "OnDestroy", 0), OnApplicationQuit = Find(t, "OnApplicationQuit", 0),
                OnApplicationFocus = Find(t, "OnApplicationFocus", 1) ?? Find(t, "OnApplicationFocus", 0),
                OnApplicationPause = Find(t, "OnApplicationPause", 1) ?? Find(t, "OnApplicationPause", 0),
            };
            cache[t] = info;
            return info;
        }

        public static MethodInfo Find(Type t, string name, int paramCount)
        {
            for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == paramCount && !m.ContainsGenericParameters) return m;
            return null;
        }

        public static void Call(MonoBehaviour target, MethodInfo m, object[] args = null)
        {
            object r;
            try { r = m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return; }
            catch (Exception e) { Debug.LogException(e); return; }
            // Any message method that returns an IEnumerator, Awake and Update included, is
            // started as a coroutine here, while Unity does this for Start but rejects Awake and
            // Update as coroutines.
            if (r is IEnumerator routine) target.StartCoroutine(routine);
        }

        public static void Send(MonoBehaviour target, string name, object value)
        {
            MethodInfo m = null;
            if (value != null)
            {
                m = Find(target.GetType(), name, 1);
                if (m != null && !m.GetParameters()[0].ParameterType.IsInstanceOfType(value)) m = null;
            }
            if (m != null) { Call(target, m, new[] { value }); return; }
            m = Find(target.GetType(), name, 0);
            if (m != null) Call(target, m);
            else if ((m = Find(target.GetType(), name, 1)) != null && value == null) Call(target, m, new object[] { null });
        }
    }
}
