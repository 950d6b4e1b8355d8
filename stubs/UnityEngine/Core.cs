/*
 * Stand-in for the engine's core value types and services: logging, math, random numbers, vectors, colors,
 * the screen (a fixed 1920x1080), the application's data folder and URL opening, resources, player prefs, JSON.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// Unity sends these messages to its own log and console, while here every level is written to
    /// standard error, with "Warning: ", "Error: " or "Exception: " in front instead of a log type.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.Error.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine("Exception: " + exception);
        }
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);

        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;

        public static float Clamp01(float value) => Clamp(value, 0f, 1f);

        public static float Min(float a, float b) => a < b ? a : b;

        public static float Max(float a, float b) => a > b ? a : b;

        public static float Pow(float f, float p) => (float)Math.Pow(f, p);

        public static int RoundToInt(float f) => (int)Math.Round(f);

        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
    }

    public static class Random
    {
        /// <summary>
        /// Unity's float Range includes max, but the float Range here scales NextDouble, which
        /// stays below 1, so max comes out only through float rounding.
        /// </summary>
        private static readonly System.Random _random = new System.Random();

        // Float range: min to max.
        public static float Range(float min, float max) => min + (float)_random.NextDouble() * (max - min);

        // Int range: min included, max excluded.
        public static int Range(int min, int max) => max > min ? _random.Next(min, max) : min;

        [Obsolete("Use Random.Range instead")]
        public static int RandomRange(int min, int max) => Range(min, max);
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 negativeInfinity => new Vector2(float.NegativeInfinity, float.NegativeInfinity);

        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => a + (b - a) * Mathf.Clamp01(t);

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator *(float d, Vector2 a) => a * d;

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y);
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Vector3(float x, float y) : this(x, y, 0f)
        {
        }

        public static Vector3 negativeInfinity =>
            new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1f, 1f, 1f, 1f);

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }

    public struct Rect
    {
        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public float x { get; set; }
        public float y { get; set; }
        public float width { get; set; }
        public float height { get; set; }

        public Vector2 position
        {
            get { return new Vector2(x, y); }
            set { x = value.x; y = value.y; }
        }

        public float xMin => x;
        public float xMax => x + width;
        public float yMin => y;
        public float yMax => y + height;

        public override string ToString() => string.Format(CultureInfo.InvariantCulture,
            "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
    }

    public struct Bounds
    {
        public Vector3 size { get; set; }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        /// <summary>
        /// Unity reports the real display or window size, while here width and height are always
        /// 1920 and 1080, and currentResolution repeats the same two numbers.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
        public static Resolution currentResolution => new Resolution { width = width, height = height };
    }

    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    public static class Application
    {
        // The setting PERSISTENT_DATA_PATH, read on every use (a folder under the temp dir when unset); created if missing.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Path.GetTempPath(), "game-data");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        // No browser here: the URL is printed for the user.
        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL: " + url);
        }
    }

    public static class Resources
    {
        // Text assets come from <output>/Resources/<path>.json (or .txt); other kinds of asset are not loaded.
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) != typeof(TextAsset))
            {
                return null;
            }
            foreach (string extension in new[] { ".json", ".txt" })
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + extension);
                if (File.Exists(file))
                {
                    return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) } as T;
                }
            }
            return null;
        }

        /// <summary>
        /// Unity unloads unused assets in the background, while here nothing is unloaded and the
        /// operation is already done, so a coroutine that yields it resumes on the next frame.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation { isDone = true };
        }
    }

    // Kept in prefs.json under the data path; every change is written at once.
    public static class PlayerPrefs
    {
        private class Data
        {
            public Dictionary<string, int> Ints = new Dictionary<string, int>();
            public Dictionary<string, string> Strings = new Dictionary<string, string>();
        }

        private static Data _data;
        private static string _file;

        private static Data Prefs
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "prefs.json");
                if (_data == null || file != _file)
                {
                    _file = file;
                    _data = File.Exists(file) ? JsonConvert.DeserializeObject<Data>(File.ReadAllText(file)) : new Data();
                }
                return _data;
            }
        }

        // Forgets the loaded values (EngineHost.Reset), so the next use reads the file again.
        internal static void ResetCache()
        {
            _data = null;
            _file = null;
        }

        public static int GetInt(string key, int defaultValue = 0) =>
            Prefs.Ints.TryGetValue(key, out int value) ? value : defaultValue;

        public static string GetString(string key, string defaultValue = "") =>
            Prefs.Strings.TryGetValue(key, out string value) ? value : defaultValue;

        public static void SetInt(string key, int value)
        {
            Prefs.Strings.Remove(key);
            Prefs.Ints[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            Prefs.Ints.Remove(key);
            Prefs.Strings[key] = value;
            Save();
        }

        public static void Save()
        {
            Data data = Prefs;
            File.WriteAllText(_file, JsonConvert.SerializeObject(data));
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Newtonsoft also fills public properties and dictionaries, which Unity's JsonUtility
        /// leaves untouched, so the same JSON can load more data here than in the engine.
        /// </summary>
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }
}

namespace UnityEngine.Assertions
{
    // The game imports this namespace; nothing in it is called.
    public static class Assert
    {
    }
}
