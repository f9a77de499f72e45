// Stand-in for the engine's renderers and effects, as state only (nothing is drawn): Renderer,
// SpriteRenderer, MeshRenderer, MeshFilter, LineRenderer, TrailRenderer, ParticleSystem (with its main
// and emission modules and MinMax values), AudioSource, AudioListener, Light, SortingLayer, LayerMask,
// Gizmos, GUI and Handheld.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material[] m_Materials = new Material[0];
        [SerializeField] private int m_SortingOrder;
        [SerializeField] private int m_SortingLayerID;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isVisible => m_Enabled && gameObject.activeInHierarchy;
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        public int sortingLayerID { get => m_SortingLayerID; set => m_SortingLayerID = value; }

        public string sortingLayerName
        {
            get => SortingLayer.IDToName(m_SortingLayerID);
            set => m_SortingLayerID = SortingLayer.NameToID(value);
        }

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set => m_Materials = new[] { value };
        }

        public Material material
        {
            get => sharedMaterial;
            set => sharedMaterial = value;
        }

        public Material[] sharedMaterials { get => m_Materials; set => m_Materials = value ?? new Material[0]; }
        public Material[] materials { get => m_Materials; set => m_Materials = value ?? new Material[0]; }
        public Bounds bounds => new Bounds(transform.position, Vector3.one);
        public bool receiveShadows { get; set; }
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; }
    }

    public enum SpriteDrawMode
    {
        Simple = 0,
        Sliced = 1,
        Tiled = 2
    }

    public enum SpriteMaskInteraction
    {
        None = 0,
        VisibleInsideMask = 1,
        VisibleOutsideMask = 2
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_FlipX;
        [SerializeField] private bool m_FlipY;
        [SerializeField] private Vector2 m_Size = Vector2.one;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }
        public bool flipX { get => m_FlipX; set => m_FlipX = value; }
        public bool flipY { get => m_FlipY; set => m_FlipY = value; }
        public Vector2 size { get => m_Size; set => m_Size = value; }
        public SpriteDrawMode drawMode { get; set; }
        public SpriteMaskInteraction maskInteraction { get; set; }
    }

    public sealed class SpriteMask : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public sealed class MeshRenderer : Renderer
    {
    }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
        public Mesh sharedMesh { get; set; }
    }

    public enum LineAlignment
    {
        View = 0,
        TransformZ = 1
    }

    public sealed class LineRenderer : Renderer
    {
        private Vector3[] _positions = new Vector3[0];

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public bool useWorldSpace { get; set; } = true;
        public bool loop { get; set; }
        public LineAlignment alignment { get; set; }

        public int positionCount
        {
            get => _positions.Length;
            set => Array.Resize(ref _positions, Math.Max(0, value));
        }

        public void SetPosition(int index, Vector3 position) => _positions[index] = position;
        public Vector3 GetPosition(int index) => _positions[index];

        public void SetPositions(Vector3[] positions)
        {
            _positions = (Vector3[])positions.Clone();
        }

        public int GetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, _positions.Length);
            Array.Copy(_positions, positions, n);
            return n;
        }
    }

    public sealed class TrailRenderer : Renderer
    {
        [SerializeField] private float m_Time = 5f;
        [SerializeField] private bool m_Emitting = true;

        public float time { get => m_Time; set => m_Time = value; }
        public bool emitting { get => m_Emitting; set => m_Emitting = value; }
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public float minVertexDistance { get; set; } = 0.1f;
        public bool autodestruct { get; set; }
        public int positionCount => 0;

        public void Clear()
        {
        }
    }

    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1
    }

    public enum ParticleSystemCurveMode
    {
        Constant = 0,
        Curve = 1,
        TwoCurves = 2,
        TwoConstants = 3
    }

    public enum ParticleSystemSimulationSpace
    {
        Local = 0,
        World = 1,
        Custom = 2
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
    }

    /// <summary>Particles as state: playing / emitting flags, module values and a particle count that
    /// Emit adds to and Clear empties. Nothing is simulated. Like the engine's, it comes with its renderer.</summary>
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public sealed class ParticleSystem : Component
    {
        [SerializeField] private bool m_PlayOnAwake = true;
        private bool _playing;
        private bool _paused;
        private int _count;
        private readonly MainModuleData _main = new MainModuleData();
        private readonly EmissionModuleData _emission = new EmissionModuleData();

        public bool isPlaying => _playing && !_paused;
        public bool isEmitting => _playing && !_paused && _emission.enabled;
        public bool isStopped => !_playing;
        public bool isPaused => _paused;
        public int particleCount => _count;
        public float time { get; set; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public MainModule main => new MainModule(_main);
        public EmissionModule emission => new EmissionModule(_emission);
        public ShapeModule shape => new ShapeModule();
        public float duration => _main.duration;
        public bool loop { get => _main.loop; set => _main.loop = value; }
        public float startLifetime { get => _main.startLifetime.constant; set => _main.startLifetime = value; }
        public float startSpeed { get => _main.startSpeed.constant; set => _main.startSpeed = value; }
        public float startSize { get => _main.startSize.constant; set => _main.startSize = value; }
        public Color startColor { get => _main.startColor.color; set => _main.startColor = value; }
        public float startRotation { get => _main.startRotation.constant; set => _main.startRotation = value; }

        private IEnumerable<ParticleSystem> WithChildren(bool withChildren)
        {
            yield return this;
            if (withChildren)
            {
                foreach (var ps in GetComponentsInChildren<ParticleSystem>(true))
                {
                    if (ps != this)
                    {
                        yield return ps;
                    }
                }
            }
        }

        public void Play() => Play(true);

        public void Play(bool withChildren)
        {
            foreach (var ps in WithChildren(withChildren))
            {
                ps._playing = true;
                ps._paused = false;
            }
        }

        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (var ps in WithChildren(withChildren))
            {
                ps._playing = false;
                ps._paused = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear)
                {
                    ps._count = 0;
                }
            }
        }

        public void Pause() => Pause(true);

        public void Pause(bool withChildren)
        {
            foreach (var ps in WithChildren(withChildren))
            {
                ps._paused = true;
            }
        }

        public void Clear() => Clear(true);

        public void Clear(bool withChildren)
        {
            foreach (var ps in WithChildren(withChildren))
            {
                ps._count = 0;
            }
        }

        public void Emit(int count)
        {
            _count += Math.Max(0, count);
        }

        public void Simulate(float t)
        {
            time = t;
        }

        public void Simulate(float t, bool withChildren, bool restart)
        {
            time = t;
        }

        public bool IsAlive() => IsAlive(true);
        public bool IsAlive(bool withChildren) => _playing || _count > 0;

        internal sealed class MainModuleData
        {
            internal float duration = 5f;
            internal bool loop = true;
            internal MinMaxCurve startLifetime = 5f;
            internal MinMaxCurve startSpeed = 5f;
            internal MinMaxCurve startSize = 1f;
            internal MinMaxCurve startRotation = 0f;
            internal MinMaxCurve startDelay = 0f;
            internal MinMaxCurve gravityModifier = 0f;
            internal MinMaxGradient startColor = Color.white;
            internal float simulationSpeed = 1f;
            internal int maxParticles = 1000;
            internal bool playOnAwake = true;
            internal ParticleSystemSimulationSpace simulationSpace;
        }

        internal sealed class EmissionModuleData
        {
            internal bool enabled = true;
            internal MinMaxCurve rateOverTime = 10f;
            internal MinMaxCurve rateOverDistance = 0f;
        }

        public struct MainModule
        {
            private readonly MainModuleData _d;

            internal MainModule(MainModuleData d)
            {
                _d = d;
            }

            public float duration { get => _d.duration; set => _d.duration = value; }
            public bool loop { get => _d.loop; set => _d.loop = value; }
            public MinMaxCurve startLifetime { get => _d.startLifetime; set => _d.startLifetime = value; }
            public MinMaxCurve startSpeed { get => _d.startSpeed; set => _d.startSpeed = value; }
            public MinMaxCurve startSize { get => _d.startSize; set => _d.startSize = value; }
            public MinMaxCurve startRotation { get => _d.startRotation; set => _d.startRotation = value; }
            public MinMaxCurve startDelay { get => _d.startDelay; set => _d.startDelay = value; }
            public MinMaxCurve gravityModifier { get => _d.gravityModifier; set => _d.gravityModifier = value; }
            public MinMaxGradient startColor { get => _d.startColor; set => _d.startColor = value; }
            public float simulationSpeed { get => _d.simulationSpeed; set => _d.simulationSpeed = value; }
            public int maxParticles { get => _d.maxParticles; set => _d.maxParticles = value; }
            public bool playOnAwake { get => _d.playOnAwake; set => _d.playOnAwake = value; }
            public ParticleSystemSimulationSpace simulationSpace { get => _d.simulationSpace; set => _d.simulationSpace = value; }
        }

        public struct EmissionModule
        {
            private readonly EmissionModuleData _d;

            internal EmissionModule(EmissionModuleData d)
            {
                _d = d;
            }

            public bool enabled { get => _d.enabled; set => _d.enabled = value; }
            public MinMaxCurve rateOverTime { get => _d.rateOverTime; set => _d.rateOverTime = value; }
            public float rateOverTimeMultiplier { get => _d.rateOverTime.constant; set => _d.rateOverTime = value; }
            public MinMaxCurve rateOverDistance { get => _d.rateOverDistance; set => _d.rateOverDistance = value; }
        }

        public struct ShapeModule
        {
            public bool enabled { get; set; }
            public float radius { get; set; }
            public float angle { get; set; }
        }

        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant)
            {
                mode = ParticleSystemCurveMode.Constant;
                this.constant = constant;
                constantMin = constant;
                constantMax = constant;
                curveMultiplier = 1f;
                curve = null;
            }

            public MinMaxCurve(float min, float max)
            {
                mode = ParticleSystemCurveMode.TwoConstants;
                constant = max;
                constantMin = min;
                constantMax = max;
                curveMultiplier = 1f;
                curve = null;
            }

            public ParticleSystemCurveMode mode { get; set; }
            public float constant { get; set; }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public float curveMultiplier { get; set; }
            public AnimationCurve curve { get; set; }

            public float Evaluate(float time) => mode == ParticleSystemCurveMode.TwoConstants ? Mathf.Lerp(constantMin, constantMax, 0.5f) : constant;

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color)
            {
                this.color = color;
                colorMin = color;
                colorMax = color;
                gradient = null;
            }

            public Color color { get; set; }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public Gradient gradient { get; set; }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    /// <summary>Audio as state: the clip, volume, pitch, loop and whether it plays. Nothing is heard;
    /// a non-looping clip stops after its length.</summary>
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_audioClip;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private float m_Pitch = 1f;
        [SerializeField] private bool m_Loop;
        [SerializeField] private bool m_Mute;
        [SerializeField] private bool m_PlayOnAwake = true;
        private bool _playing;
        private float _startedAt;

        public AudioClip clip { get => m_audioClip; set => m_audioClip = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float pitch { get => m_Pitch; set => m_Pitch = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool mute { get => m_Mute; set => m_Mute = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public float spatialBlend { get; set; }
        public int priority { get; set; } = 128;
        public bool ignoreListenerPause { get; set; }
        public bool ignoreListenerVolume { get; set; }

        public bool isPlaying
        {
            get
            {
                if (_playing && !m_Loop && m_audioClip != null && Time.unscaledTime - _startedAt >= m_audioClip.length / Mathf.Max(0.01f, Mathf.Abs(m_Pitch)))
                {
                    _playing = false;
                }
                return _playing;
            }
        }

        public float time
        {
            get => _playing ? Time.unscaledTime - _startedAt : 0f;
            set => _startedAt = Time.unscaledTime - value;
        }

        public void Play()
        {
            _playing = true;
            _startedAt = Time.unscaledTime;
        }

        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) => Play();
        public void Stop() => _playing = false;
        public void Pause() => _playing = false;
        public void UnPause() => _playing = true;

        public void PlayOneShot(AudioClip clip)
        {
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
        }
    }

    public enum LightType
    {
        Spot = 0,
        Directional = 1,
        Point = 2,
        Area = 3
    }

    public sealed class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
    }

    public struct SortingLayer
    {
        private static readonly List<string> _names = new List<string> { "Default" };

        public int id { get; private set; }
        public string name => IDToName(id);
        public int value => id;

        public static SortingLayer[] layers
        {
            get
            {
                var result = new SortingLayer[_names.Count];
                for (int i = 0; i < result.Length; i++)
                {
                    result[i] = new SortingLayer { id = i };
                }
                return result;
            }
        }

        public static int NameToID(string name)
        {
            int i = _names.IndexOf(name ?? "Default");
            if (i < 0)
            {
                _names.Add(name);
                i = _names.Count - 1;
            }
            return i;
        }

        public static string IDToName(int id) => id >= 0 && id < _names.Count ? _names[id] : "<unknown layer>";
        public static int GetLayerValueFromID(int id) => id;
        public static int GetLayerValueFromName(string name) => NameToID(name);
    }

    /// <summary>Layer bits; layer names are the engine's built-in ones plus any asked for (given the next free index).</summary>
    [Serializable]
    public struct LayerMask
    {
        private static readonly List<string> _layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        [SerializeField] private int m_Mask;

        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            int i = _layers.IndexOf(layerName);
            if (i < 0 && _layers.Count < 32)
            {
                _layers.Add(layerName);
                i = _layers.Count - 1;
            }
            return i;
        }

        public static string LayerToName(int layer) => layer >= 0 && layer < _layers.Count ? _layers[layer] : "";

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0)
                {
                    mask |= 1 << l;
                }
            }
            return mask;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawRay(Vector3 from, Vector3 direction)
        {
        }

        public static void DrawIcon(Vector3 center, string name)
        {
        }
    }

    public static class Handheld
    {
        public static void Vibrate()
        {
        }

        public static void StartActivityIndicator()
        {
        }

        public static void StopActivityIndicator()
        {
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1,
        TwoSided = 2,
        ShadowsOnly = 3
    }
}
