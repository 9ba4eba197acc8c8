// Stand-in for the Unity engine (UnityEngine and UnityEngine.SceneManagement): the members the plugin calls,
// plus the host's side: time, screen size, keys, clicks, what a frame drew and the sounds played.
// Nothing is rasterised or heard; GUI calls record text, screen rect and alpha for the host to print.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private bool _destroyed;
        public string name;
        // As in the engine, a destroyed object compares equal to null.
        public static bool operator ==(Object x, Object y) => ReferenceEquals(Alive(x), Alive(y));
        public static bool operator !=(Object x, Object y) => !(x == y);
        private static Object Alive(Object o) => o is null || o._destroyed ? null : o;
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();
        // Destroying a GameObject sends OnDestroy to its components and destroys them with it.
        public static void Destroy(Object obj)
        {
            // Destruction takes effect at once here, whereas Unity delays it until after the
            // current frame's update loop.
            if (obj is GameObject go) { go.SendMessage("OnDestroy"); foreach (var c in go.Components) c._destroyed = true; }
            obj._destroyed = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this }; Components.Add(component);
            // Only Awake runs here, whereas Unity also sends OnEnable at this point and Start
            // before the object's first Update.
            Call(component, "Awake"); return component;
        }
        // Calls the method, private too, on each component that has it; the host runs frames with it.
        public void SendMessage(string methodName) { foreach (var c in Components.ToArray()) Call(c, methodName); }
        private static void Call(Component c, string methodName) => c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(c, null);
    }

    public class Component : Object { public GameObject gameObject { get; internal set; } }
    public class MonoBehaviour : Component { }

    public sealed class AudioSource : Component
    {
        public bool playOnAwake = true;
        public float spatialBlend, volume = 1f;
        public static readonly List<AudioClip> played = new List<AudioClip>();
        public void PlayOneShot(AudioClip clip)
        {
            played.Add(clip);
            Console.WriteLine($"[Sound] {clip.name}: {clip.samples} samples at {clip.frequency} Hz, loudest sample {clip.Loudest:0.000}");
        }
    }

    public sealed class AudioClip : Object
    {
        private float[] _data;
        public int samples, channels, frequency;
        public float Loudest => _data.Max(Math.Abs);
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, _data = new float[lengthSamples * channels] };
        public bool SetData(float[] data, int offsetSamples) { Array.Copy(data, 0, _data, offsetSamples * channels, data.Length); return true; }
    }

    public enum TextureFormat { RGBA32 = 4 }
    public enum FilterMode { Point, Bilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public class Texture : Object { public FilterMode filterMode = FilterMode.Bilinear; public TextureWrapMode wrapMode; }
    public sealed class Texture2D : Texture
    {
        private Color32[] _pixels;
        /// <summary>
        /// Width, height, format and the mip flag are all ignored, whereas Unity allocates a
        /// texture of that size and format.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { }
        public static Texture2D whiteTexture { get; } = new Texture2D(4, 4, TextureFormat.RGBA32, false);
        public void SetPixels32(Color32[] colors) => _pixels = (Color32[])colors.Clone();
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
    }

    public struct Vector2 { public float x, y; public Vector2(float x, float y) { this.x = x; this.y = y; } }
    public struct Vector3 { public float x, y, z; public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; } }
    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1f, 1f, 1f);
        public static Color black => new Color(0f, 0f, 0f);
    }
    public struct Color32 { public byte r, g, b, a; public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; } }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public float xMax => x + width;
        public float yMax => y + height;
        public Vector2 center => new Vector2(x + width / 2f, y + height / 2f);
        public bool Contains(Vector2 point) => point.x >= x && point.x < xMax && point.y >= y && point.y < yMax;
    }

    // Holds a scale only, the one kind of matrix the plugin builds.
    public struct Matrix4x4
    {
        public float m00, m11, m22;
        public static Matrix4x4 identity => Scale(new Vector3(1f, 1f, 1f));
        public static Matrix4x4 Scale(Vector3 vector) => new Matrix4x4 { m00 = vector.x, m11 = vector.y, m22 = vector.z };
        public Vector3 MultiplyPoint(Vector3 point) => new Vector3(m00 * point.x, m11 * point.y, m22 * point.z);
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Abs(float f) => Math.Abs(f);
        public static float Min(float a, float b) => a < b ? a : b;
        public static float Clamp01(float value) => value < 0f ? 0f : value > 1f ? 1f : value;
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
        // Math.Round rounds halves to even, as the engine does.
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }

    /// <summary>
    /// A writable field that the host sets, whereas Unity's is a read-only property that advances
    /// by itself each frame.
    /// </summary>
    public static class Time { public static float unscaledTime; }
    public static class Screen { public static int width = 1280, height = 720; }

    public enum KeyCode { None = 0, F6 = 287, F8 = 289, F9 = 290, F10 = 291 }
    public static class Input
    {
        // The host marks keys pressed for one frame.
        public static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);
    }

    public enum FontStyle { Normal, Bold }
    public enum TextClipping { Overflow, Clip }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public sealed class GUIStyleState { public Color textColor = Color.white; }
    public sealed class GUIStyle
    {
        public FontStyle fontStyle; public bool wordWrap; public TextClipping clipping; public int fontSize; public TextAnchor alignment;
        public GUIStyleState normal = new GUIStyleState();
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            fontStyle = other.fontStyle; wordWrap = other.wordWrap; clipping = other.clipping; fontSize = other.fontSize; alignment = other.alignment;
            normal = new GUIStyleState { textColor = other.normal.textColor };
        }
    }
    public sealed class GUISkin { public readonly GUIStyle label = new GUIStyle(), button = new GUIStyle { alignment = TextAnchor.MiddleCenter }; }

    // One thing a frame drew: its kind, text, rect on the screen and text alpha.
    public struct Drawn { public string kind, text; public Rect rect; public float alpha; }

    public static class GUI
    {
        public static GUISkin skin { get; } = new GUISkin();
        public static Matrix4x4 matrix = Matrix4x4.identity;
        /// <summary>
        /// Only stored here, whereas Unity uses it to order drawing and clicks across scripts.
        /// </summary>
        public static int depth;
        public static Color color = Color.white;
        // The host's side: what this frame drew, and a click at a screen point that one control takes.
        public static readonly List<Drawn> drawn = new List<Drawn>();
        public static Vector2? click;

        public static void DrawTexture(Rect position, Texture image) => Record("Texture", null, position, color.a);
        public static void Label(Rect position, string text, GUIStyle style) => Record("Label", text, position, style.normal.textColor.a * color.a);
        public static bool Button(Rect position, string text, GUIStyle style) => Clicked(Record("Button", text, position, style.normal.textColor.a * color.a), out _);
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
        {
            if (Clicked(ToScreen(position), out float at)) value = Mathf.Lerp(leftValue, rightValue, at);
            Record("Slider", value.ToString("0.###"), position, color.a); return value;
        }
        public static bool Toggle(Rect position, bool value, string text)
        {
            if (Clicked(ToScreen(position), out _)) value = !value;
            Record(value ? "Toggle [x]" : "Toggle [ ]", text, position, color.a); return value;
        }

        private static Rect ToScreen(Rect r)
        {
            Vector3 min = matrix.MultiplyPoint(new Vector3(r.x, r.y, 0f)), max = matrix.MultiplyPoint(new Vector3(r.xMax, r.yMax, 0f));
            return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
        }
        private static Rect Record(string kind, string text, Rect position, float alpha)
        {
            Rect onScreen = ToScreen(position);
            drawn.Add(new Drawn { kind = kind, text = text, rect = onScreen, alpha = Mathf.Clamp01(alpha) }); return onScreen;
        }
        // at: where the click fell across the control, 0 at its left edge and 1 at its right.
        private static bool Clicked(Rect onScreen, out float at)
        {
            at = 0f;
            if (!(click is Vector2 point) || !onScreen.Contains(point)) return false;
            at = (point.x - onScreen.x) / onScreen.width; click = null; return true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public string name; }
    public static class SceneManager
    {
        // No scene loaded means an empty name.
        private static string _active = "";
        public static Scene GetActiveScene() => new Scene { name = _active };
        /// <summary>
        /// The name changes at once here, whereas Unity finishes loading the scene on the next
        /// frame.
        /// </summary>
        public static void LoadScene(string sceneName) => _active = sceneName;
    }
}
