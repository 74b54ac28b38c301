// Stand-in for Unity's platform services: log, application, screen, input, resources and JSON.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message, Object context) { Console.Error.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }

    public enum RuntimePlatform { Android, IPhonePlayer }

    public static class Application
    {
        /// <summary>The host plays the game's target phone.</summary>
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static bool isEditor;
        /// <summary>Stand-in only: the pages asked for and whether a quit was asked.</summary>
        public static List<string> OpenedURLs = new List<string>();
        public static bool QuitRequested;

        public static void OpenURL(string url)
        {
            Console.Error.WriteLine("Opened " + url);
            OpenedURLs.Add(url);
        }
        public static void Quit() { QuitRequested = true; }

        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DinoGame");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
    }

    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
    }

    public enum KeyCode { None, Escape }

    public struct Touch
    {
        public Vector2 position;
        public Vector2 deltaPosition;
    }

    /// <summary>The host sets this frame's input; key and button edges clear after the frame.</summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        public static Vector2 mouseScrollDelta;
        public static bool MouseHeld, MouseDown, MouseUp;
        public static HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        public static Touch[] touches = new Touch[0];

        public static int touchCount { get { return touches.Length; } }
        public static Touch GetTouch(int index) { return touches[index]; }

        public static bool GetKeyDown(KeyCode key) { return KeysDown.Contains(key); }
        /// <summary>
        /// Only button 0 is ever reported, while Unity also answers for the right and middle
        /// buttons.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && MouseHeld; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && MouseDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && MouseUp; }

        internal static void EndFrame()
        {
            KeysDown.Clear();
            MouseDown = MouseUp = false;
            mouseScrollDelta = Vector2.zero;
        }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    /// <summary>Loads text files from the Resources folder beside the program.</summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
            // Only the file name of the path is matched and its folders are ignored, and any type
            // other than TextAsset gives null. Unity loads by the full path and any asset type.
            foreach (var file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
            {
                return new TextAsset { text = File.ReadAllText(file), name = path } as T;
            }
            return null;
        }
    }

    /// <summary>JSON of public fields only, as Unity writes it; properties and [NonSerialized] fields are left out.</summary>
    public static class JsonUtility
    {
        static JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { OnlyFields } },
        };
        static JsonSerializerOptions pretty = new JsonSerializerOptions(options) { WriteIndented = true };

        static void OnlyFields(JsonTypeInfo info)
        {
            // Private [SerializeField] fields are dropped along with properties, while Unity's
            // JsonUtility writes them.
            if (info.Kind != JsonTypeInfoKind.Object) return;
            for (int i = info.Properties.Count - 1; i >= 0; i--)
            {
                var member = info.Properties[i].AttributeProvider;
                if (!(member is FieldInfo f) || f.IsNotSerialized) info.Properties.RemoveAt(i);
            }
        }

        public static string ToJson(object obj, bool prettyPrint = false)
        {
            return JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? pretty : options);
        }

        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, options);
        }
    }
}
