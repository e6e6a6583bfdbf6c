// Engine stand-in, not the engine: animator, particles, audio, camera, cursor, application,
// saved preferences, JSON, logging and the attributes. Nothing is drawn or heard; each keeps the
// state a screen or a speaker would show.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [NonSerialized] private Dictionary<int, object> parameters = new Dictionary<int, object>();
        /// <summary>The last trigger set, for the host and the tests.</summary>
        [NonSerialized] public string lastTrigger;

        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name) h = (h ^ c) * 16777619;
            return (int)h;
        }

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => parameters[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => parameters.TryGetValue(id, out object v) && v is bool b && b;
        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public void SetFloat(int id, float value) => parameters[id] = value;
        public float GetFloat(string name) => parameters.TryGetValue(StringToHash(name), out object v) && v is float f ? f : 0f;

        public void SetTrigger(string name)
        {
            // The trigger stays true until overwritten, since no state machine consumes it as
            // Unity's does after a transition, so GetBool on it then reads true.
            parameters[StringToHash(name)] = true;
            lastTrigger = name;
        }
    }

    public class ParticleSystem : Component
    {
        public float duration = 1f;
        [NonSerialized] private float elapsed;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            elapsed = 0f;
        }

        // The game's particle prefabs use the stop action Disable.
        internal override void Tick()
        {
            if (!isPlaying) return;
            elapsed += Time.deltaTime;
            if (elapsed < duration) return;
            isPlaying = false;
            gameObject.SetActive(false);
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioListener : Behaviour { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        [NonSerialized] private bool playing;
        [NonSerialized] private float startedAt;
        /// <summary>The last clip played as a one-shot, for the host and the tests.</summary>
        [NonSerialized] public AudioClip lastOneShot;

        public bool isPlaying => playing && clip != null && (loop || time < clip.length);
        public float time => playing ? Time.unscaledTime - startedAt : 0f;

        public void Play()
        {
            playing = true;
            startedAt = Time.unscaledTime;
        }

        public void Stop() => playing = false;
        public void PlayOneShot(AudioClip oneShot) => lastOneShot = oneShot;
    }

    public class Camera : Behaviour
    {
        public static Camera main => Engine.objects.Where(o => o.tag == "MainCamera" && o.activeInHierarchy)
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        // One screen pixel is one world unit, measured from the camera's position.
        public Vector3 ScreenToWorldPoint(Vector3 position) => transform.position + position;
    }

    public class Texture2D : Object
    {
        public int width, height;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object { }

    public enum CursorMode { Auto }

    public static class Cursor
    {
        public static Texture2D Texture { get; private set; }
        public static Vector2 Hotspot { get; private set; }

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode mode)
        {
            Texture = texture;
            Hotspot = hotspot;
        }
    }

    public static class Application
    {
        public static bool HasQuit { get; internal set; }

        public static string persistentDataPath
        {
            get
            {
                // The path comes from GAME_DATA_PATH or a folder under the user's home, and it is
                // created on each read, unlike Unity's fixed per-product folder.
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "TopDownShooter");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// This only sets HasQuit and the process keeps running, where a Unity player would close.
        /// </summary>
        public static void Quit() => HasQuit = true;
    }

    public static class PlayerPrefs
    {
        private static string File => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        private static Dictionary<string, float> Read()
            => System.IO.File.Exists(File) ? JsonSerializer.Deserialize<Dictionary<string, float>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, float>();

        public static float GetFloat(string key, float defaultValue) => Read().TryGetValue(key, out float v) ? v : defaultValue;

        public static void SetFloat(string key, float value)
        {
            Dictionary<string, float> all = Read();
            all[key] = value;
            // Each call reads and rewrites the whole JSON file at once, whereas Unity keeps values
            // in memory and writes them on Save or on quit.
            System.IO.File.WriteAllText(File, JsonSerializer.Serialize(all));
        }
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { SerializedFieldsOnly } }
        };

        // Public and [SerializeField] fields, no properties.
        private static void SerializedFieldsOnly(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            info.Properties.Clear();
            foreach (FieldInfo f in info.Type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                // A public field marked [NonSerialized] is still written here, unlike Unity's
                // JsonUtility, which skips it.
                if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                JsonPropertyInfo p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                p.Get = f.GetValue;
                p.Set = f.SetValue;
                info.Properties.Add(p);
            }
        }

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    public static class Debug
    {
        /// <summary>Every line logged since the world was reset, for the tests.</summary>
        public static readonly List<string> History = new List<string>();

        private static void Write(string line)
        {
            History.Add(line);
            Console.WriteLine(line);
        }

        public static void Log(object message) => Write(message?.ToString());
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Write("Warning: " + message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Write("Error: " + message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// The types are ignored, so AddComponent here adds no required components, where Unity
        /// adds them along with the one asked for.
        /// </summary>
        public RequireComponent(Type type) { }
        public RequireComponent(Type type, Type type2) { }
    }

    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName, menuName;
    }

    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }

    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> values = new Dictionary<string, float>();
        /// <summary>
        /// Any name is stored and true returned, while Unity returns false for a name that is not
        /// an exposed mixer parameter.
        /// </summary>
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent<T0>
    {
        private UnityAction<T0> listeners;
        public void AddListener(UnityAction<T0> call) => listeners += call;
        public void Invoke(T0 arg0) => listeners?.Invoke(arg0);
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

        public Sprite sprite;
        public Type type;
        public FillMethod fillMethod;
        private float fill = 1f;
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
    }

    public class RawImage : Behaviour
    {
        public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
    }

    public class Slider : Behaviour
    {
        [NonSerialized] public Events.UnityEvent<float> onValueChanged = new Events.UnityEvent<float>();
        private float current;

        public float value
        {
            get => current;
            set
            {
                // Unlike Unity's Slider, the value is not clamped to a range, which is 0 to 1 by
                // default there.
                if (current == value) return;
                current = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}

namespace UnityEngine.Tilemaps
{
    public class Tilemap : Behaviour
    {
        public bool boundsCompressed;
        public void CompressBounds() => boundsCompressed = true;
    }
}

namespace UnityEngine
{
    public class Grid : Behaviour { }
}

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        public struct CallbackContext
        {
            private readonly object value;
            public bool started { get; }

            /// <summary>Made by the host: the action's value and whether this is its started phase.</summary>
            public CallbackContext(object value, bool started)
            {
                this.value = value;
                this.started = started;
            }

            /// <summary>
            /// A value of another type gives default(T) here, while Unity's Input System throws
            /// when the requested type does not match the control's.
            /// </summary>
            public T ReadValue<T>() where T : struct => value is T v ? v : default;
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text;
    }
}
