// Stand-in for the engine's player loop: the host side that the player (player/) and the tests drive.
// Not part of the engine's API; src never calls it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>Fixed frame time; Time.deltaTime and Time.unscaledDeltaTime (times timeScale for deltaTime).</summary>
        public static float FrameTime = 1f / 60f;

        static string dataPath;
        static TextWriter playerLog;
        /// <summary>Folder behind Application.persistentDataPath, the PlayerPrefs file and Player.log; setting it (a start) writes Player.log anew.</summary>
        public static string DataPath
        {
            get
            {
                if (dataPath == null) dataPath = Path.Combine(Path.GetTempPath(), "game-data");
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            set
            {
                dataPath = value;
                PlayerPrefs.Forget();
                playerLog?.Dispose();
                var file = new FileStream(Path.Combine(DataPath, "Player.log"), FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                playerLog = new StreamWriter(file) { AutoFlush = true };
            }
        }

        /// <summary>A Debug line into Player.log, as the engine writes its player log.</summary>
        internal static void WritePlayerLog(string line) { playerLog?.WriteLine(line); }

        /// <summary>Name of the scene loaded last.</summary>
        public static string CurrentScene { get; private set; }

        /// <summary>Frames run since the start.</summary>
        public static int FrameCount { get; private set; }

        /// <summary>Raised once a frame after the Update messages and before LateUpdate, with the frame time; the tween stand-in runs on it.</summary>
        public static event Action<float> FrameTick;

        /// <summary>Raised when the game calls Application.Quit.</summary>
        public static event Action QuitRequested;

        /// <summary>Every Debug line and every exception thrown by a message, invoke or coroutine.</summary>
        public static readonly List<string> Log = new List<string>();
        public static readonly List<Exception> Exceptions = new List<Exception>();
        /// <summary>Debug.Log lines also go to standard error when set (warnings and errors always do).</summary>
        public static bool Verbose;
        /// <summary>URLs given to Application.OpenURL.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();
        public static NetworkReachability InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pending = new List<MonoBehaviour>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly List<KeyValuePair<Object, float>> delayedDestroy = new List<KeyValuePair<Object, float>>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static string pendingScene;
        static int scopeDepth;
        static bool endPhase;
        [ThreadStatic] internal static GameObject constructing;
        internal static Touch[] nextTouches = new Touch[0];
        internal static readonly HashSet<KeyCode> nextKeys = new HashSet<KeyCode>();

        internal class Invocation { public MonoBehaviour target; public string method; public float at, repeat; }

        /// <summary>
        /// A scene builder that creates the scene's objects with new GameObject / AddComponent and wires their fields;
        /// run by SceneManager.LoadScene at the end of the frame. While it runs, Awake and OnEnable are held back
        /// (as the engine deserialises a scene before waking it); after it returns they are sent in creation order,
        /// and Start comes before each behaviour's first Update.
        /// </summary>
        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        /// <summary>
        /// A prefab for Resources.Load(path) and for the builders' prefab fields. Built once, on first use, with
        /// messages held back; the tree it returns becomes an asset: never woken, updated, found by Find or destroyed
        /// by a scene load. Instantiate of it makes a live deep copy that is woken at once.
        /// </summary>
        public static void RegisterPrefab(string path, Func<GameObject> build) { prefabBuilders[path] = build; prefabs.Remove(path); }

        /// <summary>The registered prefab for the path (built on first use), or null.</summary>
        public static GameObject Prefab(string path)
        {
            if (prefabs.TryGetValue(path, out GameObject p)) return p;
            if (!prefabBuilders.TryGetValue(path, out Func<GameObject> build)) return null;
            scopeDepth++;
            try
            {
                p = build();
                foreach (GameObject g in Subtree(p)) g.isAsset = true;
                objects.RemoveAll(g => g.isAsset);
                behaviours.RemoveAll(b => b.go.isAsset);
                pending.RemoveAll(b => b.go.isAsset);
                prefabs[path] = p;
            }
            finally { EndScope(); }
            return p;
        }


        /// <summary>Loads a scene now (the boot scene), destroying every object not kept by DontDestroyOnLoad.</summary>
        public static void LoadSceneNow(string name)
        {
            if (!scenes.TryGetValue(name, out Action build)) throw new ArgumentException("No scene registered: " + name);
            pendingScene = null;
            foreach (GameObject g in objects.ToList())
                if (!g.destroyed && ReferenceEquals(g.tf.parentTf, null) && !g.kept) DestroyNow(g);
            CurrentScene = name;
            scopeDepth++;
            try { build(); }
            finally { EndScope(); }
        }

        internal static void RequestScene(string name)
        {
            if (scenes.ContainsKey(name)) pendingScene = name;
            else Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
        }

        /// <summary>Runs one frame: pending Awake/OnEnable/Start, Update, invokes, coroutines, FrameTick, LateUpdate, destroys, then a pending scene load.</summary>
        public static void Frame()
        {
            FrameCount++;
            // Every frame lasts exactly FrameTime, unlike Unity, where deltaTime follows the real
            // time the frame took; realtimeSinceStartup here also only adds FrameTime instead of
            // reading a clock.
            Time.unscaledDeltaTime = FrameTime;
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.unscaledTime += FrameTime;
            Time.realtimeSinceStartup += FrameTime;
            Input.touches = nextTouches;
            Input.keys = new HashSet<KeyCode>(nextKeys);
            nextTouches = new Touch[0];
            nextKeys.Clear();

            foreach (var d in delayedDestroy.Where(d => d.Value <= Time.time).ToList())
            {
                delayedDestroy.Remove(d);
                ScheduleDestroy(d.Key, 0f);
            }
            for (int pass = 0; pass < 10; pass++)
            {
                var starting = behaviours.Where(b => b.live && !b.started && !b.destroyed).ToList();
                if (starting.Count == 0) break;
                foreach (MonoBehaviour b in starting)
                {
                    if (!b.live || b.started || b.destroyed) continue;
                    b.started = true;
                    if (Send(b, "Start") is IEnumerator e) StartCoroutine(b, e);
                }
            }
            // Only Update and LateUpdate are sent each frame; FixedUpdate is never sent here,
            // unlike Unity, which calls it on its fixed timestep before Update.
            RunMessage("Update");
            foreach (Invocation i in invokes.Where(i => i.at <= Time.time).ToList())
            {
                if (!invokes.Contains(i)) continue;
                if (i.target.destroyed) { invokes.Remove(i); continue; }
                if (i.repeat > 0f) i.at += i.repeat; else invokes.Remove(i);
                MethodInfo m = Find(i.target.GetType(), i.method, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + i.target.GetType().Name + "." + i.method + " couldn't be called.");
                else Call(m, i.target, null);
            }
            StepCoroutines();
            // Bodies step once per frame with the scaled frame time, after Update, invokes and
            // coroutines, whereas Unity steps physics on its fixed timestep before Update.
            foreach (Rigidbody2D rb in bodies.ToList()) rb.Step(Time.deltaTime);
            FrameTick?.Invoke(Time.deltaTime);
            RunMessage("LateUpdate");
            endPhase = true;
            try { StepCoroutines(); }
            finally { endPhase = false; }
            ProcessDestroys();
            if (pendingScene != null) LoadSceneNow(pendingScene);
        }

        /// <summary>Runs frames for the given seconds of game time.</summary>
        public static void RunSeconds(float seconds)
        {
            int n = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
            for (int i = 0; i < n; i++) Frame();
        }

        /// <summary>The touches Input.touches returns for the next frame.</summary>
        public static void SetTouches(params Touch[] touches) { nextTouches = touches ?? new Touch[0]; }

        /// <summary>The key is pressed and released in the next frame: GetKeyUp is true for it then.</summary>
        public static void PressKey(KeyCode key) { nextKeys.Add(key); }

        /// <summary>Sends OnApplicationPause(paused) to every active behaviour.</summary>
        public static void SetPaused(bool paused)
        {
            foreach (MonoBehaviour b in behaviours.ToList())
                if (b.live && !b.destroyed) Send(b, "OnApplicationPause", paused);
        }

        /// <summary>Sends OnApplicationQuit to every behaviour, saves PlayerPrefs.</summary>
        public static void Quit()
        {
            // OnApplicationQuit goes out only through this call; raising QuitRequested does not
            // send it, and neither does anything else in the frame loop.
            foreach (MonoBehaviour b in behaviours.ToList())
                if (b.awoken && !b.destroyed) Send(b, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        internal static void RaiseQuit() { QuitRequested?.Invoke(); }

        /// <summary>Every live object in the loaded scenes and the kept ones (not prefabs).</summary>
        public static IEnumerable<GameObject> AllObjects { get { return objects.Where(g => !g.destroyed && !g.isAsset).ToList(); } }

        /// <summary>Destroys everything, forgets scenes, prefabs and prefs in memory and the static engine state, so that a test starts anew.</summary>
        public static void Reset()
        {
            DG.Tweening.TweenHost.Reset();
            GoogleMobileAds.Api.RewardBasedVideoAd.Forget();
            GooglePlayGames.PlayGamesPlatform.Forget();
            TheNextFlow.UnityPlugins.MobileNativePopups.Forget();
            UnityEngine.Purchasing.StoreStandIn.Paying = false;
            Firebase.Analytics.FirebaseAnalytics.Logged.Clear();
            MoreMountains.NiceVibrations.MMVibrationManager.Felt.Clear();
            NativeShare.LastShared = null;
            AudioSource.Played.Clear();
            foreach (GameObject g in objects.Concat(prefabs.Values.SelectMany(Subtree)))
            {
                g.destroyed = true;
                foreach (Component c in g.components) c.destroyed = true;
            }
            objects.Clear(); behaviours.Clear(); pending.Clear(); toDestroy.Clear(); delayedDestroy.Clear();
            invokes.Clear(); coroutines.Clear(); bodies.Clear(); scenes.Clear(); prefabBuilders.Clear(); prefabs.Clear();
            Log.Clear(); Exceptions.Clear(); OpenedUrls.Clear();
            playerLog?.Dispose(); playerLog = null;
            FrameTick = null; QuitRequested = null;
            pendingScene = null; CurrentScene = null; FrameCount = 0; scopeDepth = 0; endPhase = false;
            nextTouches = new Touch[0]; nextKeys.Clear();
            Input.touches = new Touch[0]; Input.keys = new HashSet<KeyCode>();
            Time.time = Time.unscaledTime = Time.realtimeSinceStartup = Time.deltaTime = Time.unscaledDeltaTime = 0f;
            Time.timeScale = 1f;
            Application.targetFrameRate = -1;
            InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            PlayerPrefs.Forget();
            Resources.Forget();
        }

        // ---- objects and messages ----

        internal static void Register(GameObject g) { objects.Add(g); }

        internal static Component NewComponent(GameObject g, Type type)
        {
            GameObject prev = constructing;
            constructing = g;
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            finally { constructing = prev; }
            c.go = g;
            if (c is Transform t && !ReferenceEquals(g.tf, null))
            {
                g.components[0] = t;
                g.tf.destroyed = true;
            }
            else if (c is Transform) g.components.Insert(0, c);
            else g.components.Add(c);
            if (c is MonoBehaviour mb)
            {
                behaviours.Add(mb);
                if (scopeDepth > 0) { mb.held = true; pending.Add(mb); }
            }
            if (c is Rigidbody2D rb) bodies.Add(rb);
            return c;
        }

        internal static void MakeRect(GameObject g)
        {
            Transform old = g.tf;
            var rt = (RectTransform)NewComponent(g, typeof(RectTransform));
            rt.localPos = old.localPos; rt.localRot = old.localRot; rt.localScl = old.localScl;
            int index = ReferenceEquals(old.parentTf, null) ? -1 : old.parentTf.children.IndexOf(old);
            Transform p = old.parentTf;
            old.Attach(null, -1);
            rt.Attach(p, index);
            foreach (Transform c in old.children.ToList()) c.parentTf = rt;
            rt.children.AddRange(old.children);
            old.children.Clear();
            g.tf = rt;
        }

        static void EndScope()
        {
            if (--scopeDepth > 0) return;
            var list = pending.ToList();
            pending.Clear();
            foreach (MonoBehaviour b in list) b.held = false;
            foreach (MonoBehaviour b in list) Sync(b);
        }

        internal static void Wake(MonoBehaviour mb) { Sync(mb); }

        /// <summary>Sends Awake, OnEnable and OnDisable as the behaviour's activity requires.</summary>
        internal static void Sync(MonoBehaviour mb)
        {
            if (mb.held || mb.destroyed || mb.go.isAsset) return;
            bool active = mb.go.activeInHierarchy;
            if (active && !mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
                if (mb.destroyed) return;
                active = mb.go.activeInHierarchy;
            }
            bool shouldLive = active && mb.isEnabled && mb.awoken;
            if (shouldLive && !mb.live) { mb.live = true; Send(mb, "OnEnable"); }
            else if (!shouldLive && mb.live) { mb.live = false; Send(mb, "OnDisable"); }
            if (!active) foreach (Coroutine c in coroutines) if (c.owner == mb) c.done = true;
        }

        internal static void SyncTree(GameObject g)
        {
            foreach (GameObject x in Subtree(g))
                foreach (MonoBehaviour mb in x.components.OfType<MonoBehaviour>().ToList()) Sync(mb);
        }

        internal static List<GameObject> Subtree(GameObject g)
        {
            var list = new List<GameObject>();
            void Walk(Transform t)
            {
                if (t.destroyed) return;
                list.Add(t.gameObject);
                foreach (Transform c in t.children.ToList()) Walk(c);
            }
            Walk(g.tf);
            return list;
        }

        internal static MethodInfo Find(Type type, string name, int args)
        {
            var key = (type, name, args);
            if (methods.TryGetValue(key, out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args && !x.IsGenericMethodDefinition);
            return methods[key] = m;
        }

        internal static object Send(MonoBehaviour mb, string name, params object[] args)
        {
            MethodInfo m = Find(mb.GetType(), name, args.Length);
            return m == null ? null : Call(m, mb, args.Length == 0 ? null : args);
        }

        static object Call(MethodInfo m, object target, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Report(e.InnerException ?? e); }
            return null;
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        static void RunMessage(string name)
        {
            foreach (MonoBehaviour b in behaviours.ToList())
                if (b.live && b.started && !b.destroyed && b.go.activeInHierarchy) Send(b, name);
        }

        // ---- invokes and coroutines ----

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
        {
            invokes.Add(new Invocation { target = target, method = method, at = Time.time + time, repeat = repeat });
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, root = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                if (co.stack.Count == 0) { co.done = true; break; }
                IEnumerator e = co.stack.Peek();
                bool moved;
                try { moved = e.MoveNext(); }
                catch (Exception ex) { Report(ex); co.done = true; break; }
                if (!moved) { co.stack.Pop(); continue; }
                object y = e.Current;
                if (y is IEnumerator inner && !(y is CustomYieldInstruction)) { co.stack.Push(inner); continue; }
                co.wait = y;
                co.yieldFrame = FrameCount;
                co.yieldedAtEnd = endPhase;
                if (y is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                break;
            }
            if (co.done) coroutines.Remove(co);
        }

        static bool Ready(Coroutine co)
        {
            object y = co.wait;
            if (y is WaitForEndOfFrame) return endPhase && !(co.yieldedAtEnd && co.yieldFrame == FrameCount);
            if (endPhase) return false;
            if (y is WaitForSeconds) return Time.time >= co.resumeAt - 1e-5f && co.yieldFrame != FrameCount;
            if (y is Coroutine c) return c.done;
            if (y is CustomYieldInstruction cy) return !cy.keepWaiting;
            return co.yieldFrame != FrameCount;
        }

        static void StepCoroutines()
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.owner.destroyed) co.done = true;
                if (co.done) { coroutines.Remove(co); continue; }
                bool ready;
                try { ready = Ready(co); }
                catch (Exception ex) { Report(ex); co.done = true; coroutines.Remove(co); continue; }
                if (ready) Step(co);
            }
        }

        // ---- destroy ----

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (Object.IsNull(obj) || obj.pendingDestroy) return;
            if ((obj as GameObject ?? (obj as Component)?.gameObject)?.isAsset == true)
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return;
            }
            if (t > 0f) { delayedDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); return; }
            obj.pendingDestroy = true;
            toDestroy.Add(obj);
        }

        static void ProcessDestroys()
        {
            for (int guard = 0; guard < 100 && toDestroy.Count > 0; guard++)
            {
                var list = toDestroy.ToList();
                toDestroy.Clear();
                foreach (Object o in list)
                {
                    if (o is GameObject g) DestroyNow(g);
                    else if (o is Component c) DestroyComponent(c);
                    else o.destroyed = true;
                }
            }
        }

        static void DestroyNow(GameObject g)
        {
            if (g.destroyed) return;
            var tree = Subtree(g);
            var mbs = tree.SelectMany(x => x.components.OfType<MonoBehaviour>()).Where(b => !b.destroyed).ToList();
            foreach (MonoBehaviour b in mbs) if (b.live) { b.live = false; Send(b, "OnDisable"); }
            foreach (MonoBehaviour b in mbs) if (b.awoken) Send(b, "OnDestroy");
            foreach (GameObject x in tree)
            {
                x.destroyed = true;
                foreach (Component c in x.components) Forget(c);
            }
            g.tf.Attach(null, -1);
            objects.RemoveAll(x => x.destroyed);
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed || c is Transform) return;
            if (c is MonoBehaviour b)
            {
                if (b.live) { b.live = false; Send(b, "OnDisable"); }
                if (b.awoken) Send(b, "OnDestroy");
            }
            Forget(c);
            c.go.components.Remove(c);
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour b)
            {
                behaviours.Remove(b);
                invokes.RemoveAll(i => i.target == b);
                foreach (Coroutine co in coroutines) if (co.owner == b) co.done = true;
            }
            if (c is Rigidbody2D rb) bodies.Remove(rb);
        }

        // ---- instantiate ----

        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                var copy = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
                CopyFields(original, copy, original.GetType(), typeof(Object), new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            scopeDepth++;
            GameObject root;
            try
            {
                root = Shell(src, null, map, pairs);
                root.name = src.name + "(Clone)";
                foreach (var p in pairs) CopyComponent(p.Key, p.Value, map);
                Vector3 wp = pos ?? src.tf.position;
                Quaternion wr = rot ?? src.tf.rotation;
                if (parent != null && !worldStays)
                {
                    root.tf.Attach(parent, -1);
                }
                else
                {
                    root.tf.Attach(parent, -1);
                    root.tf.position = wp;
                    root.tf.rotation = wr;
                }
            }
            finally { EndScope(); }
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject Shell(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var g = new GameObject(src.name, src.tf is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            g.tag = src.tag; g.layer = src.layer; g.selfActive = src.selfActive;
            map[src] = g;
            map[src.tf] = g.tf;
            g.tf.localPos = src.tf.localPos; g.tf.localRot = src.tf.localRot; g.tf.localScl = src.tf.localScl;
            if (src.tf is RectTransform sr)
            {
                var dr = (RectTransform)g.tf;
                dr.sizeDelta = sr.sizeDelta; dr.pivot = sr.pivot; dr.anchorMin = sr.anchorMin; dr.anchorMax = sr.anchorMax;
            }
            if (parent != null) g.tf.Attach(parent, -1);
            foreach (Component c in src.components.ToList())
            {
                if (c is Transform || c.destroyed) continue;
                Component copy = NewComponent(g, c.GetType());
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in src.tf.children.ToList())
                if (!child.destroyed) Shell(child.gameObject, g.tf, map, pairs);
            return g;
        }

        static void CopyComponent(Component from, Component to, Dictionary<object, object> map)
        {
            if (from is Behaviour fb) ((Behaviour)to).isEnabled = fb.isEnabled;
            CopyFields(from, to, from.GetType(), null, map);
        }

        static bool IsEngineBase(Type t)
        {
            return t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object)
                || t == typeof(Transform) || t == typeof(RectTransform);
        }

        /// <summary>
        /// Every instance field of the game's classes is copied, private and non-serialized ones
        /// included, and delegates are re-targeted; Unity's Instantiate copies only serialized
        /// fields and leaves the rest at their initial values.
        /// </summary>
        static void CopyFields(object from, object to, Type type, Type stop, Dictionary<object, object> map)
        {
            for (Type t = type; t != null && t != typeof(object) && t != stop && !IsEngineBase(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = CopyValue(f.GetValue(from), map, out bool keep);
                    if (!keep) f.SetValue(to, v);
                }
        }

        /// <summary>The value for the copy: objects inside the copied tree mapped to their copies, arrays and lists and
        /// the game's serializable classes and the engine's own (UnityEvent, ...) copied; other library objects (dictionaries, ...) keep the new component's own value.</summary>
        static object CopyValue(object v, Dictionary<object, object> map, out bool keep)
        {
            keep = false;
            if (v == null) return null;
            if (map.TryGetValue(v, out object mapped)) return mapped;
            Type t = v.GetType();
            if (v is Object || v is string || t.IsValueType || v is Type) return v;
            if (v is Delegate d)
            {
                Delegate result = null;
                foreach (Delegate part in d.GetInvocationList())
                    result = Delegate.Combine(result, part.Target != null && map.TryGetValue(part.Target, out object nt)
                        ? Delegate.CreateDelegate(part.GetType(), nt, part.Method) : part);
                return result;
            }
            if (v is Array a)
            {
                var copy = (Array)a.Clone();
                map[v] = copy;
                if (!t.GetElementType().IsValueType)
                {
                    int[] idx = new int[a.Rank];
                    foreach (object _ in EnumerateIndices(a, idx))
                        copy.SetValue(CopyValue(a.GetValue(idx), map, out bool k) ?? (k ? a.GetValue(idx) : null), idx);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) || v is ArrayList)
            {
                var src = (IList)v;
                var copy = (IList)Activator.CreateInstance(t);
                map[v] = copy;
                foreach (object item in src) copy.Add(CopyValue(item, map, out bool k) ?? (k ? item : null));
                return copy;
            }
            string ns = t.Namespace ?? "";
            if ((t.IsSerializable || ns.StartsWith("UnityEngine")) && !ns.StartsWith("System"))
            {
                object copy = RuntimeHelpers.GetUninitializedObject(t);
                map[v] = copy;
                CopyFields(v, copy, t, null, map);
                return copy;
            }
            keep = true;
            return null;
        }

        static IEnumerable<object> EnumerateIndices(Array a, int[] idx)
        {
            if (a.Length == 0) yield break;
            for (int i = 0; i < a.Rank; i++) idx[i] = a.GetLowerBound(i);
            while (true)
            {
                yield return null;
                int r = a.Rank - 1;
                while (r >= 0 && ++idx[r] > a.GetUpperBound(r)) { idx[r] = a.GetLowerBound(r); r--; }
                if (r < 0) yield break;
            }
        }
    }
}
