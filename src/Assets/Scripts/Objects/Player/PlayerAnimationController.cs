/*
 * Drives an Animator's speed, emote and death parameters and decides when a 2D look-at controller
 * may track the ball. String parameter names are hashed once in Awake, and an ID of -1 marks an
 * empty name, in which case the setters log a warning instead of writing. Every state setter ends
 * in UpdateEnabledStates, which switches head tracking off while an emote, death or headstrike
 * clip should be playing and turns the Animator on or off to match IsAnimating.
 */
using Assets.Scripts.Core.Graphic;
using UnityEngine;
using System;

namespace Assets.Scripts.Objects.Player
{
    [RequireComponent(typeof(Animator))]
    public class PlayerAnimationController : MonoBehaviour
    {

        [Header("BallFollowing")]
        public LookAt2DController LookAt2DController;

        [Header("Controls")]
        [SerializeField]
        private bool _isHeadTracking = true;
        [SerializeField]
        private bool _isAnimating = true;
        [SerializeField]
        private bool _isSad = false;
        [SerializeField]
        private bool _isWaving = false;
        [SerializeField]
        private bool _isWavingHappy = false;
        [SerializeField]
        private bool _isDead = false;

        private Animator _animator;

        public bool IsSad { get { return _isSad; } set { SetSad(value); } }
        public bool IsWaving { get { return _isWaving; } set { SetWave(value); } }
        public bool IsWavingHappy { get { return _isWavingHappy; } set { SetWaveHappy(value); } }
        public bool IsDead { get { return _isDead; } set { SetDead(value); } }
        public bool IsHeadTracking { get { return _isHeadTracking; } set { SetHeadTracking(value); } }
        public bool IsAnimating { get { return _isAnimating; } set { SetAnimating(value); } }
        public float AbsSpeedX
        {
            set
            {
                SetSpeedX(value);
            }
        }

        public float SpeedY
        {
            set
            {
                SetSpeedY(value);
            }
        }


        /// <summary>
        /// These names are hashed only in Awake, so later changes have no effect, and an empty name
        /// leaves its ID at -1.
        /// </summary>
        [Header("Animation parameters")]
        public String AbsSpeedXParam = "absSpeedX";
        public String SpeedYParam = "speedY";
        public String SadParam = "sad";
        public String WavingParam = "wave";
        public String WavingHappyParam = "waveHappy";

        /// <summary>
        /// Hashed at field initialization and used directly, without the -1 checks the string-based
        /// parameters get.
        /// </summary>
        public int DeadParam = Animator.StringToHash("dead");
        public int AltDeathParam = Animator.StringToHash("useAltDeath");
        public int HeadstrikeParam = Animator.StringToHash("headstrike");

        private int _absSpeedXID = -1;
        private int _speedYID = -1;
        private int _sadID = -1;
        private int _wavingID = -1;
        private int _wavingHappyID = -1;

        /// <summary>
        /// -1 means the clip length has not been looked up yet; TriggerHeaddstrike fills it on
        /// first use.
        /// </summary>
        private float _headstrikeAnimLength = -1f;
        /// <summary>
        /// Time.time at which the current headstrike should end; UpdateEnabledStates compares
        /// against it.
        /// </summary>
        private float _lastHeadstrikeEndTime = -1f;

        void Awake()
        {
            _animator = GetComponent<Animator>();

            if (!String.IsNullOrEmpty(AbsSpeedXParam))
            {
                _absSpeedXID = Animator.StringToHash(AbsSpeedXParam);
            }

            if (!String.IsNullOrEmpty(SpeedYParam))
            {
                _speedYID = Animator.StringToHash(SpeedYParam);
            }

            if (!String.IsNullOrEmpty(SadParam))
            {
                _sadID = Animator.StringToHash(SadParam);
            }

            if (!String.IsNullOrEmpty(WavingParam))
            {
                _wavingID = Animator.StringToHash(WavingParam);
            }

            if (!String.IsNullOrEmpty(WavingHappyParam))
            {
                _wavingHappyID = Animator.StringToHash(WavingHappyParam);
            }
        }

        /// <summary>
        /// Sets all three emote flags with a single UpdateEnabledStates at the end. Without an
        /// Animator nothing is written or logged, but enabled states are still refreshed.
        /// </summary>
        public void SetStates(bool isSad, bool isWaving, bool isWavingHappy)
        {
            if (_animator != null)
            {
                if (_sadID != -1)
                {
                    _isSad = isSad;
                    _animator.SetBool(_sadID, _isSad);
                }
                else
                {
                    Debug.LogWarning("Either \"Sad\" parmeter is not found or animator reference is null!");
                }

                if (_wavingID != -1)
                {
                    _isWaving = isWaving;
                    _animator.SetBool(_wavingID, _isWaving);
                }
                else
                {
                    Debug.LogWarning("Either \"Waving\" parmeter is not found or animator reference is null!");
                }

                if (_wavingHappyID != -1)
                {
                    _isWavingHappy = isWavingHappy;
                    _animator.SetBool(_wavingHappyID, _isWavingHappy);
                }
                else
                {
                    Debug.LogWarning("Either \"WavingHappy\" parmeter is not found or animator reference is null!");
                }
            }
            UpdateEnabledStates();
        }

         /// <summary>
         /// Speed setters don't refresh enabled states, since speed plays no part in head tracking.
         /// </summary>
         private void SetSpeedX(float value)
        {
            if (_absSpeedXID != -1 && _animator != null)
            {
                _animator.SetFloat(_absSpeedXID, value);
            }
            else
            {
                Debug.LogWarning("Either \"SpeedXParam\" parmeter is not found or animator reference is null!");
            }
        }

        private void SetSpeedY(float value)
        {
            if (_speedYID != -1 && _animator != null)
            {
                _animator.SetFloat(_speedYID, value);
            }
            else
            {
                Debug.LogWarning("Either \"SpeedYParam\" parmeter is not found or animator reference is null!");
            }
        }

        /// <summary>
        /// The cached flag changes only when the parameter is written, so a failed set keeps the
        /// old value; enabled states are refreshed either way.
        /// </summary>
        private void SetSad(bool value)
        {
            if (_sadID != -1 && _animator != null)
            {
                _isSad = value;
                _animator.SetBool(_sadID, _isSad);
            }
            else
            {
                Debug.LogWarning("Either \"Sad\" parmeter is not found or animator reference is null!");
            }
            UpdateEnabledStates();
        }

        private void SetWave(bool value)
        {
            if (_wavingID != -1 && _animator != null)
            {
                _isWaving = value;
                _animator.SetBool(_wavingID, _isWaving);
            }
            else
            {
                Debug.LogWarning("Either \"Waving\" parmeter is not found or animator reference is null!");
            }
            UpdateEnabledStates();
        }

        private void SetWaveHappy(bool value)
        {
            if (_wavingHappyID != -1 && _animator != null)
            {
                _isWavingHappy = value;
                _animator.SetBool(_wavingHappyID, _isWavingHappy);
            }
            else
            {
                Debug.LogWarning("Either \"WavingHappy\" parmeter is not found or animator reference is null!");
            }
            UpdateEnabledStates();
        }


        /// <summary>
        /// When dying, the emotes are cleared first, then one of two death variants is chosen.
        /// </summary>
        private void SetDead(bool value)
        {
            _isDead = value;
            _animator.SetBool(DeadParam, this._isDead);

            if (value)
            {
                this.SetStates(false, false, false);
                // Random.Range on floats includes both ends, so each variant gets about half the
                // chance.
                _animator.SetBool(AltDeathParam, UnityEngine.Random.Range(0f, 1f) >= 0.5f);
            }


            UpdateEnabledStates();
        }

        private void SetAnimating(bool value)
        {
            _isAnimating = value;
            UpdateEnabledStates();
        }

        private void SetHeadTracking(bool value)
        {
            _isHeadTracking = value;
            UpdateEnabledStates();
        }

        /// <summary>
        /// The clip length is found once by name and cached. If no clip matches, it stays -1 and
        /// the end time falls one second before now.
        /// </summary>
        public void TriggerHeaddstrike()
        {
            _animator.SetTrigger(HeadstrikeParam);
            if (_headstrikeAnimLength == -1)
            {
                var clips = _animator.runtimeAnimatorController.animationClips;
                foreach (var clip in clips)
                {
                    if (clip.name == "Player_Headstrike_W")
                    {
                        _headstrikeAnimLength = clip.length;
                        break;
                    }
                }
            }
            _lastHeadstrikeEndTime = Time.time + _headstrikeAnimLength;
            // This switches off only the look-at component while the clip plays; the Invoke
            // refreshes enabled states once the clip should have ended.
            UpdateEnabledStates();
            Invoke("UpdateEnabledStates", _headstrikeAnimLength);
        }

        /// <summary>
        /// Look-at runs only when tracking is wanted and no emote, death or headstrike is in
        /// progress. These clips count only while animating, so with animation off, tracking
        /// follows _isHeadTracking alone.
        /// </summary>
        private void UpdateEnabledStates()
        {
            if (LookAt2DController != null)
            {
                //enable head tracking - chicken face ball
                var isAnimClipPlaying = _isAnimating && (_isSad || _isWaving || _isWavingHappy || _isDead || Time.time < this._lastHeadstrikeEndTime);
                LookAt2DController.enabled = _isHeadTracking && !isAnimClipPlaying;
            }
            if (_animator != null)
            {
                _animator.enabled = _isAnimating;
            }
        }

    }
}
