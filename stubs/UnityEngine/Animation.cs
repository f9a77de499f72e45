// Stand-in for UnityEngine.Animator, AnimatorStateInfo, AnimationEvent, Animation, AnimationCurve,
// Keyframe and Gradient. The Animator keeps parameters (bools, ints, floats, triggers) and speed as
// plain state; no state machine runs, but the animation events listed on it play as one clip. Curves
// and gradients evaluate their keys.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal int _nameHash;
        internal float _normalizedTime;
        internal float _length;

        public int fullPathHash => _nameHash;
        public int shortNameHash => _nameHash;
        [Obsolete("use shortNameHash")]
        public int nameHash => _nameHash;
        public float normalizedTime => _normalizedTime;
        public float length => _length;
        public float speed => 1f;
        public float speedMultiplier => 1f;
        public int tagHash => 0;
        public bool loop => false;

        public bool IsName(string name)
        {
            return Animator.StringToHash(name) == _nameHash;
        }

        public bool IsTag(string tag)
        {
            return false;
        }
    }

    public enum AnimatorCullingMode
    {
        AlwaysAnimate = 0,
        CullUpdateTransforms = 1,
        CullCompletely = 2
    }

    public enum AnimatorUpdateMode
    {
        Normal = 0,
        AnimatePhysics = 1,
        UnscaledTime = 2
    }

    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public AnimatorControllerParameterType type { get; set; }
        public int nameHash => Animator.StringToHash(name);
        public float defaultFloat { get; set; }
        public int defaultInt { get; set; }
        public bool defaultBool { get; set; }
    }

    /// <summary>An animation event: time seconds into the clip, functionName is sent to the Animator's object.</summary>
    [Serializable]
    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    /// <summary>Plain parameter state; the current state is what Play named last. The animation events listed
    /// in m_Events play from the clip's start when the Animator is activated and when a trigger restarts it.</summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, bool> _bools = new Dictionary<int, bool>();
        private readonly Dictionary<int, int> _ints = new Dictionary<int, int>();
        private readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
        private readonly HashSet<int> _triggers = new HashSet<int>();
        private readonly Dictionary<int, string> _names = new Dictionary<int, string>();
        private int _state;

        [SerializeField] private RuntimeAnimatorController m_Controller;
        [SerializeField] private float m_Speed = 1f;
        [SerializeField] private AnimationEvent[] m_Events = new AnimationEvent[0];
        private float _clipTime;

        public RuntimeAnimatorController runtimeAnimatorController { get => m_Controller; set => m_Controller = value; }
        public float speed { get => m_Speed; set => m_Speed = value; }
        public bool applyRootMotion { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public bool isInitialized => true;
        public bool hasBoundPlayables => m_Controller != null;
        public int layerCount => 1;
        public bool keepAnimatorControllerStateOnDisable { get; set; }

        public AnimatorControllerParameter[] parameters
        {
            get
            {
                var list = new List<AnimatorControllerParameter>();
                foreach (var p in _bools)
                {
                    list.Add(new AnimatorControllerParameter { name = NameOf(p.Key), type = AnimatorControllerParameterType.Bool, defaultBool = p.Value });
                }
                foreach (var p in _ints)
                {
                    list.Add(new AnimatorControllerParameter { name = NameOf(p.Key), type = AnimatorControllerParameterType.Int, defaultInt = p.Value });
                }
                foreach (var p in _floats)
                {
                    list.Add(new AnimatorControllerParameter { name = NameOf(p.Key), type = AnimatorControllerParameterType.Float, defaultFloat = p.Value });
                }
                return list.ToArray();
            }
        }

        public int parameterCount => _bools.Count + _ints.Count + _floats.Count;

        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = 23;
                foreach (var ch in name ?? "")
                {
                    h = h * 31 + ch;
                }
                return h;
            }
        }

        private int Hash(string name)
        {
            int h = StringToHash(name);
            _names[h] = name;
            return h;
        }

        private string NameOf(int hash)
        {
            return _names.TryGetValue(hash, out var n) ? n : hash.ToString();
        }

        public void SetBool(string name, bool value) => _bools[Hash(name)] = value;
        public void SetBool(int id, bool value) => _bools[id] = value;
        public bool GetBool(string name) => _bools.TryGetValue(Hash(name), out var v) && v;
        public bool GetBool(int id) => _bools.TryGetValue(id, out var v) && v;
        public void SetInteger(string name, int value) => _ints[Hash(name)] = value;
        public void SetInteger(int id, int value) => _ints[id] = value;
        public int GetInteger(string name) => _ints.TryGetValue(Hash(name), out var v) ? v : 0;
        public int GetInteger(int id) => _ints.TryGetValue(id, out var v) ? v : 0;
        public void SetFloat(string name, float value) => _floats[Hash(name)] = value;
        public void SetFloat(int id, float value) => _floats[id] = value;
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => _floats[Hash(name)] = value;
        public float GetFloat(string name) => _floats.TryGetValue(Hash(name), out var v) ? v : 0f;
        public float GetFloat(int id) => _floats.TryGetValue(id, out var v) ? v : 0f;
        public void SetTrigger(string name) => SetTrigger(Hash(name));

        public void SetTrigger(int id)
        {
            _triggers.Add(id);
            Restart();
        }

        internal void Restart() => _clipTime = 0f;

        public void ResetTrigger(string name) => _triggers.Remove(Hash(name));
        public void ResetTrigger(int id) => _triggers.Remove(id);

        /// <summary>Whether the trigger is set and not yet reset (a stand-in helper for checks).</summary>
        public bool IsTriggerSet(string name) => _triggers.Contains(StringToHash(name));

        public bool IsParameterControlledByCurve(string name) => false;

        public void Play(string stateName) => Play(stateName, -1, 0f);
        public void Play(string stateName, int layer) => Play(stateName, layer, 0f);
        public void Play(string stateName, int layer, float normalizedTime) => _state = Hash(stateName);
        public void Play(int stateNameHash) => _state = stateNameHash;
        public void Play(int stateNameHash, int layer) => _state = stateNameHash;
        public void Play(int stateNameHash, int layer, float normalizedTime) => _state = stateNameHash;
        public void CrossFade(string stateName, float normalizedTransitionDuration) => Play(stateName);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) => Play(stateName);
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration) => Play(stateName);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { _nameHash = _state, _normalizedTime = 1f, _length = 0f };
        }

        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo();
        }

        public bool IsInTransition(int layerIndex) => false;
        public bool HasState(int layerIndex, int stateID) => true;
        public int GetLayerIndex(string layerName) => 0;
        public string GetLayerName(int layerIndex) => "Base Layer";
        public float GetLayerWeight(int layerIndex) => 1f;
        public void SetLayerWeight(int layerIndex, float weight)
        {
        }

        public void Rebind()
        {
            _bools.Clear();
            _ints.Clear();
            _floats.Clear();
            _triggers.Clear();
            _state = 0;
        }

        /// <summary>Moves the clip on by deltaTime times speed and sends the events passed on the way (the
        /// engine calls it every frame with the frame's game time).</summary>
        public void Update(float deltaTime)
        {
            float from = _clipTime;
            _clipTime += deltaTime * m_Speed;
            foreach (var e in m_Events)
            {
                if (e.time >= from && e.time < _clipTime && isActiveAndEnabled)
                {
                    gameObject.SendMessage(e.functionName);
                }
            }
        }

        public void StopPlayback()
        {
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour => null;
        public T[] GetBehaviours<T>() where T : StateMachineBehaviour => new T[0];
    }

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }

    public sealed class AnimationState
    {
        public string name { get; set; }
        public float time { get; set; }
        public float normalizedTime { get; set; }
        public float speed { get; set; } = 1f;
        public float length { get; set; }
        public bool enabled { get; set; }
        public float weight { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public AnimationClip clip { get; set; }
    }

    /// <summary>The legacy animation component: keeps its clips and what plays, as state.</summary>
    public sealed class Animation : Behaviour, System.Collections.IEnumerable
    {
        [SerializeField] private AnimationClip m_Animation;
        [SerializeField] private bool m_PlayAutomatically = true;
        private readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();
        private string _playing;

        public AnimationClip clip { get => m_Animation; set => m_Animation = value; }
        public bool playAutomatically { get => m_PlayAutomatically; set => m_PlayAutomatically = value; }
        public WrapMode wrapMode { get; set; }
        public bool isPlaying => _playing != null;

        public AnimationState this[string name]
        {
            get
            {
                if (!_states.TryGetValue(name, out var s))
                {
                    s = new AnimationState { name = name };
                    _states[name] = s;
                }
                return s;
            }
        }

        public bool Play()
        {
            _playing = m_Animation != null ? m_Animation.name : "";
            return true;
        }

        public bool Play(string animation)
        {
            _playing = animation;
            return true;
        }

        public bool Play(PlayMode mode) => Play();
        public bool Play(string animation, PlayMode mode) => Play(animation);
        public void CrossFade(string animation) => Play(animation);
        public void CrossFade(string animation, float fadeLength) => Play(animation);
        public void Stop() => _playing = null;

        public void Stop(string name)
        {
            if (_playing == name)
            {
                _playing = null;
            }
        }

        public bool IsPlaying(string name) => _playing == name;
        public void Rewind()
        {
        }

        public void Sample()
        {
        }

        public void AddClip(AnimationClip clip, string newName) => this[newName].clip = clip;
        public void RemoveClip(string clipName) => _states.Remove(clipName);
        public int GetClipCount() => _states.Count;

        public System.Collections.IEnumerator GetEnumerator() => _states.Values.GetEnumerator();
    }

    [Serializable]
    public struct Keyframe
    {
        [SerializeField] private float m_Time;
        [SerializeField] private float m_Value;
        [SerializeField] private float m_InTangent;
        [SerializeField] private float m_OutTangent;

        public Keyframe(float time, float value)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = 0f;
            m_OutTangent = 0f;
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = inTangent;
            m_OutTangent = outTangent;
        }

        public float time { get => m_Time; set => m_Time = value; }
        public float value { get => m_Value; set => m_Value = value; }
        public float inTangent { get => m_InTangent; set => m_InTangent = value; }
        public float outTangent { get => m_OutTangent; set => m_OutTangent = value; }
    }

    /// <summary>A curve through its keys, evaluated with cubic Hermite segments.</summary>
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] private Keyframe[] m_Curve = new Keyframe[0];

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public Keyframe[] keys
        {
            get => (Keyframe[])m_Curve.Clone();
            set
            {
                m_Curve = (Keyframe[])(value ?? new Keyframe[0]).Clone();
                Array.Sort(m_Curve, (a, b) => a.time.CompareTo(b.time));
            }
        }

        public int length => m_Curve.Length;
        public Keyframe this[int index] => m_Curve[index];
        public WrapMode preWrapMode { get; set; }
        public WrapMode postWrapMode { get; set; }

        public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));

        public int AddKey(Keyframe key)
        {
            var list = new List<Keyframe>(m_Curve) { key };
            keys = list.ToArray();
            return Array.FindIndex(m_Curve, k => k.time == key.time);
        }

        public void RemoveKey(int index)
        {
            var list = new List<Keyframe>(m_Curve);
            list.RemoveAt(index);
            m_Curve = list.ToArray();
        }

        public float Evaluate(float time)
        {
            if (m_Curve.Length == 0)
            {
                return 0f;
            }
            if (time <= m_Curve[0].time)
            {
                return m_Curve[0].value;
            }
            var last = m_Curve[m_Curve.Length - 1];
            if (time >= last.time)
            {
                return last.value;
            }
            for (int i = 0; i < m_Curve.Length - 1; i++)
            {
                var a = m_Curve[i];
                var b = m_Curve[i + 1];
                if (time <= b.time)
                {
                    float dt = b.time - a.time;
                    if (dt <= 0f)
                    {
                        return b.value;
                    }
                    float t = (time - a.time) / dt;
                    float t2 = t * t;
                    float t3 = t2 * t;
                    float h00 = 2f * t3 - 3f * t2 + 1f;
                    float h10 = t3 - 2f * t2 + t;
                    float h01 = -2f * t3 + 3f * t2;
                    float h11 = t3 - t2;
                    return h00 * a.value + h10 * dt * a.outTangent + h01 * b.value + h11 * dt * b.inTangent;
                }
            }
            return last.value;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float tangent = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }

        public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
        {
            return new AnimationCurve(new Keyframe(timeStart, value), new Keyframe(timeEnd, value));
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    public enum GradientMode
    {
        Blend = 0,
        Fixed = 1
    }

    [Serializable]
    public class Gradient
    {
        [SerializeField] private GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        [SerializeField] private GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientColorKey[] colorKeys { get => m_ColorKeys; set => m_ColorKeys = value ?? new GradientColorKey[0]; }
        public GradientAlphaKey[] alphaKeys { get => m_AlphaKeys; set => m_AlphaKeys = value ?? new GradientAlphaKey[0]; }
        public GradientMode mode { get; set; }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        public Color Evaluate(float time)
        {
            var c = Color.white;
            if (m_ColorKeys.Length > 0)
            {
                var keys = (GradientColorKey[])m_ColorKeys.Clone();
                Array.Sort(keys, (a, b) => a.time.CompareTo(b.time));
                c = keys[0].color;
                for (int i = 0; i < keys.Length; i++)
                {
                    if (time >= keys[i].time)
                    {
                        c = keys[i].color;
                        if (i + 1 < keys.Length && time < keys[i + 1].time && mode == GradientMode.Blend)
                        {
                            c = Color.Lerp(keys[i].color, keys[i + 1].color, Mathf.InverseLerp(keys[i].time, keys[i + 1].time, time));
                        }
                    }
                }
            }
            float alpha = 1f;
            if (m_AlphaKeys.Length > 0)
            {
                var keys = (GradientAlphaKey[])m_AlphaKeys.Clone();
                Array.Sort(keys, (a, b) => a.time.CompareTo(b.time));
                alpha = keys[0].alpha;
                for (int i = 0; i < keys.Length; i++)
                {
                    if (time >= keys[i].time)
                    {
                        alpha = keys[i].alpha;
                        if (i + 1 < keys.Length && time < keys[i + 1].time && mode == GradientMode.Blend)
                        {
                            alpha = Mathf.Lerp(keys[i].alpha, keys[i + 1].alpha, Mathf.InverseLerp(keys[i].time, keys[i + 1].time, time));
                        }
                    }
                }
            }
            c.a = alpha;
            return c;
        }
    }
}
