// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement): the frame loop, scene
// loading, time, input, screen, camera, logging and saved preferences. The host (player/) registers
// the scenes, feeds the input and runs the frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static bool building;
        internal static int frame;
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static string pendingScene;

        public static string SceneName { get; private set; }

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        internal static void RequestScene(string name)
        {
            if (!scenes.ContainsKey(name))
                throw new ArgumentException("Scene '" + name + "' is not registered");
            pendingScene = name;
        }

        /// <summary>
        /// One frame: a requested scene replaces the current one, then Start, Update, coroutines
        /// and tweens run on time scaled by Time.timeScale.
        /// </summary>
        public static void RunFrame(float step)
        {
            frame++;
            if (pendingScene != null)
                LoadPendingScene();
            Time.deltaTime = step * Time.timeScale;
            // One list serves all three passes: a behaviour made during this frame starts, updates
            // and resumes its coroutines from the next.
            var behaviours = Behaviours();
            foreach (var behaviour in behaviours)
            {
                if (behaviour.onEnabled && !behaviour.started)
                {
                    behaviour.started = true;
                    behaviour.Call("Start");
                }
            }
            foreach (var behaviour in behaviours)
            {
                if (behaviour.onEnabled && behaviour.started)
                    behaviour.Call("Update");
            }
            foreach (var behaviour in behaviours.OfType<MonoBehaviour>())
                behaviour.StepCoroutines(Time.deltaTime);
            DG.Tweening.DOTween.ManualUpdate(Time.deltaTime);
            Input.EndFrame();
        }

        private static Behaviour[] Behaviours()
        {
            return objects.ToArray().SelectMany(g => g.components.OfType<Behaviour>()).ToArray();
        }

        /// <summary>
        /// The old scene's objects are disabled, destroyed (OnDestroy where they woke) and dropped,
        /// with their tweens; the new one is built, then its active objects wake in the order they
        /// were created.
        /// </summary>
        private static void LoadPendingScene()
        {
            var name = pendingScene;
            pendingScene = null;
            foreach (var behaviour in Behaviours())
            {
                behaviour.Sleep();
                if (behaviour.awoken)
                    behaviour.Call("OnDestroy");
            }
            foreach (var obj in objects)
            {
                obj.destroyed = true;
                foreach (var component in obj.components)
                    component.destroyed = true;
            }
            objects.Clear();
            DG.Tweening.DOTween.KillAll();
            SceneName = name;
            building = true;
            try
            {
                scenes[name]();
            }
            finally
            {
                building = false;
            }
            foreach (var obj in objects.ToArray())
            {
                if (obj.activeInHierarchy)
                {
                    foreach (var behaviour in obj.components.OfType<Behaviour>().ToArray())
                        behaviour.Wake();
                }
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }

        public static float timeScale { get; set; } = 1f;
    }

    public enum KeyCode
    {
        Escape = 27
    }

    /// <summary>
    /// The host presses and releases; each press or release is seen for one frame.
    /// </summary>
    public static class Input
    {
        private static bool mouseDown, mouseUp;
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && mouseDown;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && mouseUp;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        public static void PressMouseButton()
        {
            mouseDown = true;
        }

        public static void ReleaseMouseButton()
        {
            mouseUp = true;
        }

        public static void PressKey(KeyCode key)
        {
            keysDown.Add(key);
        }

        internal static void EndFrame()
        {
            mouseDown = mouseUp = false;
            keysDown.Clear();
        }
    }

    public static class Screen
    {
        public static int width { get; set; }

        public static int height { get; set; }

        public static float dpi { get; set; }
    }

    /// <summary>
    /// Orthographic only.
    /// </summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>
        /// The first active camera of the scene.
        /// </summary>
        public static Camera main
        {
            get { return FindObjectsOfType<Camera>().FirstOrDefault(); }
        }

        /// <summary>
        /// The screen's height spans twice orthographicSize around the camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var unitsPerPixel = orthographicSize * 2f / Screen.height;
            var centre = transform.position;
            return new Vector3(centre.x + (position.x - Screen.width / 2f) * unitsPerPixel,
                centre.y + (position.y - Screen.height / 2f) * unitsPerPixel, centre.z + position.z);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Application
    {
        public static void OpenURL(string url)
        {
            Console.WriteLine("[Application] open " + url);
        }
    }

    /// <summary>
    /// Kept in a file outside the checkout, written on every change; FilePath can point elsewhere.
    /// </summary>
    public static class PlayerPrefs
    {
        private static string filePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-player", "playerprefs.tsv");
        private static Dictionary<string, string> values;

        public static string FilePath
        {
            get { return filePath; }
            set
            {
                filePath = value;
                values = null;
            }
        }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    if (File.Exists(filePath))
                    {
                        foreach (var line in File.ReadAllLines(filePath).Where(l => l.Contains('\t')))
                            values[line.Substring(0, line.IndexOf('\t'))] = line.Substring(line.IndexOf('\t') + 1);
                    }
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string value;
            return Values.TryGetValue(key, out value) ? int.Parse(value) : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString());
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)));
            File.WriteAllLines(filePath, Values.Select(p => p.Key + "\t" + p.Value));
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// The scene is replaced at the start of the next frame.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            Engine.RequestScene(sceneName);
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
