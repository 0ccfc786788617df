// Stand-in for the Unity engine: the frame loop, scenes, time, input and the engine's small services.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// What the engine does between frames: the scene's objects, the scene builders that the host
    /// registers, and one frame in Unity's order.
    /// </summary>
    public static class Engine
    {
        /// <summary>
        /// Every frame is one fixed step of 0.02 s, and FixedUpdate runs once in each frame; in
        /// Unity the frame time varies and FixedUpdate may run zero or several times in a frame.
        /// </summary>
        public const float Step = 0.02f;
        public static List<GameObject> Objects = new List<GameObject>();
        public static Action[] Scenes;
        public static int Scene;
        public static bool Quit;
        public static int FrameCount;
        internal static int? NextScene;
        internal static List<Object> Doomed = new List<Object>();
        internal static List<Job> Invokes = new List<Job>();
        internal static List<Job> Routines = new List<Job>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal class Job
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Time;
            public IEnumerator Body;
            public int Frame;
        }

        /// <summary>Starts afresh, as a new run of the program does, and builds scene 0.</summary>
        public static void Reset(params Action[] scenes)
        {
            Scenes = scenes;
            Quit = false;
            Time.timeScale = 1f;
            Input.Clear();
            Load(0);
        }

        public static void Load(int index)
        {
            Objects.Clear();
            Doomed.Clear();
            Invokes.Clear();
            Routines.Clear();
            Physics.Touching.Clear();
            UI.Button.selected = null;
            Scene = index;
            Scenes[index]();
        }

        /// <summary>Takes an object and its children out of the scene, as a prefab asset is.</summary>
        public static void Asset(GameObject g)
        {
            Objects.Remove(g);
            Invokes.RemoveAll(j => j.Owner.gameObject == g);
            Routines.RemoveAll(j => j.Owner.gameObject == g);
            foreach (Transform child in g.transform.children)
            {
                Asset(child.gameObject);
            }
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / Step); i > 0 && !Quit; i--)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            Input.NextFrame();
            Awaken();
            foreach (MonoBehaviour b in Live<MonoBehaviour>().Where(b => !b.started))
            {
                b.started = true;
                Send(b, "Start");
            }
            if (Time.timeScale > 0)
            {
                Each("FixedUpdate");
                Physics.Simulate();
            }
            Each("Update");
            foreach (Animator a in Live<Animator>())
            {
                a.Tick();
            }
            foreach (AI.NavMeshAgent agent in Live<AI.NavMeshAgent>())
            {
                agent.Tick();
            }
            foreach (Job j in Invokes.ToArray())
            {
                if ((j.Time -= Time.deltaTime) <= 0 && Invokes.Remove(j))
                {
                    Send(j.Owner, j.Method);
                }
            }
            Each("LateUpdate");
            foreach (Job j in Routines.ToArray())
            {
                if (j.Frame < FrameCount && !j.Body.MoveNext())
                {
                    Routines.Remove(j);
                }
            }
            foreach (Object o in Doomed.ToArray())
            {
                if (o is GameObject g)
                {
                    g.transform.parent?.children.Remove(g.transform);
                    Asset(g);
                }
                else if (o is Component c)
                {
                    c.gameObject.components.Remove(c);
                }
            }
            Doomed.Clear();
            FrameCount++;
            if (NextScene != null)
            {
                int next = NextScene.Value;
                NextScene = null;
                Load(next);
            }
        }

        /// <summary>The enabled components of type T on active objects of the scene.</summary>
        public static T[] Live<T>() where T : Component
        {
            return Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>())
                .Where(c => !(c is Behaviour b) || b.enabled).ToArray();
        }

        internal static void Awaken()
        {
            foreach (MonoBehaviour b in Live<MonoBehaviour>().Where(b => !b.awoken))
            {
                b.awoken = true;
                Send(b, "Awake");
            }
        }

        static void Each(string message)
        {
            foreach (MonoBehaviour b in Live<MonoBehaviour>().Where(b => b.started))
            {
                Send(b, message);
            }
        }

        /// <summary>Sends a message to every behaviour of the object, as animation events are.</summary>
        internal static void SendAll(GameObject g, string message, params object[] args)
        {
            foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToArray())
            {
                Send(b, message, args);
            }
        }

        /// <summary>Calls the method of that name, public or private; an error is logged as Unity does.</summary>
        internal static void Send(Component c, string message, params object[] args)
        {
            var key = (c.GetType(), message);
            if (!methods.TryGetValue(key, out MethodInfo m))
            {
                methods[key] = m = c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            try
            {
                m?.Invoke(c, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException);
            }
        }
    }

    public static class Time
    {
        public static float timeScale = 1f;

        /// <summary>
        /// deltaTime is always Step times timeScale, where Unity reports the measured time of the
        /// frame.
        /// </summary>
        public static float deltaTime { get { return Engine.Step * timeScale; } }
    }

    /// <summary>Axes and buttons are named; the host holds an axis or presses and releases a button.</summary>
    public static class Input
    {
        static Dictionary<string, float> axes = new Dictionary<string, float>();
        static HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>();
        static HashSet<string> pressed = new HashSet<string>(), released = new HashSet<string>();

        public static float GetAxis(string axisName)
        {
            return axes.TryGetValue(axisName, out float v) ? v : 0f;
        }

        public static float GetAxisRaw(string axisName)
        {
            // GetAxisRaw here is the same as GetAxis: a set axis value comes back at once and
            // unsmoothed, where Unity smooths keyboard axes in GetAxis.
            return GetAxis(axisName);
        }

        public static bool GetButton(string buttonName)
        {
            return held.Contains(buttonName);
        }

        public static bool GetButtonDown(string buttonName)
        {
            return down.Contains(buttonName);
        }

        public static bool GetButtonUp(string buttonName)
        {
            return up.Contains(buttonName);
        }

        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }

        public static void Press(string buttonName)
        {
            pressed.Add(buttonName);
        }

        public static void Release(string buttonName)
        {
            released.Add(buttonName);
        }

        internal static void NextFrame()
        {
            down = pressed;
            up = released;
            pressed = new HashSet<string>();
            released = new HashSet<string>();
            held.UnionWith(down);
            held.ExceptWith(up);
        }

        internal static void Clear()
        {
            axes.Clear();
            foreach (HashSet<string> set in new[] { held, down, up, pressed, released })
            {
                set.Clear();
            }
        }
    }

    public static class Application
    {
        public static void Quit()
        {
            // This only sets a flag that ends Engine.Run and the host's command loop, where Unity
            // closes the player.
            Engine.Quit = true;
        }
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public static class Screen
    {
        public static int width = 800;
        public static int height = 600;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static int Range(int minInclusive, int maxExclusive)
        {
            return random.Next(minInclusive, maxExclusive);
        }
    }

    /// <summary>Whole numbers kept by key in a small file, so they outlive a run.</summary>
    public static class PlayerPrefs
    {
        public static string Path = System.IO.Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");

        static Dictionary<string, int> Read()
        {
            // Values are kept as "key=value" lines in a text file beside the program, where Unity
            // keeps them in a store of the platform.
            return File.Exists(Path) ? File.ReadAllLines(Path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new Dictionary<string, int>();
        }

        public static int GetInt(string key)
        {
            return Read().TryGetValue(key, out int v) ? v : 0;
        }

        public static void SetInt(string key, int value)
        {
            Dictionary<string, int> all = Read();
            all[key] = value;
            File.WriteAllLines(Path, all.Select(p => p.Key + "=" + p.Value));
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scene is built at the end of the frame, after every scene object is gone.</summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.NextScene = sceneBuildIndex;
        }
    }
}
