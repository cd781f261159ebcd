// Stand-in for the Unity engine: the frame loop, time, input, application and log.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// What the host drives: frames, prefabs, keys, the pointer and the quit request.
    /// </summary>
    public static class Engine
    {
        internal class Routine
        {
            public MonoBehaviour Owner;
            public IEnumerator Body;
            public int Frame;
            public float ResumeAt;
        }

        internal class Invoke
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Next;
            public float Rate;
        }

        internal static readonly List<GameObject> Scene = new List<GameObject>();
        internal static readonly List<(Object Target, float At)> Destroys = new List<(Object, float)>();
        internal static readonly List<Invoke> Invokes = new List<Invoke>();
        private static readonly List<Routine> Routines = new List<Routine>();
        private static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();
        private static HashSet<KeyCode> _pressed = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        internal static int FrameCount;
        internal static bool InFrame;

        /// <summary>Whether the host's pointer is over UI, for EventSystem.IsPointerOverGameObject.</summary>
        public static bool PointerOverUI;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested;

        /// <summary>Makes an object that stays out of the running scene, for Instantiate to copy.</summary>
        public static GameObject Prefab(string name)
        {
            var prefab = new GameObject(name);
            prefab.MarkPrefab();
            return prefab;
        }

        /// <summary>Presses the key for the next frame.</summary>
        public static void Press(KeyCode key) => _pressed.Add(key);

        /// <summary>
        /// Runs one frame of the given length in seconds: Start, Update, coroutines and invokes,
        /// LateUpdate, then the destroys and the scene load that fell due.
        /// </summary>
        public static void Frame(float seconds)
        {
            InFrame = true;
            FrameCount++;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            KeysDown = _pressed;
            _pressed = new HashSet<KeyCode>();

            var behaviours = LiveObjects().SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started && Runs(b)))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in behaviours.Where(b => b.started && Runs(b)))
            {
                Call(behaviour, "Update");
            }
            foreach (Routine routine in Routines.ToList())
            {
                if (routine.Owner.destroyed)
                    Routines.Remove(routine);
                else if (routine.Frame < FrameCount && routine.ResumeAt <= Time.time)
                {
                    Routines.Remove(routine);
                    Resume(routine);
                }
            }
            foreach (Invoke invoke in Invokes.ToList())
            {
                if (invoke.Owner.destroyed)
                    Invokes.Remove(invoke);
                else if (invoke.Next <= Time.time)
                {
                    invoke.Next += invoke.Rate;
                    Call(invoke.Owner, invoke.Method);
                }
            }
            foreach (MonoBehaviour behaviour in behaviours.Where(b => b.started && Runs(b)))
            {
                Call(behaviour, "LateUpdate");
            }
            foreach (var due in Destroys.Where(d => d.At <= Time.time).ToList())
            {
                Destroys.Remove(due);
                Object.DestroyImmediate(due.Target);
            }
            InFrame = false;
            SceneManagement.SceneManager.LoadPending();
        }

        /// <summary>The live, active objects of the scene, in the order they were made.</summary>
        public static IEnumerable<GameObject> LiveObjects() => Scene.Where(o => o.activeInHierarchy).ToList();

        private static bool Runs(MonoBehaviour behaviour) => !behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy;

        /// <summary>
        /// Runs the routine to its next yield: null or a number waits a frame, WaitForSeconds that
        /// much scaled time.
        /// </summary>
        internal static void Resume(Routine routine)
        {
            if (!routine.Body.MoveNext()) return;
            routine.Frame = FrameCount;
            routine.ResumeAt = routine.Body.Current is WaitForSeconds wait ? Time.time + wait.Seconds : float.NegativeInfinity;
            Routines.Add(routine);
        }

        /// <summary>
        /// Calls a script's method, private too, by name if it has one; an exception is logged
        /// and the frame goes on, as in Unity.
        /// </summary>
        internal static void Call(MonoBehaviour behaviour, string method, object value = null)
        {
            var key = (behaviour.GetType(), method);
            if (!Methods.TryGetValue(key, out MethodInfo info))
            {
                Methods[key] = info = key.Item1.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            if (info == null) return;
            try
            {
                info.Invoke(behaviour, info.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public enum KeyCode
    {
        Escape,
        P
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.KeysDown.Contains(key);
    }

    public static class Application
    {
        public static void Quit() => Engine.QuitRequested = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message) => Console.Error.WriteLine(message);

        /// <summary>Pauses the editor in Unity; there is no editor here.</summary>
        public static void Break() { }
    }

    public class WaitForSeconds
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds) => Seconds = seconds;
    }
}
