// Stand-in for the Unity player loop (stand-in only API for the host and tests): frames over simulated time, MonoBehaviour messages in Unity's order, coroutines, Invoke, end-of-frame Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public static string DataPath { get; set; } = Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? Path.Combine(Path.GetTempPath(), "game-data");
        public static string ResourcesPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static float FrameTime { get; set; } = 1f / 30f;
        public static bool QuitRequested { get; private set; }

        internal static readonly List<GameObject> s_roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<Invocation> s_invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, double>> s_destroys = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<Type, Messages> s_messages = new Dictionary<Type, Messages>();
        static bool s_endOfFrame;

        sealed class Messages { public MethodInfo Awake, Start, Update, LateUpdate, OnEnable, OnDisable, OnDestroy; }
        sealed class Invocation { public MonoBehaviour Owner; public string Method; public double Due; public float Rate; public bool Dead; }

        public static void Step()
        {
            Time.Advance(FrameTime);
            SceneManager.LoadPending();
            RunStarts();
            int n = s_behaviours.Count;
            for (int i = 0; i < n; i++)
            {
                var b = s_behaviours[i];
                if (b.m_started && b.m_onEnabled && !b.m_destroyed) Message(b, Msgs(b).Update);
            }
            RunInvokes();
            RunCoroutines(false);
            n = s_behaviours.Count;
            for (int i = 0; i < n; i++)
            {
                var b = s_behaviours[i];
                if (b.m_started && b.m_onEnabled && !b.m_destroyed) Message(b, Msgs(b).LateUpdate);
            }
            RunCoroutines(true);
            // Queued destroys that have come due run only here, after the end-of-frame coroutines,
            // so those coroutines still see objects destroyed this frame. Unity finishes such
            // destroys before rendering, and rendering comes before WaitForEndOfFrame resumes.
            for (int i = 0; i < s_destroys.Count; i++)
                if (s_destroys[i].Value <= Time.s_time + 1e-5)
                {
                    var o = s_destroys[i].Key;
                    s_destroys.RemoveAt(i--);
                    DestroyNow(o);
                }
            s_behaviours.RemoveAll(b => b.m_destroyed);
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Ceiling(seconds / FrameTime - 1e-4); i > 0; i--) Step();
        }

        public static void Reset()
        {
            foreach (var go in s_roots.ToArray()) DestroyNow(go);
            s_roots.Clear();
            s_behaviours.Clear();
            s_coroutines.Clear();
            s_invokes.Clear();
            s_destroys.Clear();
            // a new process: the loaded assets that the game's statics still hold are gone (Unity's null check), so the game loads them again
            foreach (var asset in Resources.s_cache.Values) asset.m_destroyed = true;
            Resources.s_cache.Clear();
            SceneManager.Reset();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.s_file = null;
            QuitRequested = false;
        }

        public static void Pause(bool paused) { Broadcast("OnApplicationPause", paused); }
        // the app in the background for that long: the clocks go on, no frame runs
        public static void Background(float seconds)
        {
            Pause(true);
            Time.Pass(seconds);
            Pause(false);
        }
        public static void Quit()
        {
            Broadcast("OnApplicationQuit", null);
            QuitRequested = true;
        }

        public static GameObject[] Roots { get { return s_roots.ToArray(); } }
        public static GameObject Find(string path) { return FindIn(s_roots.ConvertAll(g => g.transform), path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries), 0); }
        // copies of one template under one parent: the second and later are named apart as "Name#2", "Name#3"...
        public static string PathOf(GameObject go)
        {
            var parent = go.transform.m_parent;
            int nth = (parent == null ? s_roots.ConvertAll(g => g.transform) : parent.m_children).FindAll(t => t.name == go.name).IndexOf(go.transform) + 1;
            string name = nth > 1 ? go.name + "#" + nth : go.name;
            return parent == null ? name : PathOf(parent.gameObject) + "/" + name;
        }

        internal static GameObject FindIn(List<Transform> level, string[] parts, int i)
        {
            if (parts.Length == 0) return null;
            string name = parts[i];
            int hash = name.LastIndexOf('#'), nth = 0, seen = 0;
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out nth)) name = name.Substring(0, hash);
            GameObject found = null;
            foreach (var t in level)
            {
                if (t.name != name || (nth > 0 && ++seen != nth)) continue;
                var r = i == parts.Length - 1 ? t.gameObject : FindIn(t.m_children, parts, i + 1);
                // of objects with the same path (copies of one template), the one that shows
                if (r != null && r.activeInHierarchy) return r;
                if (found == null) found = r;
            }
            return found;
        }

        static void Broadcast(string method, object arg)
        {
            foreach (var b in s_behaviours.ToArray())
            {
                if (b.m_destroyed || !b.m_awoken || !b.gameObject.activeInHierarchy) continue;
                var m = FindMethod(b.GetType(), method, arg);
                if (m != null) Call(b, m, new[] { arg });
            }
        }

        // Lifecycle

        static Messages Msgs(object target)
        {
            var t = target.GetType();
            Messages m;
            if (!s_messages.TryGetValue(t, out m))
                s_messages[t] = m = new Messages
                {
                    Awake = FindMethod(t, "Awake", null, true), Start = FindMethod(t, "Start", null, true), Update = FindMethod(t, "Update", null, true),
                    LateUpdate = FindMethod(t, "LateUpdate", null, true), OnEnable = FindMethod(t, "OnEnable", null, true),
                    OnDisable = FindMethod(t, "OnDisable", null, true), OnDestroy = FindMethod(t, "OnDestroy", null, true)
                };
            return m;
        }

        internal static MethodInfo FindMethod(Type type, string name, object arg, bool noArgs = false)
        {
            MethodInfo fallback = null;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 0 && (arg == null || noArgs)) return m;
                    if (noArgs || ps.Length > 1 || fallback != null) continue;
                    if (ps.Length == 0) fallback = m;
                    else if (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))
                    {
                        if (arg != null) return m;
                        fallback = m;
                    }
                }
            return fallback;
        }

        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        static void Message(MonoBehaviour b, MethodInfo m)
        {
            if (m == null) return;
            var r = Call(b, m, null);
            if (r is IEnumerator) StartCoroutine(b, (IEnumerator)r, null);
        }

        internal static void MessageAsset(ScriptableObject so, bool awake)
        {
            var m = awake ? Msgs(so).Awake : Msgs(so).OnEnable;
            if (m != null) Call(so, m, null);
        }

        static void RunStarts()
        {
            for (int i = 0; i < s_behaviours.Count; i++)
            {
                var b = s_behaviours[i];
                if (b.m_started || !b.m_onEnabled || b.m_destroyed) continue;
                b.m_started = true;
                Message(b, Msgs(b).Start);
            }
        }

        internal static void Wake(MonoBehaviour b)
        {
            if (b.m_destroyed) return;
            if (!b.m_awoken)
            {
                b.m_awoken = true;
                Message(b, Msgs(b).Awake);
            }
            if (b.m_enabled && !b.m_onEnabled && !b.m_destroyed && b.gameObject.activeInHierarchy)
            {
                b.m_onEnabled = true;
                Message(b, Msgs(b).OnEnable);
            }
        }

        static void Disable(MonoBehaviour b)
        {
            StopCoroutines(b, c => true);
            if (!b.m_onEnabled) return;
            b.m_onEnabled = false;
            Message(b, Msgs(b).OnDisable);
        }

        internal static void EnabledChanged(MonoBehaviour b)
        {
            if (!b.m_awoken || b.m_destroyed || !b.gameObject.activeInHierarchy) return;
            if (b.m_enabled && !b.m_onEnabled)
            {
                b.m_onEnabled = true;
                Message(b, Msgs(b).OnEnable);
            }
            else if (!b.m_enabled && b.m_onEnabled)
            {
                b.m_onEnabled = false;
                Message(b, Msgs(b).OnDisable);
            }
        }

        internal static void Activate(GameObject go)
        {
            GameObject.Walk(go, g =>
            {
                foreach (var c in g.m_components.ToArray())
                    if (c is MonoBehaviour && g.activeInHierarchy) Wake((MonoBehaviour)c);
            }, true, false);
        }

        internal static void Deactivate(GameObject go)
        {
            GameObject.Walk(go, g =>
            {
                foreach (var c in g.m_components.ToArray())
                    if (c is MonoBehaviour) Disable((MonoBehaviour)c);
            }, true, true);
        }

        // Destroy

        internal static void QueueDestroy(Object obj, float t) { s_destroys.Add(new KeyValuePair<Object, double>(obj, Time.s_time + t)); }

        // several objects at once (a scene's roots when it unloads): all are disabled before any is destroyed, as in Unity
        internal static void DestroyNow(params Object[] objs)
        {
            var all = new List<Object>();
            var taken = new List<Object>();
            foreach (var obj in objs)
            {
                if (!Object.Alive(obj) || obj.m_dying) continue;
                var go = obj as GameObject;
                var comp = obj as Component;
                if (comp is Transform)
                {
                    Debug.LogError("Can't destroy Transform component of '" + comp.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                    continue;
                }
                taken.Add(obj);
                if (go != null) GameObject.Walk(go, g => { all.Add(g); all.AddRange(g.m_components); }, true, true);
                else all.Add(obj);
            }
            foreach (var o in all) o.m_dying = true;
            foreach (var o in all) if (o is MonoBehaviour) Disable((MonoBehaviour)o);
            foreach (var o in all)
            {
                var b = o as MonoBehaviour;
                if (b == null) continue;
                CancelInvokes(b, null);
                if (b.m_awoken) Message(b, Msgs(b).OnDestroy);
            }
            foreach (var obj in taken)
            {
                if (obj is GameObject) ((GameObject)obj).transform.Detach();
                else if (obj is Component) ((Component)obj).m_gameObject.m_components.Remove((Component)obj);
            }
            foreach (var o in all) o.m_destroyed = true;
        }

        // Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null."); return null; }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_owner = owner, m_root = routine, m_method = method };
            c.m_stack.Push(routine);
            s_coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            while (!c.m_done)
            {
                var top = c.m_stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(c); return; }
                if (c.m_done) return;
                if (!more)
                {
                    c.m_stack.Pop();
                    if (c.m_stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator) { c.m_stack.Push((IEnumerator)y); continue; }
                if (y is Coroutine && ((Coroutine)y).m_done) continue;
                c.m_wait = y;
                c.m_frame = Time.frameCount;
                c.m_waitedInEnd = s_endOfFrame;
                if (y is WaitForSeconds) c.m_until = Time.s_time + ((WaitForSeconds)y).m_seconds;
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.m_done = true;
            foreach (var w in s_coroutines.ToArray())
                if (!w.m_done && w.m_wait == c) Advance(w);
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            if (c.m_wait is WaitForEndOfFrame) return endOfFrame && (c.m_frame < Time.frameCount || !c.m_waitedInEnd);
            if (endOfFrame || c.m_frame >= Time.frameCount) return false;
            if (c.m_wait is WaitForSeconds) return Time.s_time + 1e-5 >= c.m_until;
            if (c.m_wait is Coroutine) return ((Coroutine)c.m_wait).m_done;
            return true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            s_endOfFrame = endOfFrame;
            foreach (var c in s_coroutines.ToArray())
                if (!c.m_done && Ready(c, endOfFrame)) Advance(c);
            s_endOfFrame = false;
            s_coroutines.RemoveAll(c => c.m_done);
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (var c in s_coroutines)
                if (c.m_owner == (object)owner && match(c)) c.m_done = true;
        }

        // Invoke

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            s_invokes.Add(new Invocation { Owner = owner, Method = method, Due = Time.s_time + time, Rate = rate });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            foreach (var i in s_invokes)
                if (i.Owner == (object)owner && (method == null || i.Method == method)) i.Dead = true;
        }

        static void RunInvokes()
        {
            foreach (var i in s_invokes.ToArray())
            {
                if (i.Dead || i.Due > Time.s_time + 1e-5) continue;
                if (i.Rate > 0f) i.Due = Math.Max(i.Due + i.Rate, Time.s_time);
                else i.Dead = true;
                var m = FindMethod(i.Owner.GetType(), i.Method, null, true);
                if (m == null) Debug.LogError("Trying to Invoke method: " + i.Owner.GetType().Name + "." + i.Method + " couldn't be called.");
                else Message(i.Owner, m);
            }
            s_invokes.RemoveAll(i => i.Dead);
        }
    }
}
