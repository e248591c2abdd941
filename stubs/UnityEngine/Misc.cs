// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement, UnityEngine.Rendering): Time,
// Input, Application, Camera, renderers, audio, assets, Resources, PlayerPrefs and SceneManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            // The frame step is read from Engine.FrameTime, not measured from the real time
            // between frames as in Unity.
            unscaledDeltaTime = Engine.FrameTime;
            deltaTime = Engine.FrameTime * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            timeScale = 1f;
            deltaTime = unscaledDeltaTime = time = 0f;
            frameCount = 0;
        }
    }

    public enum KeyCode
    {
        None = 0,
        A = 97,
        D = 100,
        W = 119,
    }

    /// <summary>Keys as the host holds them (Engine.SetKey).</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
        static HashSet<KeyCode> _pressedSinceFrame = new HashSet<KeyCode>();
        static HashSet<KeyCode> _downThisFrame = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => _held.Contains(key);

        /// <summary>True in the first frame after the key became held.</summary>
        public static bool GetKeyDown(KeyCode key) => _downThisFrame.Contains(key);

        internal static void Set(KeyCode key, bool held)
        {
            if (held && _held.Add(key)) _pressedSinceFrame.Add(key);
            if (!held) _held.Remove(key);
        }

        internal static void NextFrame()
        {
            _downThisFrame = _pressedSinceFrame;
            _pressedSinceFrame = new HashSet<KeyCode>();
        }

        internal static void Reset()
        {
            _held.Clear();
            _pressedSinceFrame.Clear();
            _downThisFrame.Clear();
        }
    }

    public enum SystemLanguage { English = 10, Korean = 23, Unknown = 42 }

    public static class Application
    {
        public static int targetFrameRate = -1;

        /// <summary>Korean where the environment's LANG starts with "ko", else English.</summary>
        public static SystemLanguage systemLanguage =>
            (Environment.GetEnvironmentVariable("LANG") ?? "").StartsWith("ko", StringComparison.OrdinalIgnoreCase)
                ? SystemLanguage.Korean : SystemLanguage.English;
    }

    /// <summary>An orthographic camera looking at a 1280x720 screen.</summary>
    public class Camera : Behaviour
    {
        internal const float ScreenWidth = 1280f, ScreenHeight = 720f;

        public bool orthographic = true;   // always drawn orthographic here
        public float orthographicSize = 5f;

        /// <summary>The first active, enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (var c in Engine.LiveComponents())
                    if (c is Camera cam && cam.isActiveAndEnabled && cam.gameObject.tag == "MainCamera") return cam;
                return null;
            }
        }

        float HalfHeight => orthographicSize;
        float HalfWidth => orthographicSize * ScreenWidth / ScreenHeight;

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            // Only the camera's position shifts the point; its rotation is ignored here, unlike
            // Unity, which applies the camera's full view and projection.
            Vector3 c = transform.position;
            return new Vector3(
                (world.x - c.x) / (2f * HalfWidth) * ScreenWidth + ScreenWidth / 2f,
                (world.y - c.y) / (2f * HalfHeight) * ScreenHeight + ScreenHeight / 2f,
                world.z - c.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            Vector3 c = transform.position;
            return new Vector3(
                c.x + (screen.x - ScreenWidth / 2f) / ScreenWidth * 2f * HalfWidth,
                c.y + (screen.y - ScreenHeight / 2f) / ScreenHeight * 2f * HalfHeight,
                c.z + screen.z);
        }
    }

    public class Renderer : Component
    {
        [SerializeField] bool _enabled = true;
        public bool enabled { get => _enabled; set => _enabled = value; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer
    {
        [NonSerialized] readonly Dictionary<int, object> _properties = new Dictionary<int, object>();

        /// <summary>Keeps a copy of the block's values.</summary>
        public void SetPropertyBlock(MaterialPropertyBlock block)
        {
            _properties.Clear();
            foreach (var kv in block._values) _properties[kv.Key] = kv.Value;
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest._values.Clear();
            foreach (var kv in _properties) dest._values[kv.Key] = kv.Value;
        }
    }

    public class TrailRenderer : Renderer
    {
        /// <summary>
        /// This stub does nothing, whereas Unity's TrailRenderer.Clear removes every point of the
        /// trail.
        /// </summary>
        public void Clear() { }
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<int, object> _values = new Dictionary<int, object>();

        public void SetColor(int nameID, Color value) => _values[nameID] = value;
        public void SetFloat(int nameID, float value) => _values[nameID] = value;
        public float GetFloat(int nameID) => _values.TryGetValue(nameID, out var v) && v is float f ? f : 0f;
    }

    public static class Shader
    {
        static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();

        public static int PropertyToID(string name)
        {
            if (!_ids.TryGetValue(name, out var id)) _ids[name] = id = _ids.Count + 1;
            return id;
        }
    }

    /// <summary>A blank placeholder: the art is missing.</summary>
    public class Sprite : Object { }

    /// <summary>A blank placeholder: the sound is missing.</summary>
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        /// <summary>Every clip PlayOneShot played, in order.</summary>
        public List<AudioClip> playedClips { get; } = new List<AudioClip>();

        /// <summary>
        /// The clip is only recorded and volumeScale is ignored; Unity plays the clip at that
        /// volume scale.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) => playedClips.Add(clip);
    }

    public static class Resources
    {
        static readonly Dictionary<(Type, string), Object> _assets = new Dictionary<(Type, string), Object>();

        /// <summary>A blank placeholder asset named by the path (the same one for the same path).</summary>
        public static T Load<T>(string path) where T : Object
        {
            // GameObject and Component types always give null here, and every other type gets a
            // new placeholder even for a path with no asset. Unity returns the asset stored at the
            // path and gives null only when nothing is found there.
            if (typeof(GameObject).IsAssignableFrom(typeof(T)) || typeof(Component).IsAssignableFrom(typeof(T)))
                return null;
            if (!_assets.TryGetValue((typeof(T), path), out var asset))
            {
                asset = (Object)Activator.CreateInstance(typeof(T), true);
                asset.name = path;
                _assets[(typeof(T), path)] = asset;
            }
            return (T)asset;
        }

        /// <summary>
        /// This stub does nothing and returns void; Unity unloads unreferenced assets and returns
        /// an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }

    /// <summary>Kept in a file (env PLAYERPREFS_FILE, else PlayerPrefs.txt in the working folder), written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, (char type, string value)> _data;
        static string _path;

        internal static void DropCache() => _data = null;

        static Dictionary<string, (char type, string value)> Data
        {
            get
            {
                if (_data != null) return _data;
                _path = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
                if (string.IsNullOrEmpty(_path)) _path = Path.Combine(Directory.GetCurrentDirectory(), "PlayerPrefs.txt");
                _data = new Dictionary<string, (char, string)>();
                if (File.Exists(_path))
                    foreach (var line in File.ReadAllLines(_path))
                    {
                        var parts = line.Split('\t');
                        if (parts.Length == 3 && parts[0].Length == 1)
                            _data[Unescape(parts[1])] = (parts[0][0], Unescape(parts[2]));
                    }
                return _data;
            }
        }

        static void Write()
        {
            var sb = new StringBuilder();
            foreach (var kv in _data)
                sb.Append(kv.Value.type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value.value)).Append('\n');
            File.WriteAllText(_path, sb.ToString());
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }

        static void Set(string key, char type, string value)
        {
            Data[key] = (type, value);
            Write();
        }

        public static void SetInt(string key, int value) => Set(key, 'i', value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, 's', value ?? "");

        public static int GetInt(string key, int defaultValue = 0) =>
            Data.TryGetValue(key, out var v) && v.type == 'i' ? int.Parse(v.value, System.Globalization.CultureInfo.InvariantCulture) : defaultValue;

        public static string GetString(string key, string defaultValue = "") =>
            Data.TryGetValue(key, out var v) && v.type == 's' ? v.value : defaultValue;

        public static bool HasKey(string key) => Data.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            if (Data.Remove(key)) Write();
        }

        public static void DeleteAll()
        {
            Data.Clear();
            Write();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>Loads at the end of the frame: the builder the host registered for the name runs.</summary>
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);

        public static Scene GetActiveScene() => new Scene { name = Engine._activeScene };
    }
}

namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
        public int sortingOrder;
    }
}
