// The game engine (UnityEngine) stand-in's own host API and frame loop (not engine API): frames, input feeding, scene/asset registration, reset; and the internals behind messages, coroutines, Destroy, Instantiate and scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        // ---- host API (stand-in's own) ----
        public static string ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static SystemLanguage SystemLanguage = SystemLanguage.English;
        public static NetworkReachability InternetReachability = NetworkReachability.NotReachable;
        public static readonly Dictionary<string, string> WebPages = new Dictionary<string, string>();  // url -> page text served to WWW
        // The page served at url (or at url without its #fragment, which a server never sees) while the network is on.
        public static bool Serves(string url, out string page)
        {
            page = null;
            return InternetReachability != NetworkReachability.NotReachable
                && (WebPages.TryGetValue(url, out page) || WebPages.TryGetValue(url.Split('#')[0], out page));
        }
        public static bool HasQuit { get; private set; }

        public static void RegisterScene(string name, Action build) { builders[name] = build; }

        // Resources.Load/LoadAll return it; a GameObject or component becomes a prefab (see MakePrefab).
        public static void RegisterResource(string path, Object asset)
        {
            var g = asset as GameObject ?? (asset as Component)?.gameObject;
            if (g != null && !g.isAsset) MakePrefab(g);
            resources[path] = asset;
        }

        // Makes go a prefab template: inactive, out of every scene and Find*, its lifecycle never run;
        // Instantiate treats it as an original whose activeSelf is `active`. Build it on an empty object:
        // Engine.MakePrefab(new GameObject("X")).AddComponent<...>() runs no Awake.
        public static GameObject MakePrefab(GameObject go, bool active = true)
        {
            if (go.tr.par != null) go.tr.SetParent(null, true);
            go.SetActive(false);
            go.isAsset = true;
            go.assetActive = active;
            go.sceneData = null;
            return go;
        }

        public static void SetTouches(params Touch[] touches) { fedTouches = (Touch[])(touches ?? new Touch[0]).Clone(); }
        public static void SetMouse(Vector3 screenPos, bool down) { fedMousePos = screenPos; fedMouse = down; }
        public static void SetKey(KeyCode key, bool down) { if (down) fedKeys.Add(key); else fedKeys.Remove(key); }

        public static void Step(float dt)
        {
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            // The fixed step is set to this frame's scaled dt, so each Step runs exactly one
            // FixedUpdate pass and one physics step, and deltaTime is not capped. The engine
            // instead steps at a constant fixedDeltaTime, zero or several times a frame, and
            // clamps deltaTime to maximumDeltaTime.
            Time.fixedDeltaTime = Time.deltaTime;
            time += Time.deltaTime;
            unscaledTime += dt;
            // Real time here advances only by the dt given to Step, not by the wall clock as the
            // engine's realtimeSinceStartup does, so WaitForSecondsRealtime waits on Step calls.
            realtime += dt;
            Time.frameCount++;

            keysPrev = keysNow; keysNow = new HashSet<KeyCode>(fedKeys);
            touchesNow = (Touch[])fedTouches.Clone();
            bool touchDown = false;
            foreach (var t in touchesNow) if (t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled) touchDown = true;
            bool simulated = Input.simulateMouseWithTouches && touchesNow.Length > 0;
            mousePrev = mouseNow;
            mouseNow = fedMouse || (Input.simulateMouseWithTouches && touchDown);
            mousePos = simulated && !fedMouse ? new Vector3(touchesNow[0].position.x, touchesNow[0].position.y, 0f) : fedMousePos;

            RunStarts();
            if (Time.deltaTime > 0f)  // as in the engine: no fixed step while time stands still
            {
                RunPass(m => m.fixedUpdate);
                Physics2D.Simulate(Time.fixedDeltaTime);
                Resume(Wait.Fixed);
            }
            RunPass(m => m.update);
            Resume(Wait.Frame);
            RunPass(m => m.lateUpdate);
            Resume(Wait.EndOfFrame);
            for (int guard = 0; guard < 100 && (RunDestroys() | RunLoads()); guard++) { }
            Resume(Wait.Async);  // a wait on a scene load ends in the frame the scene came in, before its objects' Start
            comps.RemoveAll(c => c.destroyed);
            objects.RemoveAll(g => g.destroyed);
            routines.RemoveAll(r => r.done);
            if (quitRequested && !HasQuit) Quit();
        }

        // Sends OnApplicationQuit and writes PlayerPrefs (Application.Quit does this at the end of the frame).
        public static void Quit()
        {
            HasQuit = true;
            Broadcast("OnApplicationQuit", null);
            PlayerPrefs.Save();
        }

        // Drops everything without OnDisable/OnDestroy (a fresh start, as after a restart of the program).
        public static void Reset()
        {
            foreach (var g in objects) g.destroyed = true;
            foreach (var c in comps) c.destroyed = true;
            foreach (var r in routines) r.done = true;
            objects.Clear(); comps.Clear(); startQueue.Clear(); routines.Clear(); destroyQueue.Clear(); loads.Clear(); additive.Clear();
            scenes.Clear();
            activeScene = new SceneData("Untitled") { loaded = true };
            scenes.Add(activeScene);
            ddolScene = new SceneData("DontDestroyOnLoad") { loaded = true };
            buildTarget = null;
            builders.Clear(); resources.Clear(); Resources.cache.Clear();
            fedKeys.Clear(); keysNow = new HashSet<KeyCode>(); keysPrev = new HashSet<KeyCode>();
            fedTouches = new Touch[0]; touchesNow = new Touch[0];
            fedMouse = mouseNow = mousePrev = false; fedMousePos = mousePos = new Vector3(0f, 0f, 0f);
            Input.simulateMouseWithTouches = true;
            time = unscaledTime = realtime = 0; tick = 0;
            Time.deltaTime = Time.unscaledDeltaTime = 0f; Time.fixedDeltaTime = 0.02f; Time.timeScale = 1f; Time.frameCount = 0;
            PlayerPrefs.Reload();
            SystemLanguage = SystemLanguage.English;
            InternetReachability = NetworkReachability.NotReachable;
            WebPages.Clear();
            quitRequested = false; HasQuit = false;
        }

        // ---- internals ----
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> comps = new List<Component>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<Component> startQueue = new List<Component>();
        static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
        static readonly List<KeyValuePair<string, AsyncOperation>> loads = new List<KeyValuePair<string, AsyncOperation>>();
        static readonly Dictionary<AsyncOperation, SceneData> additive = new Dictionary<AsyncOperation, SceneData>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        internal static readonly List<SceneData> scenes = new List<SceneData>();
        internal static SceneData activeScene, ddolScene, buildTarget;
        internal static double time, unscaledTime, realtime;
        internal static bool quitRequested;
        static int tick;

        internal static HashSet<KeyCode> fedKeys = new HashSet<KeyCode>(), keysNow = new HashSet<KeyCode>(), keysPrev = new HashSet<KeyCode>();
        internal static Touch[] fedTouches = new Touch[0], touchesNow = new Touch[0];
        internal static bool fedMouse, mouseNow, mousePrev;
        internal static Vector3 fedMousePos, mousePos;

        static Engine() { Reset(); }

        // -- messages found by reflection, whatever their access, on the class and its bases (cached per type) --
        internal sealed class Msgs { public MethodInfo awake, onEnable, start, update, fixedUpdate, lateUpdate, onDisable, onDestroy; }
        static readonly Dictionary<Type, Msgs> msgCache = new Dictionary<Type, Msgs>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            MethodInfo found;
            if (methodCache.TryGetValue(key, out found)) return found;
            for (var t = type; t != null && t != typeof(Object) && found == null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    int n = m.GetParameters().Length;
                    if (m.Name == name && !m.IsGenericMethodDefinition && n == argc) { found = m; break; }
                }
            methodCache[key] = found;
            return found;
        }

        static Msgs MsgsOf(Type t)
        {
            Msgs m;
            if (msgCache.TryGetValue(t, out m)) return m;
            m = new Msgs
            {
                awake = FindMethod(t, "Awake", 0), onEnable = FindMethod(t, "OnEnable", 0), start = FindMethod(t, "Start", 0),
                update = FindMethod(t, "Update", 0), fixedUpdate = FindMethod(t, "FixedUpdate", 0), lateUpdate = FindMethod(t, "LateUpdate", 0),
                onDisable = FindMethod(t, "OnDisable", 0), onDestroy = FindMethod(t, "OnDestroy", 0)
            };
            msgCache[t] = m;
            return m;
        }

        // Calls a message; one returning IEnumerator runs as a coroutine; exceptions are logged, as the engine does.
        static void Call(Component c, MethodInfo m, object[] args = null)
        {
            if (m == null) return;
            try
            {
                var r = m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
                if (r is IEnumerator e && c is MonoBehaviour mb && !mb.destroyed && mb.go.activeInHierarchy) mb.StartCoroutine(e);
            }
            catch (Exception ex) { Debug.LogException(ex); }
        }

        // SendMessage: a method with the name taking the value (or nothing).
        internal static bool SendTo(Component c, string name, object value)
        {
            var m1 = FindMethod(c.GetType(), name, 1);
            var m0 = FindMethod(c.GetType(), name, 0);
            if (m1 != null)
            {
                var pt = m1.GetParameters()[0].ParameterType;
                if (value != null ? pt.IsInstanceOfType(value) : m0 == null)
                {
                    Call(c, m1, new[] { value ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) });
                    return true;
                }
            }
            if (m0 == null) return false;
            Call(c, m0);
            return true;
        }

        static void Broadcast(string name, object arg)
        {
            foreach (var c in comps.ToArray())
            {
                if (c.destroyed || !c.go.activeInHierarchy) continue;
                var m = FindMethod(c.GetType(), name, arg == null ? 0 : 1);
                Call(c, m, arg == null ? null : new[] { arg });
            }
        }

        // -- lifecycle --
        internal static void NewObject(GameObject g)
        {
            g.sceneData = buildTarget ?? activeScene;
            objects.Add(g);
        }

        internal static void AttachNew(GameObject g, Component c, bool wake)
        {
            c.go = g;
            c.msgs = MsgsOf(c.GetType());
            if (c is Transform t) { g.tr = t; g.comps.Insert(0, c); c.awoken = c.started = true; }
            else g.comps.Add(c);
            comps.Add(c);
            if (wake) AttachDone(c);
        }

        internal static void AttachDone(Component c)
        {
            if (!c.destroyed && c.go.activeInHierarchy && !(c is Transform)) Wake(c);
        }

        static bool IsEnabled(Component c) { return !(c is Behaviour b) || b.enabledFlag; }
        static bool IsLive(Component c) { return !c.destroyed && IsEnabled(c) && c.go.activeInHierarchy; }

        static void Wake(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                Call(c, c.msgs.awake);
                if (c.destroyed || !c.go.activeInHierarchy) return;
            }
            if (IsEnabled(c) && !c.enabledState) { c.enabledState = true; Call(c, c.msgs.onEnable); }
            if (!c.started && !c.startQueued) { c.startQueued = true; startQueue.Add(c); }
        }

        static void Disable(Component c)
        {
            if (!c.enabledState) return;
            c.enabledState = false;
            Call(c, c.msgs.onDisable);
        }

        static void Collect(GameObject g, List<GameObject> list, bool activeOnly)
        {
            list.Add(g);
            foreach (var k in g.tr.kids) if (!activeOnly || k.go.activeFlag) Collect(k.go, list, activeOnly);
        }

        // g's activeInHierarchy turned to `active`: Awake/OnEnable or OnDisable (and coroutines stopped) down the hierarchy.
        internal static void ActivationChanged(GameObject g, bool active)
        {
            var list = new List<GameObject>();
            Collect(g, list, true);
            foreach (var o in list)
                foreach (var c in o.comps.ToArray())
                {
                    if (c.destroyed || c.go != o || c is Transform) continue;
                    if (active) { if (!o.activeInHierarchy) break; Wake(c); }
                    else { Disable(c); StopRoutines(c); }
                }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.destroyed || b.go == null || !b.go.activeInHierarchy) return;
            if (b.enabledFlag) Wake(b); else Disable(b);
        }

        static void RunStarts()
        {
            var keep = new List<Component>();
            for (int i = 0; i < startQueue.Count; i++)
            {
                var c = startQueue[i];
                if (c.destroyed) continue;
                if (!IsLive(c)) { keep.Add(c); continue; }
                c.started = true;
                c.startQueued = false;
                Call(c, c.msgs.start);
            }
            startQueue.Clear();
            startQueue.AddRange(keep);
        }

        static void RunPass(Func<Msgs, MethodInfo> pick)
        {
            int n = comps.Count;
            for (int i = 0; i < n; i++)
            {
                var c = comps[i];
                var m = pick(c.msgs);
                if (m != null && c.started && IsLive(c)) Call(c, m);
            }
        }

        // -- coroutines --
        internal enum Wait { None, Frame, Seconds, Fixed, EndOfFrame, Child, Async }

        // Runs the coroutine to its next yield and records what it waits for.
        internal static void Advance(Coroutine co)
        {
            if (co.done) return;
            if (co.owner.destroyed || !co.owner.go.activeInHierarchy) { co.done = true; return; }
            co.wait = Wait.None;
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception ex) { Debug.LogException(ex); more = false; }
            if (co.done) return;  // stopped from inside itself
            if (!more) { Finish(co); return; }
            object y = co.routine.Current;
            co.frame = Time.frameCount;
            co.tick = tick;
            co.waitObj = null;
            if (y is WaitForSeconds ws) { co.wait = Wait.Seconds; co.until = time + ws.seconds; }
            else if (y is WaitForFixedUpdate) co.wait = Wait.Fixed;
            else if (y is WaitForEndOfFrame) co.wait = Wait.EndOfFrame;
            else if (y is AsyncOperation op) { co.wait = Wait.Async; co.waitObj = op; }
            else if (y is Coroutine other)
            {
                if (other.done) co.wait = Wait.Frame;
                else { co.wait = Wait.Child; co.waitObj = other; other.waiters.Add(co); }
            }
            else if (y is IEnumerator nested)
            {
                // A nested routine runs at once (its first step this frame); this one goes on when it ends.
                var child = new Coroutine(co.owner, nested);
                routines.Add(child);
                co.wait = Wait.Child;
                co.waitObj = child;
                child.waiters.Add(co);
                Advance(child);
            }
            else co.wait = Wait.Frame;  // null, numbers, anything else: next frame
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            var ws = co.waiters.ToArray();
            co.waiters.Clear();
            foreach (var w in ws) if (!w.done && w.wait == Wait.Child && w.waitObj == co) Advance(w);
        }

        // A stopped coroutine ends without resuming those that wait for it, as in the engine.
        internal static void Stop(Coroutine co) { co.done = true; co.waiters.Clear(); }

        internal static void StopRoutines(Component c)
        {
            if (!(c is MonoBehaviour)) return;
            foreach (var co in routines) if (co.owner == (object)c && !co.done) Stop(co);
        }

        // Resumes, in start order, the coroutines whose wait ends in this phase (those that began waiting during it wait on).
        static void Resume(Wait phase)
        {
            int now = ++tick;
            int n = routines.Count;
            for (int i = 0; i < n; i++)
            {
                var co = routines[i];
                if (co.done || co.tick >= now) continue;
                bool next = co.frame < Time.frameCount, go;
                switch (co.wait)
                {
                    case Wait.Fixed: go = phase == Wait.Fixed; break;
                    case Wait.EndOfFrame: go = phase == Wait.EndOfFrame; break;
                    case Wait.Frame: go = phase == Wait.Frame && next; break;
                    case Wait.Seconds: go = phase == Wait.Frame && next && time >= co.until; break;
                    case Wait.Async: go = (phase == Wait.Frame || phase == Wait.Async) && ((AsyncOperation)co.waitObj).done; break;
                    default: go = false; break;
                }
                if (go) Advance(co);
            }
        }

        // -- destroy --
        internal static void QueueDestroy(Object obj, float t)
        {
            if (Object.Dead(obj)) return;
            destroyQueue.Add(new KeyValuePair<Object, double>(obj, time + t));
        }

        static bool RunDestroys()
        {
            var due = destroyQueue.FindAll(kv => kv.Value <= time);
            if (due.Count == 0) return false;
            destroyQueue.RemoveAll(kv => kv.Value <= time);
            foreach (var kv in due) DestroyNow(kv.Key);
            return true;
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.Dead(obj)) return;
            if (obj is GameObject g)
            {
                if (g.tr.root.go.isAsset) { Debug.LogError("Destroying assets is not permitted"); return; }
                var list = new List<GameObject>();
                Collect(g, list, false);
                foreach (var o in list)
                    if (o.activeInHierarchy) foreach (var c in o.comps.ToArray()) Disable(c);
                foreach (var o in list) foreach (var c in o.comps) StopRoutines(c);
                foreach (var o in list) foreach (var c in o.comps.ToArray()) if (c.awoken && !(c is Transform)) Call(c, c.msgs.onDestroy);
                if (g.tr.par != null) g.tr.par.kids.Remove(g.tr);
                foreach (var o in list) { o.destroyed = true; foreach (var c in o.comps) c.destroyed = true; }
            }
            else if (obj is Component c)
            {
                if (c is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
                Disable(c);
                StopRoutines(c);
                if (c.awoken) Call(c, c.msgs.onDestroy);
                c.go.comps.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        // -- scenes --
        internal static AsyncOperation QueueLoad(string name, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            if (mode == LoadSceneMode.Additive && builders.ContainsKey(name))
            {
                var s = new SceneData(name);
                scenes.Add(s);
                additive[op] = s;
            }
            loads.Add(new KeyValuePair<string, AsyncOperation>(name, op));
            return op;
        }

        static bool RunLoads()
        {
            if (loads.Count == 0) return false;
            var todo = loads.ToArray();
            loads.Clear();
            foreach (var kv in todo)
            {
                Action build;
                var op = kv.Value;
                if (!builders.TryGetValue(kv.Key, out build))
                {
                    Debug.LogError("Scene '" + kv.Key + "' couldn't be loaded because it has not been added to the build settings");
                    op.done = true;
                    continue;
                }
                SceneData s;
                if (additive.TryGetValue(op, out s)) additive.Remove(op);
                else
                {
                    foreach (var g in objects.ToArray())
                        if (!g.destroyed && g.tr.par == null && !g.isAsset && g.sceneData != ddolScene) DestroyNow(g);
                    scenes.Clear();
                    s = new SceneData(kv.Key);
                    scenes.Add(s);
                    activeScene = s;
                }
                buildTarget = s;
                try { build(); }
                catch (Exception ex) { Debug.LogException(ex); }
                finally { buildTarget = null; }
                s.loaded = true;
                op.done = true;
            }
            return true;
        }

        // -- Instantiate: clone the hierarchy, copy fields, point references inside the clone at the clones --
        internal static Object Clone(Object original, Transform parent, bool worldStays, bool setPose, Vector3 pos, Quaternion rot)
        {
            if (Object.Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                var copy = (Object)Create(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var srcList = new List<GameObject>();
            Collect(src, srcList, false);
            var pairs = new List<KeyValuePair<Component, Component>>();
            foreach (var g in srcList)
            {
                var n = new GameObject(g == src ? g.name + "(Clone)" : g.name, true) { layer = g.layer, tag = g.tag };
                n.activeFlag = g != src && g.activeFlag;
                map[g] = n;
                foreach (var c in g.comps)
                {
                    var nc = (Component)Create(c.GetType());
                    nc.go = n;
                    nc.msgs = c.msgs;
                    if (nc is Transform nt) { n.tr = nt; nc.awoken = nc.started = true; }
                    n.comps.Add(nc);
                    map[c] = nc;
                    pairs.Add(new KeyValuePair<Component, Component>(c, nc));
                }
            }
            foreach (var kv in pairs)
            {
                var c = kv.Key; var nc = kv.Value;
                if (c is Transform t)
                {
                    var nt = (Transform)nc;
                    nt.lp = t.lp; nt.lr = t.lr; nt.ls = t.ls;
                    if (t is RectTransform rt) ((RectTransform)nt).sizeDelta = rt.sizeDelta;
                    if (c.go != src) { nt.par = (Transform)map[t.par]; nt.par.kids.Add(nt); }
                }
                else
                {
                    if (c is Behaviour b) ((Behaviour)nc).enabledFlag = b.enabledFlag;
                    CopyFields(c, nc, map);
                }
            }

            var root = (GameObject)map[src];
            var rtr = root.tr;
            if (parent != null)
            {
                root.sceneData = parent.root.go.sceneData;
                rtr.par = parent;
                parent.kids.Add(rtr);
                if (worldStays && !setPose) { rtr.position = src.tr.position; rtr.rotation = src.tr.rotation; }
            }
            else
            {
                root.sceneData = buildTarget ?? activeScene;
                rtr.lp = src.tr.position; rtr.lr = src.tr.rotation;
            }
            if (setPose) { rtr.position = pos; rtr.rotation = rot; }

            foreach (var g in srcList) objects.Add((GameObject)map[g]);
            foreach (var kv in pairs) comps.Add(kv.Value);
            root.activeFlag = src.isAsset ? src.assetActive : src.activeFlag;
            if (root.activeInHierarchy) ActivationChanged(root, true);
            return (Object)map[original];
        }

        internal static object Create(Type t)
        {
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, bool> plainCache = new Dictionary<Type, bool>();

        static bool IsCore(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(RectTransform);
        }

        // Instance fields of the type and its bases (the engine's own bookkeeping in Object/Component/... excepted).
        static FieldInfo[] FieldsOf(Type type)
        {
            FieldInfo[] fs;
            if (fieldCache.TryGetValue(type, out fs)) return fs;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && !IsCore(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized) list.Add(f);
            return fieldCache[type] = list.ToArray();
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in FieldsOf(src.GetType()))
            {
                object v;
                if (Convert(f.GetValue(src), map, out v)) f.SetValue(dst, v);
            }
        }

        static bool IsPlain(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (!t.IsValueType) return false;
            bool r;
            if (plainCache.TryGetValue(t, out r)) return r;
            plainCache[t] = true;
            r = true;
            foreach (var f in FieldsOf(t)) if (!IsPlain(f.FieldType)) r = false;
            return plainCache[t] = r;
        }

        // Plain classes copied member by member: [Serializable] ones outside the base library, and the engine stand-in's own data classes.
        static bool IsDeepClass(Type t)
        {
            if (t.Assembly == typeof(object).Assembly || typeof(Delegate).IsAssignableFrom(t) || typeof(YieldInstruction).IsAssignableFrom(t) || typeof(CustomYieldInstruction).IsAssignableFrom(t)) return false;
            var ns = t.Namespace ?? "";
            return t.IsDefined(typeof(SerializableAttribute), false) || ns.StartsWith("UnityEngine") || ns.StartsWith("TMPro");
        }

        // The clone's value for a field value; false: leave the field as the constructor made it.
        static bool Convert(object v, Dictionary<object, object> map, out object result)
        {
            result = v;
            if (v == null) return true;
            var t = v.GetType();
            if (IsPlain(t)) return true;
            object done;
            if (map.TryGetValue(v, out done)) { result = done; return true; }
            if (v is Object) return true;  // outside the cloned hierarchy: same reference
            if (v is Delegate) return false;
            if (t.IsArray)
            {
                var a = (Array)v;
                var na = (Array)a.Clone();
                map[v] = na;
                result = na;
                if (IsPlain(t.GetElementType())) return true;
                var idx = new int[a.Rank];
                for (int i = 0; i < a.Length; i++)
                {
                    for (int d = a.Rank - 1, r = i; d >= 0; d--) { int len = a.GetLength(d); idx[d] = r % len; r /= len; }
                    object e;
                    if (Convert(a.GetValue(idx), map, out e)) na.SetValue(e, idx);
                }
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)v;
                var nl = (IList)Activator.CreateInstance(t, l.Count);
                map[v] = nl;
                result = nl;
                foreach (var e in l) { object ne; nl.Add(Convert(e, map, out ne) ? ne : e); }
                return true;
            }
            if (t.IsValueType || IsDeepClass(t))
            {
                var n = t.IsValueType ? v : Create(t);  // v is already a boxed copy for structs
                if (!t.IsValueType) map[v] = n;
                CopyFields(v, n, map);
                result = n;
                return true;
            }
            return false;
        }
    }
}
