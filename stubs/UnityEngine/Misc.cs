// Stand-in for UnityEngine (Unity engine): Resources and views, blank assets, asset bundles,
// Application, PlayerPrefs, Input, engine components (audio, animation, light, physics, canvas),
// enums and attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    // ---- Resources and views ----
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance;
            path = path.Replace('\\', '/').Trim('/');
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var go = View(path);
                if (go is null) return null;
                return type == typeof(GameObject) ? go : go.GetComponent(type);
            }
            if (type == typeof(Object)) return (Object)View(path) ?? Text(path, ".json");
            if (type == typeof(TextAsset)) return Text(path, ".json", ".txt", ".bytes", ".csv");
            string key = type.FullName + ":" + path;
            // Unlike Unity, which returns null when no asset exists at the path, any other type
            // gets a blank object named after the path. That object is made once per type and
            // path, is cached, and is never null.
            if (!cache.TryGetValue(key, out var o)) cache[key] = o = Placeholder(type, path);
            return o;
        }
        /// <summary>
        /// Finishes at once: the asset is loaded synchronously and isDone is already true, whereas
        /// Unity completes the request over later frames.
        /// </summary>
        public static ResourceRequest LoadAsync(string path) => new ResourceRequest { asset = Load(path) };

        internal static Object Placeholder(Type type, string name)
        {
            var o = (Object)Activator.CreateInstance(type, true);
            o._name = name;
            return o;
        }

        static TextAsset Text(string path, params string[] exts)
        {
            foreach (var e in exts)
            {
                string f = Path.Combine(Engine.ResourcesPath, path + e);
                if (File.Exists(f)) return new TextAsset(File.ReadAllText(f)) { _name = Path.GetFileName(path) };
            }
            return null;
        }

        static GameObject View(string path)
        {
            if (cache.TryGetValue("view:" + path, out var o)) return (GameObject)o;
            string file = Path.Combine(Engine.ResourcesPath, path + ".txt");
            if (!File.Exists(file)) return null;
            var go = Build(file);
            cache["view:" + path] = go;
            return go;
        }

        // One object a line, two spaces a level: "Name: Comp1 Comp2"; a trailing "!" on the name
        // starts it inactive; "pos=X,Y", "size=W,H" and "scale=S" set its layout; "#" lines are comments.
        static GameObject Build(string file)
        {
            var lines = File.ReadAllLines(file);
            var stack = new List<GameObject>();
            GameObject root = null;
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].TrimEnd();
                string body = line.TrimStart(' ');
                if (body.Length == 0 || body.StartsWith("#")) continue;
                int sp = line.Length - body.Length;
                string where = $"{file}:{i + 1}: ";
                if (sp % 2 != 0 || sp / 2 > stack.Count) throw new FormatException(where + "bad indentation");
                if (sp == 0 && root is not null) throw new FormatException(where + "a view has one root object");
                int colon = body.IndexOf(':');
                string name = (colon < 0 ? body : body.Substring(0, colon)).Trim();
                bool inactive = name.EndsWith("!");
                if (inactive) name = name.Substring(0, name.Length - 1).TrimEnd();
                var g = new GameObject(name, true, false) { _activeSelf = !inactive };
                if (sp > 0) g.transform.Attach(stack[sp / 2 - 1].transform);
                else root = g;
                stack.RemoveRange(sp / 2, stack.Count - sp / 2);
                stack.Add(g);
                if (colon < 0) continue;
                foreach (var cn in body.Substring(colon + 1).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (cn.Contains('='))
                    {
                        var v = cn.Substring(cn.IndexOf('=') + 1).Split(',').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
                        if (cn.StartsWith("pos=")) g.transform.localPosition = new Vector3(v[0], v[1], 0);
                        else if (cn.StartsWith("size=")) ((RectTransform)g.transform).sizeDelta = new Vector2(v[0], v[1]);
                        else if (cn.StartsWith("scale=")) g.transform.localScale = new Vector3(v[0], v[0], v[0]);
                        else throw new FormatException(where + "unknown setting '" + cn + "'");
                        continue;
                    }
                    g.AddComponent(FindType(cn) ?? throw new FormatException(where + "unknown component '" + cn + "'"));
                }
            }
            return root ?? throw new FormatException(file + ": empty view");
        }

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static bool loadedReferences;
        internal static Type FindType(string name)
        {
            if (types.TryGetValue(name, out var t)) return t;
            t = Search(name);
            if (t == null && !loadedReferences)
            {
                loadedReferences = true;
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies().ToArray())
                    foreach (var r in a.GetReferencedAssemblies())
                        try { Assembly.Load(r); } catch { }
                t = Search(name);
            }
            if (t != null) types[name] = t;
            return t;
        }
        static Type Search(string name)
        {
            Type simple = null;
            var engine = typeof(Component).Assembly;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a != engine && !a.GetReferencedAssemblies().Any(r => r.Name == engine.GetName().Name)) continue;
                Type[] ts;
                try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types; }
                foreach (var t in ts)
                {
                    if (t == null || t.IsAbstract || !typeof(Component).IsAssignableFrom(t)) continue;
                    if (t.FullName == name) return t;
                    if (simple == null && t.Name == name) simple = t;
                }
            }
            return simple;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; } = true;
    }
    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
    public class AssetBundleCreateRequest : AsyncOperation { }

    // ---- blank assets ----
    public class Sprite : Object { internal Sprite() { } }
    public class AudioClip : Object { internal AudioClip() { } }
    public class Shader : Object
    {
        internal Shader() { }
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
        public static Shader Find(string name)
        {
            // Any name gives a blank shader, cached by name, where Unity returns null for a shader
            // it cannot find.
            if (!found.TryGetValue(name, out var s)) found[name] = s = new Shader { _name = name };
            return s;
        }
    }
    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        internal Material() { }
        public Material(Shader shader) { _name = shader?.name; }
        public Material(Material source) { _name = source.name; props = new Dictionary<string, object>(source.props); }
        public void SetVector(string name, Vector4 value) => props[name] = value;
    }
    public class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        public override string ToString() => text;
    }
    public class AssetBundle : Object
    {
        internal AssetBundle() { }
        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));
        /// <summary>
        /// Loads no content: GameObjects and components come back null, and any other type gets a
        /// blank placeholder whether or not the bundle holds that name.
        /// </summary>
        public Object LoadAsset(string name, Type type) =>
            type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) ? null : Resources.Placeholder(type, name);
    }

    // ---- application, settings, input ----
    public static class Application
    {
        public static string streamingAssetsPath => Engine.StreamingAssetsPath;
        public static string persistentDataPath => Engine.PersistentDataPath;
        /// <summary>
        /// Fixed here, whatever the host is.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        /// <summary>
        /// Read from the GAME_LANGUAGE environment variable, case-insensitive, falling back to
        /// English, instead of from the operating system.
        /// </summary>
        public static SystemLanguage systemLanguage =>
            Enum.TryParse(Environment.GetEnvironmentVariable("GAME_LANGUAGE"), true, out SystemLanguage l) ? l : SystemLanguage.English;
        /// <summary>
        /// Only logs the address; nothing is opened.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }

    // Values kept in <PersistentDataPath>/PlayerPrefs.txt ("key<TAB>type<TAB>value" lines), rewritten on every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, (char type, string value)> data;
        static string loadedFrom;
        static string File => Path.Combine(Engine.PersistentDataPath, "PlayerPrefs.txt");
        static string Esc(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unesc(string s)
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
        static Dictionary<string, (char, string)> Data
        {
            get
            {
                if (data != null && loadedFrom == File) return data;
                data = new Dictionary<string, (char, string)>();
                loadedFrom = File;
                if (System.IO.File.Exists(loadedFrom))
                    foreach (var line in System.IO.File.ReadAllLines(loadedFrom))
                    {
                        var p = line.Split('\t');
                        if (p.Length == 3 && p[1].Length == 1) data[Unesc(p[0])] = (p[1][0], Unesc(p[2]));
                    }
                return data;
            }
        }
        static void Set(string key, char type, string value) { Data[key] = (type, value); Save(); }
        static bool Get(string key, char type, out string value)
        {
            value = null;
            if (!Data.TryGetValue(key, out var v) || v.Item1 != type) return false;
            value = v.Item2;
            return true;
        }
        public static void SetString(string key, string value) => Set(key, 's', value ?? "");
        public static void SetInt(string key, int value) => Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, 's', out var v) ? v : defaultValue;
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Get(key, 'i', out var v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static void Save()
        {
            var d = Data;
            Directory.CreateDirectory(Path.GetDirectoryName(loadedFrom));
            System.IO.File.WriteAllLines(loadedFrom, d.Select(kv => Esc(kv.Key) + "\t" + kv.Value.Item1 + "\t" + Esc(kv.Value.Item2)));
        }
    }

    public static class Input
    {
        /// <summary>
        /// Always false here: no key input is read.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => false;
        /// <summary>
        /// Only button 0 is known, fed from the frames the engine loop records; other buttons are
        /// always false.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && Engine.downFrame == Engine.frameCount;
        public static bool GetMouseButtonUp(int button) => button == 0 && Engine.upFrame == Engine.frameCount;
        public static Vector3 mousePosition => Engine.pointer;
    }

    // Rects are centred on their transform's world position; no camera maths.
    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // Always succeeds and ignores the camera, rotation and scale; the result is only the
            // offset from the rect's world position.
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            var r = rect.rect;
            var p = screenPoint - (Vector2)rect.position;
            return p.x >= r.xMin && p.x <= r.xMax && p.y >= r.yMin && p.y <= r.yMax;
        }
        public static Bounds CalculateRelativeRectTransformBounds(Transform root, Transform child)
        {
            // Uses only the child's own rect, not its descendants, and applies neither scale nor
            // rotation.
            Vector2 size = child is RectTransform rt ? rt.sizeDelta : Vector2.zero;
            Vector2 c = child is RectTransform r2 ? r2.rect.center : Vector2.zero;
            Vector3 center = child.position - root.position + (Vector3)c;
            return new Bounds(new Vector3(center.x, center.y, 0), new Vector3(size.x, size.y, 0));
        }
    }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    // ---- engine components ----
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying { get; private set; }
        // Stand-in record: the name of the last clip played (Play or PlayOneShot), and all of them in order.
        public string LastPlayed;
        public readonly List<string> Played = new List<string>();
        void Record(AudioClip c) { if (c == null) return; LastPlayed = c.name; Played.Add(c.name); }
        /// <summary>
        /// Plays no sound; isPlaying stays true until Stop, because no clip ever ends.
        /// </summary>
        public void Play() { if (clip == null) return; isPlaying = true; Record(clip); }
        public void PlayOneShot(AudioClip clip) => Record(clip);
        public void Stop() => isPlaying = false;
    }
    public class Animation : Behaviour
    {
        /// <summary>
        /// Plays nothing and always reports success.
        /// </summary>
        public bool Play() => true;
    }
    public class Light : Behaviour { }
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        /// <summary>
        /// Only Impulse has an effect, and it adds the force to velocity with no mass division;
        /// nothing moves the body. AddRelativeForce also ignores rotation.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode) { if (mode == ForceMode2D.Impulse) velocity += force; }
        public void AddRelativeForce(Vector2 relativeForce, ForceMode2D mode) => AddForce(relativeForce, mode);
    }
    public class Camera : Behaviour { }
    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    // ---- enums and attributes ----
    public enum RuntimePlatform { WindowsPlayer = 2, WindowsEditor = 7, Android = 11, LinuxPlayer = 13 }
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }
    public enum KeyCode { Escape = 27 }
    public enum ForceMode2D { Impulse = 1 }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}
