// Engine stand-in, not the engine: the frame loop, lifecycle messages, coroutines, time and
// input. The host runs frames and feeds keys through the plainly named members.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> pendingDestroy = new List<GameObject>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static bool holding;
        internal static int version;
        internal static List<GameObject> held = new List<GameObject>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static bool InFrame { get; private set; }

        public static IEnumerable<GameObject> Roots => objects.Where(o => o.transform.parent == null).ToList();

        /// <summary>Destroys every object and sets time, input and scenes back to a new world.</summary>
        public static void Reset()
        {
            foreach (GameObject go in Roots) DestroyNow(go);
            objects.Clear();
            pendingDestroy.Clear();
            routines.Clear();
            Time.Reset();
            Input.Reset();
            SceneManager.Reset();
            Physics2D.Reset();
            Debug.History.Clear();
            Application.HasQuit = false;
            Random.InitState(0);
        }

        /// <summary>Runs frames for the given seconds of unscaled time.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / Time.Frame);
            for (int i = 0; i < frames && !Application.HasQuit; i++) RunFrame();
        }

        public static void RunFrame()
        {
            InFrame = true;
            Input.BeginFrame();
            Time.Advance();
            foreach (Behaviour b in Live())
            {
                if (b.live && !b.started)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            if (Time.timeScale > 0f)
            {
                foreach (Behaviour b in Live()) if (b.live && b.started) Send(b, "FixedUpdate");
                Physics2D.Step(Time.deltaTime);
            }
            foreach (Behaviour b in Live()) if (b.live && b.started) Send(b, "Update");
            foreach (GameObject go in objects.ToList())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToList()) Try(c.Tick);
            }
            foreach (Coroutine c in routines.ToList()) if (!c.done) c.Step();
            routines.RemoveAll(c => c.done);
            FlushDestroys();
            Input.EndFrame();
            InFrame = false;
            SceneManager.LoadPending();
        }

        private static List<Behaviour> Live()
            => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Behaviour>()).Where(b => b.live).ToList();

        internal static void FlushDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                GameObject go = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                DestroyNow(go);
            }
        }

        internal static void DestroyNow(GameObject go)
        {
            if (go.destroyed) return;
            Disable(go);
            DestroyTree(go);
            go.transform.parentT?.children.Remove(go.transform);
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToList()) DestroyTree(child.gameObject);
            foreach (Component c in go.components.ToList())
            {
                if (c.awoken) Send(c, "OnDestroy");
                c.destroyed = true;
            }
            go.destroyed = true;
            objects.Remove(go);
        }

        /// <summary>Gives Awake and OnEnable to the objects built while messages were held back.</summary>
        internal static void Release()
        {
            holding = false;
            List<GameObject> built = held;
            held = new List<GameObject>();
            foreach (GameObject go in built)
            {
                foreach (Component c in go.components.ToList()) if (go.activeInHierarchy) Wake(c);
            }
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            if (holding || was == go.activeInHierarchy) return;
            if (was) Disable(go); else Enable(go);
        }

        private static void Enable(GameObject go)
        {
            foreach (Component c in go.components.ToList()) if (go.activeInHierarchy) Wake(c);
            foreach (Transform child in go.transform.children.ToList()) if (child.gameObject.activeInHierarchy) Enable(child.gameObject);
        }

        private static void Disable(GameObject go)
        {
            foreach (Component c in go.components.ToList()) if (c is Behaviour b) Sleep(b);
            foreach (Transform child in go.transform.children.ToList()) Disable(child.gameObject);
        }

        internal static void Wake(Component c)
        {
            if (c.destroyed) return;
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && !b.live && c.go.activeInHierarchy)
            {
                b.live = true;
                version++;
                Send(c, "OnEnable");
            }
        }

        internal static void Sleep(Behaviour b)
        {
            if (b is MonoBehaviour m) m.StopAllCoroutines();
            if (!b.live) return;
            b.live = false;
            version++;
            Send(b, "OnDisable");
        }

        /// <summary>Calls a message by name, found on the class or a base class at any access level.</summary>
        internal static bool Send(Component c, string message, object argument = null)
        {
            Type type = c.GetType();
            if (!methods.TryGetValue((type, message), out MethodInfo m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == message && x.GetParameters().Length <= 1);
                }
                methods[(type, message)] = m;
            }
            if (m == null) return false;
            try
            {
                object result = m.Invoke(c, m.GetParameters().Length == 1 ? new[] { argument } : null);
                if (result is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException, type.Name + "." + message);
            }
            return true;
        }

        internal static void Try(Action action)
        {
            try { action(); }
            catch (Exception e) { Report(e, "engine"); }
        }

        internal static void Report(Exception e, string where)
        {
            string at = e.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
            Debug.LogError($"{e.GetType().Name}: {e.Message} ({where}) {at}");
        }
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        private float resumeAt;
        private int steppedFrame = -1;
        private Coroutine waitingFor;

        internal void Step()
        {
            if (Time.time < resumeAt || steppedFrame == Time.frameCount || (waitingFor != null && !waitingFor.done)) return;
            steppedFrame = Time.frameCount;
            try
            {
                if (!routine.MoveNext())
                {
                    done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                done = true;
                Engine.Report(e, owner.GetType().Name + " coroutine");
                return;
            }
            resumeAt = routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0f;
            waitingFor = routine.Current as Coroutine;
        }
    }

    public static class Time
    {
        internal const float Frame = 1f / 60f;
        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Reset()
        {
            timeScale = 1f;
            deltaTime = unscaledDeltaTime = Frame;
            time = unscaledTime = 0f;
            frameCount = 0;
        }

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = Frame;
            unscaledTime += Frame;
            deltaTime = Frame * timeScale;
            time += deltaTime;
        }
    }

    public enum KeyCode { None, Space, Return, Tab, Escape, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Mouse0, Mouse1 }

    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> toHold = new HashSet<KeyCode>();

        public static Vector3 mousePosition;
        public static bool GetKey(KeyCode key) => held.Contains(key) || pressed.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool anyKeyDown => down.Count > 0;

        /// <summary>The key goes down for the next frame only.</summary>
        public static void Press(KeyCode key) => pressed.Add(key);

        /// <summary>The key stays down from the next frame on.</summary>
        public static void Hold(KeyCode key) => toHold.Add(key);

        public static void Release(KeyCode key)
        {
            held.Remove(key);
            toHold.Remove(key);
        }

        internal static void Reset()
        {
            held.Clear(); pressed.Clear(); down.Clear(); toHold.Clear();
            mousePosition = Vector3.zero;
        }

        internal static void BeginFrame()
        {
            down.Clear();
            foreach (KeyCode k in pressed) if (!held.Contains(k)) down.Add(k);
            foreach (KeyCode k in toHold) if (held.Add(k)) down.Add(k);
            toHold.Clear();
        }

        internal static void EndFrame() => pressed.Clear();
    }
}
