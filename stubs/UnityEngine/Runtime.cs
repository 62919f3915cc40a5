// Stand-in for the game engine's runtime services (UnityEngine): game time, logging, random
// numbers, paths, the screen, touch input and Resources. Resources reads
// <dataPath>/Resources/<path>.*: a .bytes file is a TextAsset; a .json file names its script type
// ("script") and fills that asset's fields by name through Newtonsoft.Json; a Sprite, AudioClip or
// AnimationClip it names is a blank placeholder of that name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Game time, stepped by the host: deltaTime is the step times timeScale.
    /// </summary>
    public static class Time
    {
        public static float timeScale = 1f;

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            deltaTime = step * timeScale;
            time += deltaTime;
            unscaledTime += step;
        }

        internal static void Reset()
        {
            timeScale = 1f;
            deltaTime = unscaledDeltaTime = time = unscaledTime = 0;
            frameCount = 0;
        }
    }

    /// <summary>
    /// Prints to standard error unless the logger is switched off.
    /// </summary>
    public static class Debug
    {
        public static readonly Logger logger = new Logger();

        public static void Log(object message)
        {
            Write(message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write(string.Format(format, args));
        }

        public static void LogWarning(object message)
        {
            Write("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Write("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Write("Exception: " + exception);
        }

        private static void Write(object message)
        {
            if (logger.logEnabled)
            {
                Console.Error.WriteLine(message);
            }
        }
    }

    public sealed class Logger
    {
        public bool logEnabled = true;
    }

    public static class Random
    {
        private static System.Random s_random = new System.Random();

        public static void InitState(int seed)
        {
            s_random = new System.Random(seed);
        }

        /// <summary>
        /// From min up to max, max excluded.
        /// </summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : s_random.Next(min, max);
        }

        /// <summary>
        /// From min to max, both included.
        /// </summary>
        public static float Range(float min, float max)
        {
            return min + (float)(s_random.Next(0, (1 << 24) + 1) / (double)(1 << 24)) * (max - min);
        }
    }

    public static class Application
    {
        /// <summary>
        /// A folder outside the repository that survives between runs; tests give each test its
        /// own.
        /// </summary>
        public static string persistentDataPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "shaft-fall");

        /// <summary>
        /// The folder beside the build that holds Resources/.
        /// </summary>
        public static string dataPath = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');

        public static void OpenURL(string url)
        {
            Console.WriteLine("[url] " + url);
        }
    }

    public static class Screen
    {
        public static int width = 720;
        public static int height = 1280;
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>
    /// Touches are set by the host for the frames of a drag.
    /// </summary>
    public static class Input
    {
        private static Touch[] s_touches = new Touch[0];

        public static int touchCount
        {
            get { return s_touches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            return s_touches[index];
        }

        public static void SetTouches(params Touch[] touches)
        {
            s_touches = touches;
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
    }

    public class TextAsset : Object
    {
        public byte[] bytes;
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>();

        private static readonly JsonSerializer s_json = new JsonSerializer
        {
            ContractResolver = new FieldResolver(),
            Converters = { new PlaceholderConverter() },
        };

        public static Object Load(string path)
        {
            return Load<Object>(path);
        }

        /// <summary>
        /// A .json asset is read once and then shared; a .bytes file is read anew each time.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(Path.Combine(Application.dataPath, "Resources"), path);
            Object asset;
            if (File.Exists(file + ".bytes"))
            {
                return new TextAsset { name = Path.GetFileName(path), bytes = File.ReadAllBytes(file + ".bytes") } as T;
            }
            if (!s_assets.TryGetValue(path, out asset) && File.Exists(file + ".json"))
            {
                JObject json = JObject.Parse(File.ReadAllText(file + ".json"));
                string script = (string)json["script"];
                Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(script)).First(t => t != null);
                asset = (Object)Activator.CreateInstance(type, true);
                asset.name = Path.GetFileName(path);
                s_json.Populate(json.CreateReader(), asset);
                s_assets[path] = asset;
            }
            return asset as T;
        }

        /// <summary>
        /// Fills public and [SerializeField] fields by name, as the engine's serializer does.
        /// </summary>
        private class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return objectType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => (f.IsPublic && !f.IsNotSerialized) || f.IsDefined(typeof(SerializeField), true))
                    .Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                return property;
            }
        }

        /// <summary>
        /// Reads a name into a blank placeholder asset (a sprite, a sound or an animation).
        /// </summary>
        private class PlaceholderConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return typeof(Object).IsAssignableFrom(objectType);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null)
                {
                    return null;
                }
                var placeholder = (Object)Activator.CreateInstance(objectType, true);
                placeholder.name = (string)reader.Value;
                return placeholder;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }
        }
    }
}
