// Stand-in for the Unity engine: application, input, log, resources, audio and drawing.
// There is no window, sound device or input device: drawing and sound only keep their state,
// and input answers from what the host sets.
//
// Environment settings:
//   UNITY_PERSISTENT_DATA_PATH  folder used as Application.persistentDataPath
//                               (default: <user config folder>/unity3d-standin, e.g. ~/.config/unity3d-standin).
//   UNITY_EDITOR=1              Application.platform is LinuxEditor instead of LinuxPlayer.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor,
        OSXPlayer,
        WindowsPlayer,
        WindowsEditor,
        IPhonePlayer,
        Android,
        LinuxPlayer,
        LinuxEditor
    }

    public static class Application
    {
        /// <summary>
        /// The folder holding the copied Resources: the program's own folder.
        /// </summary>
        public static string dataPath
        {
            get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); }
        }

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "unity3d-standin");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static RuntimePlatform platform
        {
            get { return Environment.GetEnvironmentVariable("UNITY_EDITOR") == "1" ? RuntimePlatform.LinuxEditor : RuntimePlatform.LinuxPlayer; }
        }

        /// <summary>
        /// Only sets the flag read by Host.IsQuitRequested.
        /// </summary>
        public static void Quit()
        {
            Host.mIsQuitRequested = true;
        }
    }

    public enum KeyCode
    {
        PageDown = 281
    }

    /// <summary>
    /// Axes keep their value until set again; button and key presses last one frame. No joystick
    /// is connected unless the host names one.
    /// </summary>
    public static class Input
    {
        private static Dictionary<string, float> mAxes = new Dictionary<string, float>();
        private static HashSet<string> mButtonsDown = new HashSet<string>();
        private static HashSet<KeyCode> mKeysDown = new HashSet<KeyCode>();
        private static string[] mJoystickNames = new string[0];

        public static float GetAxisRaw(string axisName)
        {
            return mAxes.TryGetValue(axisName, out float value) ? value : 0f;
        }

        public static bool GetButtonDown(string buttonName)
        {
            return mButtonsDown.Contains(buttonName);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return mKeysDown.Contains(key);
        }

        public static string[] GetJoystickNames()
        {
            return mJoystickNames;
        }

        // Host side.
        public static void SetAxisRaw(string axisName, float value)
        {
            mAxes[axisName] = value;
        }

        public static void SetButtonDown(string buttonName)
        {
            mButtonsDown.Add(buttonName);
        }

        public static void SetKeyDown(KeyCode key)
        {
            mKeysDown.Add(key);
        }

        public static void SetJoystickNames(string[] names)
        {
            mJoystickNames = names;
        }

        internal static void ClearFrame()
        {
            mButtonsDown.Clear();
            mKeysDown.Clear();
        }

        internal static void Reset()
        {
            ClearFrame();
            mAxes.Clear();
            mJoystickNames = new string[0];
        }
    }

    /// <summary>
    /// Log goes to standard output, LogError to standard error.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Console.WriteLine(format, args);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    public static class Resources
    {
        /// <summary>
        /// Loads Application.dataPath/Resources/path with any extension: a TextAsset gets the
        /// file's text, other types are empty placeholders. Null when there is no such file.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            string fullPath = Application.dataPath + "/Resources/" + path;
            string folder = Path.GetDirectoryName(fullPath);
            string fileName = Path.GetFileName(fullPath);
            if (Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder, fileName + ".*"))
                {
                    if (Path.GetFileNameWithoutExtension(file) == fileName)
                    {
                        Object asset = systemTypeInstance == typeof(TextAsset) ? new TextAsset(File.ReadAllText(file)) : (Object)Activator.CreateInstance(systemTypeInstance, true);
                        asset.name = fileName;
                        return asset;
                    }
                }
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }
    }

    public class Texture : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    /// <summary>
    /// No sound is made: once Play is called with a clip, it counts as playing.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1f;

        public bool loop { get; set; }

        public bool playOnAwake { get; set; } = true;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
        }
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;

        public bool HasProperty(string name)
        {
            return name == "_Color";
        }
    }

    public class Renderer : Component
    {
        public Material material { get; set; } = new Material();
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;

        public bool interactable { get; set; } = true;

        public bool blocksRaycasts { get; set; } = true;
    }

    /// <summary>
    /// Draws nothing.
    /// </summary>
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;

        public static int depth { get; set; }

        public static void DrawTexture(Rect position, Texture image)
        {
        }
    }

    public enum EventType
    {
        Layout,
        Repaint
    }

    /// <summary>
    /// The GUI event that OnGUI is handling: each frame a Layout event, then a Repaint event.
    /// </summary>
    public class Event
    {
        public static Event current { get; internal set; }

        public EventType type { get; internal set; }
    }

    public static class Screen
    {
        public static int width { get; } = 1920;

        public static int height { get; } = 1080;

        public static bool fullScreen { get; set; }
    }

    public static class ScreenCapture
    {
        /// <summary>
        /// Writes a blank 1x1 PNG image, as nothing is drawn.
        /// </summary>
        public static void CaptureScreenshot(string filename)
        {
            File.WriteAllBytes(filename, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGNgYGAAAAAEAAH2FzhVAAAAAElFTkSuQmCC"));
        }
    }
}

namespace UnityEngine.Rendering
{
    public static class SplashScreen
    {
        public static bool isFinished
        {
            get { return true; }
        }
    }
}

namespace UnityEngine.Assertions
{
    /// <summary>
    /// Present because scripts import the namespace; no assertion is called.
    /// </summary>
    public static class Assert
    {
    }
}
