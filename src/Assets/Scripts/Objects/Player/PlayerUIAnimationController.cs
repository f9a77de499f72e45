/*
 * Drives a menu character's Animator through three bool parameters (sad, waving, waving happy) and
 * one switch that enables or freezes the whole Animator. Awake hashes the parameter names once.
 * Each setter, or SetStates for all three at once, writes its bool through the hash and keeps a
 * copy in the matching serialized field. It then re-applies the animating switch, so a frozen
 * character stays frozen while its bools still change underneath.
 */
using UnityEngine;

namespace Assets.Scripts.Objects.Player
{
    /// <summary>
    /// Awake takes the Animator from this same GameObject, and this attribute makes Unity add one,
    /// so GetComponent finds it.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class PlayerUIAnimationController : MonoBehaviour
    {
        #region Fields

        /// <summary>
        /// The getters return these copies. A copy changes only when its parameter hash exists and
        /// the animator is present, so a failed write leaves the old value.
        /// </summary>
        [Header("Controls")]
        [SerializeField]
        private bool _isSad = false;
        [SerializeField]
        private bool _isWaving = false;
        [SerializeField]
        private bool _isWavingHappy = false;
        private Animator _animator;

        [Header("Animation parameters")]
        public string SadParam = "sad";
        public string WavingParam = "wave";
        public string WavingHappyParam = "waveHappy";
        /// <summary>
        /// When false, UpdateEnabledStates disables the Animator and pauses every clip. The three
        /// bools are still stored and written, and they take effect once the Animator is enabled
        /// again.
        /// </summary>
        [SerializeField]
        private bool _isAnimating = true;

        /// <summary>
        /// -1 marks a parameter whose name was left empty, and every setter then logs a warning
        /// instead of writing. Awake must run before any setter, or the hashes are still -1 and the
        /// animator is still null.
        /// </summary>
        private int _sadID = -1;
        private int _wavingID = -1;
        private int _wavingHappyID = -1;
        #endregion

        public bool IsSad
        {
            get { return _isSad; }
            set { SetSad(value); }
        }
        public bool IsWaving
        {
            get { return _isWaving; }
            set { SetWave(value); }
        }
        public bool IsWavingHappy
        {
            get { return _isWavingHappy; }
            set { SetWaveHappy(value); }
        }

        public bool IsAnimating
        {
            get { return _isAnimating; }
            set { SetAnimating(value); }
        }

        #region Monobehavior

        void Awake()
        {
            _animator = GetComponent<Animator>();

            if (!string.IsNullOrEmpty(SadParam))
            {
                _sadID = Animator.StringToHash(SadParam);
            }

            if (!string.IsNullOrEmpty(WavingParam))
            {
                _wavingID = Animator.StringToHash(WavingParam);
            }

            if (!string.IsNullOrEmpty(WavingHappyParam))
            {
                _wavingHappyID = Animator.StringToHash(WavingHappyParam);
            }

            SetStates(_isSad, _isWaving, _isWavingHappy);
        }

        #endregion

        /// <summary>
        /// Each bool is written on its own, so a missing parameter only skips and warns about its
        /// own entry. With no animator nothing is written and no warning is logged.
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

        private void SetAnimating(bool value)
        {
            _isAnimating = value;
            UpdateEnabledStates();
        }

        /// <summary>
        /// Runs after every state change, so Animator.enabled always follows _isAnimating. A null
        /// animator, as before Awake, is skipped without a warning.
        /// </summary>
        private void UpdateEnabledStates()
        {
            if (_animator != null)
                _animator.enabled = _isAnimating;
        }
    }
}
