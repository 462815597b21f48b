// Stand-in for Unity's player loop and its statics (Time, Screen, Input, Application, Debug): a fixed 1/60 s frame loop driven by the host program.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    // What the host (the start program, or a test) calls to do Unity's part.
    public static class EngineHost
    {
        public static Action<string> Output = Console.WriteLine;
        public static Action<string> SceneBuilder;
        public static bool QuitRequested { get; private set; }

        internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
        internal static bool buildingAsset;
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        internal static readonly List<AsyncOperation> pendingLoads = new List<AsyncOperation>();
        static string levelToLoad;
        static AsyncOperation levelLoad;
        static float fixedAccumulator;
        static readonly List<KeyCode> releaseNext = new List<KeyCode>();

        // Ends everything in play and resets the clock: a fresh start, for tests.
        public static void Reset()
        {
            foreach (var go in sceneObjects.ToArray()) DestroyNow(go);
            sceneObjects.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            pendingLoads.Clear();
            levelToLoad = null;
            QuitRequested = false;
            Time.timeScale = 1;
            Time.time = Time.timeSinceLevelLoad = Time.realtimeSinceStartup = 0;
            Time.frameCount = 0;
            fixedAccumulator = 0;
            Input.Clear();
            releaseNext.Clear();
            GUIDriver.PendingClick = null;
            GUIDriver.Drawn = new List<GUIRecord>();
        }

        public static void LoadScene(string name)
        {
            foreach (var go in sceneObjects.Where(g => !g.keepOnLoad && g.transform.parent == null).ToArray()) DestroyNow(go);
            coroutines.RemoveAll(c => Object.IsNull(c.owner));
            Time.timeSinceLevelLoad = 0;
            Application.loadedLevelName = name;
            Output("scene: " + name);
            if (SceneBuilder != null) SceneBuilder(name);
        }

        public static void Quit() { QuitRequested = true; }
        public static void Click(string text) { GUIDriver.PendingClick = text.Trim('[', ']'); }
        public static void Key(KeyCode key) { Input.Press(key); releaseNext.Add(key); }
        public static void Hold(KeyCode key) { Input.Press(key); }
        public static void Release(KeyCode key) { Input.Lift(key); }
        public static void Touch(float x, float y, int finger = 0) { Input.TouchAt(finger, new Vector2(x, y)); }
        public static void Lift(int finger = 0) { Input.TouchLift(finger); }
        public static IList<GUIRecord> Drawn { get { return GUIDriver.Drawn; } }

        public static void RunSeconds(float seconds)
        {
            for (int i = Mathf.RoundToInt(seconds * 60); i > 0 && !QuitRequested; i--) RunFrame();
        }

        public static void RunFrame()
        {
            Time.frameCount++;
            Input.BeginFrame();
            foreach (var k in releaseNext) Input.Lift(k);
            releaseNext.Clear();
            foreach (var op in pendingLoads.ToArray()) { op.isDone = true; pendingLoads.Remove(op); }

            float dt = Time.frameTime * Time.timeScale;
            Time.realtimeSinceStartup += Time.frameTime;
            Time.time += dt;
            Time.timeSinceLevelLoad += dt;
            CallStarts();
            fixedAccumulator += dt;
            while (fixedAccumulator >= Time.fixedDeltaTime)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
            }
            Time.deltaTime = dt;
            CallStarts();
            Broadcast("Update");
            StepCoroutines();
            Broadcast("LateUpdate");

            GUIDriver.BeginFrame();
            string click = GUIDriver.PendingClick;
            foreach (var pass in click == null ? new[] { EventType.Layout, EventType.Repaint } : new[] { EventType.Layout, EventType.MouseUp, EventType.Repaint })
                foreach (var mb in Behaviours())
                {
                    var m = FindMethod(mb.GetType(), "OnGUI");
                    if (m == null || mb.destroyed) continue;
                    GUIDriver.BeginOnGUI(pass);
                    Call(mb, m, null);
                    GUIDriver.EndOnGUI();
                }
            GUIDriver.EndFrame();
            if (GUIDriver.PendingClick != null) Output("nothing to click: " + GUIDriver.PendingClick);
            GUIDriver.PendingClick = null;

            foreach (var item in destroyQueue.Where(d => d.Value <= Time.time).ToArray())
            {
                destroyQueue.Remove(item);
                DestroyNow(item.Key);
            }
            if (levelToLoad != null)
            {
                var name = levelToLoad;
                levelToLoad = null;
                LoadScene(name);
                levelLoad.isDone = true;
            }
        }

        internal static AsyncOperation RequestLevel(string name)
        {
            levelToLoad = name;
            return levelLoad = new AsyncOperation();
        }

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            return sceneObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>())
                .Where(mb => mb.enabled && mb.awakened && !mb.destroyed).ToArray();
        }

        static void CallStarts()
        {
            foreach (var mb in Behaviours().Where(b => !b.started))
            {
                mb.started = true;
                Send(mb, "Start");
            }
        }

        static void Broadcast(string message)
        {
            foreach (var mb in Behaviours())
                if (!mb.destroyed) Send(mb, message);
        }

        internal static void Wake(GameObject root)
        {
            foreach (var c in root.GetComponentsInChildren<Component>(false)) Awaken(c);
        }

        internal static void Awaken(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb == null || mb.awakened) return;
            mb.awakened = true;
            Send(mb, "Awake");
        }

        // Activating wakes what never woke; deactivating stops the coroutines.
        internal static void ActiveChanged(GameObject go, bool active)
        {
            // Neither direction sends OnEnable or OnDisable here, both of which Unity sends on
            // activation and deactivation.
            foreach (var c in go.GetComponentsInChildren<MonoBehaviour>(true))
                if (!active) StopCoroutines(c);
                else if (c.gameObject.activeInHierarchy) Awaken(c);
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            var go = obj as GameObject;
            if (go == null)
            {
                var c = (Component)obj;
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                if (c is MonoBehaviour mb)
                {
                    if (mb.awakened) Send(mb, "OnDestroy");
                    StopCoroutines(mb);
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
                if (mb.awakened) Send(mb, "OnDestroy");
            foreach (var c in go.components) c.destroyed = true;
            go.destroyed = true;
            coroutines.RemoveAll(co => co.owner.go == go);
            go.transform.SetParentRaw(null);
            sceneObjects.Remove(go);
        }

        static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name)
        {
            var key = type.FullName + ":" + name;
            if (methodCache.TryGetValue(key, out var found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == name);
            return methodCache[key] = found;
        }

        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
        internal static Type FindType(string name)
        {
            if (typeCache.TryGetValue(name, out var found)) return found;
            found = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t));
            return typeCache[name] = found;
        }

        internal static void Send(MonoBehaviour mb, string message)
        {
            var m = FindMethod(mb.GetType(), message);
            if (m != null) Call(mb, m, null);
        }

        internal static void Call(object target, MethodInfo m, object[] args)
        {
            try { m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name = null)
        {
            var c = new Coroutine { owner = owner, routine = routine, name = name };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string name = null) { coroutines.RemoveAll(c => c.owner == owner && (name == null || c.name == name)); }

        static void StepCoroutines()
        {
            foreach (var c in coroutines.ToArray())
            {
                if (!coroutines.Contains(c)) continue;
                if (Object.IsNull(c.owner) || !c.owner.go.activeInHierarchy) { coroutines.Remove(c); continue; }
                if (c.lastStep == Time.frameCount || c.resumeAt > Time.time) continue;
                Step(c);
            }
        }

        // Runs a coroutine to its next yield: a WaitForSeconds resumes it after that much scaled time, anything else next frame.
        static void Step(Coroutine c)
        {
            c.lastStep = Time.frameCount;
            c.resumeAt = 0;
            bool moved;
            try { moved = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); moved = false; }
            // Any other yielded value, an AsyncOperation or a nested coroutine included, resumes
            // the next frame whether or not it has finished, unlike Unity, which waits for it.
            if (!moved) coroutines.Remove(c);
            else if (c.routine.Current is WaitForSeconds wait) c.resumeAt = Time.time + wait.seconds;
        }
    }

    public static class Time
    {
        /// <summary>
        /// Each frame lasts exactly this long, and realtimeSinceStartup also advances by it,
        /// unscaled, instead of by wall-clock time as in Unity.
        /// </summary>
        internal const float frameTime = 1f / 60f;
        public static float timeScale { get; set; } = 1;
        public static float deltaTime { get; internal set; } = frameTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720, unlike Unity, which reports the real window size.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    /// <summary>
    /// Only these keys exist, and their numbers differ from Unity's KeyCode values, where Space is
    /// 32; the host parses them by name.
    /// </summary>
    public enum KeyCode { None, Space, Return, Escape, F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12 }

    /// <summary>
    /// Only fingerId, position and deltaPosition are kept; Unity's Touch also carries a phase, a
    /// tap count and more.
    /// </summary>
    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly List<KeyValuePair<KeyCode, bool>> queued = new List<KeyValuePair<KeyCode, bool>>();
        static readonly SortedDictionary<int, Touch> fingers = new SortedDictionary<int, Touch>();
        static readonly Dictionary<int, Vector2?> fingerMoves = new Dictionary<int, Vector2?>();

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        /// <summary>
        /// Only "Jump" is known, read from Space, unlike Unity, which takes button names from its
        /// input settings.
        /// </summary>
        public static bool GetButton(string buttonName) { return buttonName == "Jump" && GetKey(KeyCode.Space); }
        public static Touch[] touches { get { return fingers.Values.ToArray(); } }

        internal static void Press(KeyCode key) { queued.Add(new KeyValuePair<KeyCode, bool>(key, true)); }
        internal static void Lift(KeyCode key) { queued.Add(new KeyValuePair<KeyCode, bool>(key, false)); }
        internal static void TouchAt(int finger, Vector2 p) { fingerMoves[finger] = p; }
        internal static void TouchLift(int finger) { fingerMoves[finger] = null; }
        internal static void Clear() { held.Clear(); down.Clear(); up.Clear(); queued.Clear(); fingers.Clear(); fingerMoves.Clear(); }

        internal static void BeginFrame()
        {
            down.Clear();
            up.Clear();
            foreach (var e in queued)
                if (e.Value) { if (held.Add(e.Key)) down.Add(e.Key); }
                else if (held.Remove(e.Key)) up.Add(e.Key);
            queued.Clear();
            foreach (var id in fingers.Keys.ToArray()) fingers[id] = new Touch { fingerId = id, position = fingers[id].position };
            foreach (var move in fingerMoves)
                if (move.Value == null) fingers.Remove(move.Key);
                else fingers[move.Key] = new Touch { fingerId = move.Key, position = move.Value.Value,
                    deltaPosition = fingers.ContainsKey(move.Key) ? move.Value.Value - fingers[move.Key].position : Vector2.zero };
            fingerMoves.Clear();
        }
    }

    public enum SystemLanguage { English }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; }
        /// <summary>
        /// Always English, unlike Unity, which reports the device's language.
        /// </summary>
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static string persistentDataPath
        {
            get
            {
                // The folder comes from GAME_DATA_DIR, or "save" under the working directory when
                // that is unset or empty, and is created on each read; Unity gives a per-platform
                // folder.
                var path = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.CurrentDirectory, "save");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        public static void LoadLevel(string name) { EngineHost.RequestLevel(name); }
        public static AsyncOperation LoadLevelAsync(string name) { return EngineHost.RequestLevel(name); }
        /// <summary>
        /// Only writes an "open:" line; no browser is opened as Unity would.
        /// </summary>
        public static void OpenURL(string url) { EngineHost.Output("open: " + url); }
        /// <summary>
        /// Only prints and sets QuitRequested, which stops RunSeconds and the host's input loop; no
        /// OnApplicationQuit is sent as in Unity.
        /// </summary>
        public static void Quit() { EngineHost.Output("quit"); EngineHost.Quit(); }
    }

    public static class Debug
    {
        public static void Log(object message) { EngineHost.Output("log: " + message); }
        public static void LogWarning(object message) { EngineHost.Output("warning: " + message); }
        public static void LogError(object message) { EngineHost.Output("error: " + message); }
        /// <summary>
        /// Only the first two lines of the exception's text are written, where Unity logs the whole
        /// stack trace.
        /// </summary>
        public static void LogException(Exception exception) { EngineHost.Output("exception: " + string.Join("\n", exception.ToString().Split('\n').Take(2))); }
        /// <summary>
        /// Draws nothing, unlike Unity, which draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }
}
