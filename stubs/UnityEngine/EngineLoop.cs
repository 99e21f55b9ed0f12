// Stand-in for the Unity engine: the frame loop (lifecycle messages, coroutines, Invoke, end-of-frame Destroy) and its public entry points.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// The stand-in's own entry points, which the start (examples/Start) and the tests call; the engine itself has no such class.
    /// <list type="bullet">
    /// <item><see cref="Step"/> runs one frame: scene loads asked for, Start, FixedUpdate, Update, animators, Invoke timers, coroutines,
    /// LateUpdate, end-of-frame coroutines, then the objects that Destroy was called on are destroyed. Frames are paced at ~60 fps
    /// and <see cref="Time"/> advances by the real time between them.</item>
    /// <item><see cref="RunUntil"/> runs paced frames until <c>done()</c> or until <c>maxSeconds</c> of real time have passed; returns <c>done()</c>.</item>
    /// <item><see cref="Reset"/> destroys every object and clears registered scenes, timers, coroutines, Time and the PlayerPrefs cache,
    /// so tests can run one after another in one process.</item>
    /// <item><see cref="DataFolder"/> is the run directory: Application.persistentDataPath (DataFolder/persistent)
    /// and the PlayerPrefs file (DataFolder/PlayerPrefs.json) live under it.
    /// Default: &lt;current directory&gt;/run.</item>
    /// </list>
    /// <item><see cref="TrustedCertificates"/>: certificates the device trusts besides the system's roots (a server of this machine).</item>
    /// Scenes: <see cref="SceneManager.RegisterScene"/> says which objects a scene name creates.
    /// </summary>
    public static class EngineLoop
    {
        static string dataFolder;
        static bool inStep;

        /// <summary>The thread that runs the frames (the first to call Step); 0 before that.</summary>
        internal static int MainThreadId { get; private set; }
        static float fixedTime;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methodCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
            public float rate;
            public bool cancelled;
        }

        /// <summary>The run directory (default &lt;current directory&gt;/run); see the class comment.</summary>
        public static string DataFolder
        {
            get => dataFolder ?? Path.Combine(Directory.GetCurrentDirectory(), "run");
            set
            {
                dataFolder = value;
                PlayerPrefs.ResetCache();
            }
        }

        /// <summary>Certificates that HTTPS requests trust as roots besides the system's (Reset empties it).</summary>
        public static readonly System.Security.Cryptography.X509Certificates.X509Certificate2Collection TrustedCertificates =
            new System.Security.Cryptography.X509Certificates.X509Certificate2Collection();

        /// <summary>Whether the device trusts a server's certificate: one the system trusts, or one that chains to <see cref="TrustedCertificates"/>.</summary>
        public static bool Trusts(System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Net.Security.SslPolicyErrors errors)
        {
            if (errors == System.Net.Security.SslPolicyErrors.None) return true;
            if (errors != System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors || TrustedCertificates.Count == 0) return false;
            using (var custom = new System.Security.Cryptography.X509Certificates.X509Chain())
            {
                custom.ChainPolicy.TrustMode = System.Security.Cryptography.X509Certificates.X509ChainTrustMode.CustomRootTrust;
                custom.ChainPolicy.RevocationMode = System.Security.Cryptography.X509Certificates.X509RevocationMode.NoCheck;
                custom.ChainPolicy.CustomTrustStore.AddRange(TrustedCertificates);
                return custom.Build(new System.Security.Cryptography.X509Certificates.X509Certificate2(certificate));
            }
        }

        /// <summary>Runs one frame (see the class comment).</summary>
        public static void Step()
        {
            if (inStep) throw new InvalidOperationException("EngineLoop.Step was called from inside a frame.");
            inStep = true;
            if (MainThreadId == 0) MainThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
            try
            {
                Time.BeginFrame();
                RunPosted();
                SceneManager.ProcessPendingLoads();
                RunStarts();
                RunFixedUpdates();
                CallOnAll("Update");
                Animator.AdvanceAll(Time.deltaTime);
                RunInvokes();
                RunCoroutines(false);
                RunStarts();
                CallOnAll("LateUpdate");
                RunCoroutines(true);
                ProcessDestroyQueue();
                behaviours.RemoveAll(b => b.destroyed);
                objects.RemoveAll(o => o.destroyed);
                coroutines.RemoveAll(c => c.done);
                invokes.RemoveAll(i => i.cancelled);
            }
            finally
            {
                inStep = false;
            }
        }

        /// <summary>Runs paced frames until <paramref name="done"/> returns true or <paramref name="maxSeconds"/> of real time
        /// have passed; returns done().</summary>
        public static bool RunUntil(Func<bool> done, float maxSeconds)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                if (clock.Elapsed.TotalSeconds >= maxSeconds) return done();
                Step();
            }
            return true;
        }

        /// <summary>Destroys every object and clears registered scenes, timers, coroutines, Time and the PlayerPrefs cache.</summary>
        public static void Reset()
        {
            // Until none is left: an object made while others are destroyed (a singleton that an OnDestroy or a log
            // listener makes anew) goes too, or it would outlive the reset unseen.
            for (var roots = new List<GameObject>(RootObjects()); roots.Count > 0; roots = new List<GameObject>(RootObjects()))
                foreach (GameObject root in roots) DestroyNow(root);
            objects.Clear();
            behaviours.Clear();
            pendingStart.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            while (posted.TryDequeue(out _)) { }
            fixedTime = 0f;
            MainThreadId = 0;
            SceneManager.ResetAll();
            Time.ResetAll();
            PlayerPrefs.ResetCache();
            Resources.ResetAll();
            Purchasing.UnityPurchasing.TestPurchasesArePaid = false;
            TrustedCertificates.Clear();
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }

        /// <summary>Runs <paramref name="action"/> on the frame loop at the start of the next frame (safe from any thread).</summary>
        internal static void Post(Action action) => posted.Enqueue(action);

        static void RunPosted()
        {
            int n = posted.Count;
            for (int i = 0; i < n && posted.TryDequeue(out Action a); i++)
            {
                try { a(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        // ---- objects ----

        internal static void RegisterTree(GameObject root, Scene? scene)
        {
            if (scene.HasValue) root.rootScene = scene.Value;
            var tree = new List<GameObject>();
            CollectTree(root, tree);
            foreach (GameObject go in tree)
            {
                go.registered = true;
                objects.Add(go);
                foreach (Component c in go.components)
                    if (c is MonoBehaviour b) behaviours.Add(b);
            }
            foreach (GameObject go in tree)
                if (go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray())
                        if (c is MonoBehaviour b) Activate(b);
        }

        static void CollectTree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.transformRef.children.ToArray()) CollectTree(child.gameObject, into);
        }

        internal static void ComponentAdded(Component c)
        {
            if (!(c is MonoBehaviour b)) return;
            behaviours.Add(b);
            if (c.gameObject.activeInHierarchy) Activate(b);
        }

        static void Activate(MonoBehaviour b)
        {
            if (b.destroyed) return;
            if (!b.awoken)
            {
                b.awoken = true;
                CallMessage(b, "Awake", null);
            }
            if (b.destroyed || !b.gameObject.activeInHierarchy || !b.enabledFlag || b.onEnableCalled) return;
            b.onEnableCalled = true;
            CallMessage(b, "OnEnable", null);
            if (!b.started) pendingStart.Add(b);
        }

        static void Deactivate(MonoBehaviour b)
        {
            if (!b.onEnableCalled) return;
            b.onEnableCalled = false;
            CallMessage(b, "OnDisable", null);
        }

        internal static void HierarchyActiveChanged(GameObject go, bool nowActive) => WalkActiveChange(go, go, nowActive);

        static void WalkActiveChange(GameObject top, GameObject go, bool nowActive)
        {
            if (go != top && !go.activeFlag) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour b)
                {
                    if (nowActive) Activate(b);
                    else
                    {
                        Deactivate(b);
                        StopCoroutines(b, co => true);
                    }
                }
                else if (c is Animator animator && !nowActive) animator.ResetState();
            // An object that its own components deactivated as they woke (an ActiveBinding's false) keeps its children asleep.
            if (nowActive && !go.activeInHierarchy) return;
            foreach (Transform child in go.transformRef.children.ToArray()) WalkActiveChange(top, child.gameObject, nowActive);
        }

        internal static void EnabledChanged(MonoBehaviour b)
        {
            if (!b.gameObject.activeInHierarchy) return;
            if (b.enabledFlag) Activate(b);
            else Deactivate(b);
        }

        internal static void QueueDestroy(Object obj, float delay)
            => destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, delay)));

        static void ProcessDestroyQueue()
        {
            if (destroyQueue.Count == 0) return;
            var due = new List<Object>();
            for (int i = destroyQueue.Count - 1; i >= 0; i--)
                if (destroyQueue[i].Value <= Time.time)
                {
                    due.Insert(0, destroyQueue[i].Key);
                    destroyQueue.RemoveAt(i);
                }
            foreach (Object o in due) DestroyNow(o);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            switch (obj)
            {
                case GameObject go:
                    if (go.destroying) return;
                    go.destroying = true;
                    var tree = new List<GameObject>();
                    CollectTree(go, tree);
                    foreach (GameObject g in tree) g.destroying = true;
                    if (go.registered && go.activeInHierarchy)
                        foreach (GameObject g in tree)
                            foreach (Component c in g.components.ToArray())
                                if (c is MonoBehaviour b) Deactivate(b);
                    foreach (GameObject g in tree)
                        foreach (Component c in g.components.ToArray())
                            if (c is MonoBehaviour b && b.awoken && !b.destroyed)
                            {
                                CallMessage(b, "OnDestroy", null);
                                b.destroyed = true;
                            }
                    go.transformRef.Detach();
                    foreach (GameObject g in tree)
                    {
                        foreach (Component c in g.components) c.destroyed = true;
                        g.destroyed = true;
                    }
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component component:
                    if (component.destroying) return;
                    component.destroying = true;
                    if (component is MonoBehaviour mb)
                    {
                        Deactivate(mb);
                        if (mb.awoken) CallMessage(mb, "OnDestroy", null);
                    }
                    component.gameObject?.components.Remove(component);
                    component.destroyed = true;
                    break;
                case ScriptableObject so:
                    CallMessage(so, "OnDisable", null);
                    CallMessage(so, "OnDestroy", null);
                    so.destroyed = true;
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed) yield return go;
        }

        internal static IEnumerable<GameObject> RootObjects()
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transformRef.parentRef == null) yield return go;
        }

        internal static IEnumerable<Object> LiveObjects(Type type, bool includeInactive)
        {
            foreach (GameObject go in AllGameObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.components.ToArray())
                    if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // ---- messages ----

        static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            if (!methodCache.TryGetValue(type, out Dictionary<string, MethodInfo> byName))
                methodCache[type] = byName = new Dictionary<string, MethodInfo>();
            string key = name + "/" + parameters;
            if (byName.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == parameters && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                if (found != null) break;
            }
            byName[key] = found;
            return found;
        }

        /// <summary>Calls the method <paramref name="name"/> (private ones too) as the engine sends a message; an exception is logged.
        /// Returns whether the target has such a method.</summary>
        internal static bool CallMessage(Object target, string name, object arg)
        {
            object result = CallMethod(target, name, arg, out bool found);
            if (result is IEnumerator routine && target is MonoBehaviour b) StartCoroutine(b, routine, name);
            return found;
        }

        internal static object CallMethod(Object target, string name, object arg, out bool found)
        {
            MethodInfo m = null;
            if (arg != null) m = FindMethod(target.GetType(), name, 1);
            if (m == null) m = FindMethod(target.GetType(), name, 0);
            if (m == null && arg == null) m = FindMethod(target.GetType(), name, 1);
            found = m != null;
            if (m == null) return null;
            try
            {
                ParameterInfo[] ps = m.GetParameters();
                return m.Invoke(target, ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target);
                return null;
            }
        }

        static void CallOnAll(string message)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.started && b.onEnableCalled && !b.destroyed && FindMethod(b.GetType(), message, 0) != null)
                    CallMessage(b, message, null);
        }

        static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                MonoBehaviour[] batch = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (MonoBehaviour b in batch)
                {
                    if (b.started || b.destroyed || !b.onEnableCalled) continue;
                    b.started = true;
                    CallMessage(b, "Start", null);
                }
            }
        }

        static void RunFixedUpdates()
        {
            // Catch-up is capped at five FixedUpdate calls per frame, and any backlog left after
            // that is dropped by moving the fixed clock up to Time.time. Unity instead bounds
            // catch-up with Time.maximumDeltaTime, so after a long frame it can run more fixed
            // steps than this stub.
            for (int i = 0; i < 5 && fixedTime + Time.fixedDeltaTime <= Time.time; i++)
            {
                fixedTime += Time.fixedDeltaTime;
                CallOnAll("FixedUpdate");
            }
            if (fixedTime + Time.fixedDeltaTime <= Time.time) fixedTime = Time.time;
        }

        /// <summary>Sends a message with one argument to every live behaviour (OnApplicationPause, OnApplicationFocus, OnApplicationQuit).</summary>
        internal static void Broadcast(string message, object arg)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (!b.destroyed && b.awoken) CallMethod(b, message, arg, out _);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                Debug.LogError("Coroutine couldn't be started: the routine is null.");
                return null;
            }
            if (owner.gameObject == null || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine, methodName);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine co in coroutines)
                if (co.owner == (object)owner && !co.done && which(co)) co.done = true;
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                if (co.stack.Count == 0)
                {
                    co.done = true;
                    return;
                }
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, co.owner);
                    co.done = true;
                    return;
                }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is CustomYieldInstruction custom)
                {
                    if (!custom.keepWaiting) continue;
                }
                else if (current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                else if (current is Coroutine other && other.done)
                {
                    continue;
                }
                co.waitFor = current;
                co.yieldFrame = Time.frameCount;
                if (current is WaitForSeconds wait) co.resumeTime = Time.time + wait.seconds;
                return;
            }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            switch (co.waitFor)
            {
                case WaitForEndOfFrame _:
                    return endOfFrame;
                case WaitForSeconds _:
                    return !endOfFrame && Time.frameCount > co.yieldFrame && Time.time >= co.resumeTime;
                case CustomYieldInstruction custom:
                    return !endOfFrame && !custom.keepWaiting;
                case Coroutine other:
                    return !endOfFrame && other.done;
                case AsyncOperation op:
                    return !endOfFrame && op.isDone;
                default:
                    return !endOfFrame && Time.frameCount > co.yieldFrame;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            for (int i = 0; i < coroutines.Count; i++)
            {
                Coroutine co = coroutines[i];
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    continue;
                }
                if (Ready(co, endOfFrame)) Advance(co);
            }
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate)
            => invokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.time + delay, rate = rate });

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            foreach (InvokeEntry e in invokes)
                if (e.owner == (object)owner && (method == null || e.method == method)) e.cancelled = true;
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (e.cancelled) continue;
                if (e.owner.destroyed)
                {
                    e.cancelled = true;
                    continue;
                }
                if (Time.time < e.due) continue;
                if (e.rate > 0f) e.due += e.rate;
                else e.cancelled = true;
                CallMethod(e.owner, e.method, null, out bool found);
                if (!found)
                {
                    Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
                    e.cancelled = true;
                }
            }
        }
    }
}
