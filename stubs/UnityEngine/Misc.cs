// Stand-in for smaller engine APIs the callers name: immediate-mode GUI (GUI, GUILayout, GUIStyle,
// GUIContent: OnGUI is never called headless, so these only hold state), 3D Collision data,
// ScreenCapture (writes a blank PNG), the Android Java bridge (AndroidJavaClass / AndroidJavaObject:
// "moveTaskToBack" sends the app to the background, other calls are logged), the Playables director
// and the rendering blend modes.
using System;
using System.IO;
using Stubs.Engine;

namespace UnityEngine
{
    public class GUIStyle
    {
        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            if (other != null)
            {
                fontSize = other.fontSize;
                fontStyle = other.fontStyle;
                alignment = other.alignment;
                wordWrap = other.wordWrap;
                richText = other.richText;
                normal = other.normal;
            }
        }

        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool wordWrap { get; set; }
        public bool richText { get; set; }
        public Font font { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState hover { get; set; } = new GUIStyleState();
        public GUIStyleState active { get; set; } = new GUIStyleState();
        public RectOffset padding { get; set; } = new RectOffset();
        public RectOffset margin { get; set; } = new RectOffset();
        public float fixedWidth { get; set; }
        public float fixedHeight { get; set; }
        public static GUIStyle none => new GUIStyle();
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
        public Texture2D background { get; set; }
    }

    public class GUIContent
    {
        public GUIContent()
        {
        }

        public GUIContent(string text)
        {
            this.text = text;
        }

        public GUIContent(string text, string tooltip)
        {
            this.text = text;
            this.tooltip = tooltip;
        }

        public string text { get; set; } = "";
        public string tooltip { get; set; } = "";
        public Texture image { get; set; }
        public static GUIContent none => new GUIContent();
    }

    public class GUISkin : ScriptableObject
    {
        public GUIStyle label { get; set; } = new GUIStyle();
        public GUIStyle button { get; set; } = new GUIStyle();
        public GUIStyle box { get; set; } = new GUIStyle();
    }

    /// <summary>Immediate-mode GUI: OnGUI is never called in the headless engine; buttons report not pressed.</summary>
    public static class GUI
    {
        public static int depth { get; set; }
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static bool changed { get; set; }
        public static GUISkin skin { get; set; }
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static bool Button(Rect position, string text) => false;
        public static bool Button(Rect position, string text, GUIStyle style) => false;
        public static bool Button(Rect position, GUIContent content) => false;
        public static bool Button(Rect position, GUIContent content, GUIStyle style) => false;
        public static bool Button(Rect position, Texture image) => false;

        public static void Label(Rect position, string text)
        {
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
        }

        public static void Label(Rect position, GUIContent content)
        {
        }

        public static void Box(Rect position, string text)
        {
        }

        public static void Box(Rect position, string text, GUIStyle style)
        {
        }

        public static void DrawTexture(Rect position, Texture image)
        {
        }

        public static bool Toggle(Rect position, bool value, string text) => value;
        public static string TextField(Rect position, string text) => text;
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) => value;
    }

    public class GUILayoutOption
    {
    }

    public static class GUILayout
    {
        public static bool Button(string text, params GUILayoutOption[] options) => false;
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) => false;

        public static void Label(string text, params GUILayoutOption[] options)
        {
        }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
        }

        public static void BeginVertical(params GUILayoutOption[] options)
        {
        }

        public static void EndVertical()
        {
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void BeginArea(Rect screenRect)
        {
        }

        public static void EndArea()
        {
        }

        public static void Space(float pixels)
        {
        }

        public static void FlexibleSpace()
        {
        }

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) => value;
        public static string TextField(string text, params GUILayoutOption[] options) => text;
        public static GUILayoutOption Width(float width) => new GUILayoutOption();
        public static GUILayoutOption Height(float height) => new GUILayoutOption();
        public static GUILayoutOption ExpandWidth(bool expand) => new GUILayoutOption();
        public static GUILayoutOption ExpandHeight(bool expand) => new GUILayoutOption();
    }

    public struct ContactPoint
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float separation { get; set; }
        public Collider thisCollider { get; set; }
        public Collider otherCollider { get; set; }
    }

    /// <summary>3D collision data (the game's 3D handlers are never called by the 2D match).</summary>
    public class Collision
    {
        private ContactPoint[] _contacts = new ContactPoint[0];

        public Collider collider { get; set; }
        public Rigidbody rigidbody { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Vector3 relativeVelocity { get; set; }
        public Vector3 impulse { get; set; }

        public ContactPoint[] contacts
        {
            get => _contacts;
            set => _contacts = value ?? new ContactPoint[0];
        }

        public int contactCount => _contacts.Length;
        public ContactPoint GetContact(int index) => _contacts[index];
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
    }

    public sealed class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
    }

    public static class ScreenCapture
    {
        private static readonly byte[] BlankPng =
        {
            0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0x00, 0x00, 0x0D, 0x49, 0x48, 0x44, 0x52,
            0x00, 0x00, 0x00, 0x01, 0x00, 0x00, 0x00, 0x01, 0x08, 0x06, 0x00, 0x00, 0x00, 0x1F, 0x15, 0xC4,
            0x89, 0x00, 0x00, 0x00, 0x0D, 0x49, 0x44, 0x41, 0x54, 0x78, 0x9C, 0x63, 0xF8, 0xFF, 0xFF, 0x3F,
            0x00, 0x05, 0xFE, 0x02, 0xFE, 0xA7, 0x35, 0x81, 0x84, 0x00, 0x00, 0x00, 0x00, 0x49, 0x45, 0x4E,
            0x44, 0xAE, 0x42, 0x60, 0x82
        };

        /// <summary>Writes a 1x1 blank PNG (nothing is rendered) to the file, relative paths under
        /// persistentDataPath as on a phone.</summary>
        public static void CaptureScreenshot(string filename)
        {
            CaptureScreenshot(filename, 1);
        }

        public static void CaptureScreenshot(string filename, int superSize)
        {
            var path = Path.IsPathRooted(filename) ? filename : Path.Combine(Application.persistentDataPath, filename);
            var dir = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir))
            {
                Directory.CreateDirectory(dir);
            }
            File.WriteAllBytes(path, BlankPng);
        }

        public static Texture2D CaptureScreenshotAsTexture()
        {
            return new Texture2D(Screen.width, Screen.height);
        }

        public static Texture2D CaptureScreenshotAsTexture(int superSize)
        {
            return CaptureScreenshotAsTexture();
        }
    }

    /// <summary>The Java bridge: an object of a Java class, by name. The activity's "moveTaskToBack"
    /// sends the app to the background (Stubs.Engine.Engine.Pause); other calls are logged and answer
    /// the type's default.</summary>
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string _className;

        public AndroidJavaObject(string className, params object[] args)
        {
            _className = className;
        }

        public void Call(string methodName, params object[] args)
        {
            Call<object>(methodName, args);
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            if (methodName == "moveTaskToBack")
            {
                FrameQueue.Post(() => Engine.Pause(true));
                return typeof(ReturnType) == typeof(bool) ? (ReturnType)(object)true : default(ReturnType);
            }
            Debug.Log("AndroidJavaObject " + _className + "." + methodName + " (no Java in the headless engine)");
            return default(ReturnType);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            CallStatic<object>(methodName, args);
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            Debug.Log("AndroidJavaObject " + _className + "." + methodName + " (no Java in the headless engine)");
            return default(ReturnType);
        }

        public FieldType Get<FieldType>(string fieldName)
        {
            return GetStatic<FieldType>(fieldName);
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(FieldType)))
            {
                return (FieldType)(object)new AndroidJavaObject(_className + "." + fieldName);
            }
            return default(FieldType);
        }

        public void Set<FieldType>(string fieldName, FieldType val)
        {
        }

        public void SetStatic<FieldType>(string fieldName, FieldType val)
        {
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum BlendMode
    {
        Zero = 0,
        One = 1,
        DstColor = 2,
        SrcColor = 3,
        OneMinusDstColor = 4,
        SrcAlpha = 5,
        OneMinusSrcColor = 6,
        DstAlpha = 7,
        OneMinusDstAlpha = 8,
        SrcAlphaSaturate = 9,
        OneMinusSrcAlpha = 10
    }
}

namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused = 0,
        Playing = 1
    }

    public enum DirectorWrapMode
    {
        Hold = 0,
        Loop = 1,
        None = 2
    }

    public abstract class PlayableAsset : ScriptableObject
    {
        public virtual double duration => 0.0;
    }

    /// <summary>A timeline player as state: what it plays, whether it plays, its time.</summary>
    public class PlayableDirector : Behaviour
    {
        [SerializeField] private PlayableAsset m_PlayableAsset;

        public PlayableAsset playableAsset { get => m_PlayableAsset; set => m_PlayableAsset = value; }
        public PlayState state { get; private set; }
        public double time { get; set; }
        public double initialTime { get; set; }
        public double duration => m_PlayableAsset != null ? m_PlayableAsset.duration : 0.0;
        public DirectorWrapMode extrapolationMode { get; set; }
        public bool playOnAwake { get; set; } = true;

        public event Action<PlayableDirector> played;

        public event Action<PlayableDirector> paused;

        public event Action<PlayableDirector> stopped;

        public void Play()
        {
            state = PlayState.Playing;
            played?.Invoke(this);
        }

        public void Play(PlayableAsset asset)
        {
            m_PlayableAsset = asset;
            Play();
        }

        public void Pause()
        {
            state = PlayState.Paused;
            paused?.Invoke(this);
        }

        public void Resume()
        {
            state = PlayState.Playing;
        }

        public void Stop()
        {
            state = PlayState.Paused;
            time = initialTime;
            stopped?.Invoke(this);
        }

        public void Evaluate()
        {
        }

        public void RebuildGraph()
        {
        }
    }
}
