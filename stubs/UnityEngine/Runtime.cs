// Stand-in for the Unity engine's runtime services: Time, Input, Application, scenes, Debug,
// Random and PlayerPrefs (kept in a file under Application.persistentDataPath).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime => Engine.deltaTime;
        public static float fixedDeltaTime => Engine.FixedStep;
    }

    public enum KeyCode
    {
        Space,
        Escape
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.down.Contains(key);
    }

    public enum SystemLanguage
    {
        ChineseSimplified,
        ChineseTraditional,
        English
    }

    public static class Application
    {
        /// <summary>
        /// These are fixed values here, while Unity reads the version and product name from the
        /// project's player settings.
        /// </summary>
        public static string version => "1.0";
        public static string productName => "Game";
        public static string persistentDataPath => Engine.dataPath;

        /// <summary>From the machine's locale, read each time: LC_ALL, else LANG.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                string all = Environment.GetEnvironmentVariable("LC_ALL");
                string locale = (string.IsNullOrEmpty(all) ? Environment.GetEnvironmentVariable("LANG") : all) ?? "";
                if (locale.StartsWith("zh_TW") || locale.StartsWith("zh_HK") || locale.StartsWith("zh-Hant"))
                {
                    return SystemLanguage.ChineseTraditional;
                }
                return locale.StartsWith("zh") ? SystemLanguage.ChineseSimplified : SystemLanguage.English;
            }
        }

        public static void LoadLevel(int index) => Engine.RequestLoad(index);

        /// <summary>
        /// This only prints the address; Unity opens it with the system's browser or handler.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("[Application] OpenURL " + url);

        public static void Quit()
        {
            Console.WriteLine("[Application] Quit");
            Engine.QuitRequested = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Random
    {
        /// <summary>The maximum is exclusive.</summary>
        public static int Range(int min, int max) => Engine.random.Next(min, max);
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Unity keeps preferences in a platform store such as the registry or a plist; here every
        /// get reads the JSON file again and every set rewrites it.
        /// </summary>
        private static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        public static bool HasKey(string key) => SaveFile.Read(File).ContainsKey(key);

        public static float GetFloat(string key, float defaultValue) =>
            SaveFile.Read(File).TryGetValue(key, out string v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;

        public static int GetInt(string key, int defaultValue) =>
            SaveFile.Read(File).TryGetValue(key, out string v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;

        public static void SetFloat(string key, float value) => SetString(key, value.ToString(CultureInfo.InvariantCulture));

        public static void SetInt(string key, int value) => SetString(key, value.ToString(CultureInfo.InvariantCulture));

        public static void SetString(string key, string value) => SaveFile.Change(File, d => d[key] = value);

        public static void DeleteKey(string key) => SaveFile.Change(File, d => d.Remove(key));
    }

    /// <summary>A file of named strings, as JSON; shared with the Easy Save stand-in.</summary>
    internal static class SaveFile
    {
        internal static Dictionary<string, string> Read(string path) =>
            System.IO.File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(path)) : new Dictionary<string, string>();

        internal static void Change(string path, Action<Dictionary<string, string>> change)
        {
            Dictionary<string, string> values = Read(path);
            change(values);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            System.IO.File.WriteAllText(path, JsonSerializer.Serialize(values));
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        /// <summary>Loads at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.RequestLoad(sceneBuildIndex);

        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.activeScene };
    }
}

namespace UnityEngine.iOS
{
    public static class Device
    {
        public static bool RequestStoreReview()
        {
            Console.WriteLine("[iOS] store review requested");
            return true;
        }
    }
}
