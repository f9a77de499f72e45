/*
 * MonoBehaviour that holds the game's AudioClip references and defers loading the ones named in
 * m_AudioPropertyName. In Awake, each such public clip field that is not in _IgnoreListOnBuild is
 * replaced by a one-sample silent placeholder. That placeholder is mapped to the Resources path at
 * the same index in m_AudioUrl. Inicialize takes a placeholder, loads the real clip from
 * Resources, writes it back into the field and returns it, so callers must swap in the returned
 * clip. Sound and music toggles are forwarded to SoundManager as mute flags and saved to
 * ApplicationData at once; Start reapplies the saved toggles.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Data
{
    public class SoundModel : MonoBehaviour {

        /// <summary>
        /// Assigned in Awake, so the most recently awakened SoundModel wins.
        /// </summary>
        public static SoundModel Instance;
        /// <summary>
        /// Clips listed here keep their assigned value in Awake and are never replaced by
        /// placeholders.
        /// </summary>
        public List<AudioClip> _IgnoreListOnBuild;
        public bool Release;

        [SerializeField, HideInInspector]
        private bool _release;
        #region Music
        [Header("Music")]
        public AudioClip Music;
        #endregion

        #region UI

        [Header("UI")]
        public AudioClip ButtonClick;
        public AudioClip AchievementAcquired;
        public AudioClip LockedCharacter;
        public AudioClip UnlockCharacter;
        public AudioClip UpgradeBought;
        public AudioClip Evolve;
        public AudioClip PlayerUpgradeComplete;
        public AudioClip InsufficientFunds;
        public AudioClip CoinOneTime;
        public AudioClip CoinThreeTimes;
        public AudioClip CurrencyPop;
        public AudioClip PiggyBankBreak;
        public AudioClip PiggyShaking;
        public AudioClip Coins;
        public AudioClip Reward;
        public AudioClip CoinsBag;
        public AudioClip LuckyWheelTick;

        #endregion

        #region Effects
        [Header("Effects")]
        public AudioClip EffectChestOpened;
        public AudioClip EffectCardFlip1;
        public AudioClip EffectCardFlip2;
        public AudioClip EffectCardFlip3;
        public AudioClip EffectLabLightning;
        public AudioClip EffectLabDraw;
        public AudioClip EffectBuildStart;
        public AudioClip EffectBuildDone;
        // CARD EFFECTS
        public AudioClip EffectLargeBall;
        public AudioClip EffectSmallBall;
        public AudioClip EffectIce;
        public AudioClip EffectBubblegum;
        public AudioClip EffectSlime;
        public AudioClip EffectGrow;
        public AudioClip EffectShrink;
        public AudioClip EffectGypsum;
        public AudioClip EffectHelm;
        public AudioClip EffectJump;
        public AudioClip EffectReverse;
        public AudioClip EffectSpeed;
        public AudioClip EffectStrength;
        public AudioClip EffectInvisible;
        public AudioClip EffectWeakness;
        public AudioClip EffectCash;
        public AudioClip EffectFart;
        public AudioClip EffectAffectedByFart;
        public AudioClip EffectShield;
        public AudioClip EffectAffectedByPunch;
        public AudioClip EffectBoot;
        public AudioClip EffectToiletBell;
        public AudioClip EffectExplosion;
        public AudioClip EffectPlayerEliminated;
        public AudioClip EffectIncreaseStat;
        public AudioClip EffectDecreaseStat;
        public AudioClip EffectPoison;
        public AudioClip EffectRevive;
        public AudioClip PowerUp;
        public AudioClip PowerDown;

        #endregion

        #region Level
        [Header("Level")]
        public AudioClip MatchStart;
        public AudioClip BallHit;
        public AudioClip BallPlayerHit;
        public AudioClip Jump;
        public AudioClip Goal;
        public AudioClip Kick;
        public AudioClip CrossBarHit;
        public AudioClip BallKick;
        public AudioClip CrossBar;
        public AudioClip Referee;
        public AudioClip Cheer;
		public AudioClip MatchWon;
		public AudioClip MatchLost;
        public AudioClip TournamentWon;

        #endregion

        #region Assets
        
        #endregion
        #region Variables
        #endregion

        #region Properties

        public AudioClip RandomCardFlip
        {
            get
            {
                // Random.Range with int bounds excludes the maximum, so each read picks index 0, 1
                // or 2 with equal chance.
                var audioClips = new[] { EffectCardFlip1, EffectCardFlip2, EffectCardFlip3 };
                int i = Random.Range(0, audioClips.Length);
                return audioClips[i];
            }
        }

        #endregion

        #region UnityMethods
        #endregion

        #region ObjectMethods

        public void SetIsSoundEnabled(bool isSoundEnabled)
        {
            // Mute is the inverse of enabled, and the new setting is saved immediately.
            SoundManager.MuteSFX(!isSoundEnabled);

            GlobalData.ApplicationData.SoundEnabled = isSoundEnabled;
            GlobalData.ApplicationDS.Save();
        }

        public void SetIsMusicEnabled(bool isMusicEnabled)
        {
            SoundManager.MuteMusic(!isMusicEnabled);

            GlobalData.ApplicationData.MusicEnabled = isMusicEnabled;
            GlobalData.ApplicationDS.Save();
        }
        #endregion

        #region Methods
        #endregion

        #region PublicMethods

        #endregion
        #region PrivateMethods
        private void Awake()
        {
            Instance = this;

            System.Type t = this.GetType();
            // GetFields with no flags returns the public fields only, so lazily loaded clips must
            // be public.
            System.Reflection.FieldInfo[] fieldInfoArray = t.GetFields();

            foreach (System.Reflection.FieldInfo fieldInfo in fieldInfoArray)
            {
                // The value is read before the type test; non-clip fields cast to null and are
                // then rejected by the type check.
                AudioClip clip = fieldInfo.GetValue(this) as AudioClip;
                if (fieldInfo.FieldType == typeof(AudioClip) && !_IgnoreListOnBuild.Contains(clip))
                {
                    // m_AudioPropertyName and m_AudioUrl are parallel lists. If "Goal" sits at
                    // index 3, the Goal field is deferred and gets its path from m_AudioUrl[3].
                    int index = m_AudioPropertyName.IndexOf(fieldInfo.Name);
                    if (index != -1)
                    {
                        // One sample, one channel and a frequency of 1, filled with zero, gives a
                        // distinct silent clip that serves as a unique dictionary key for each
                        // field.
                        AudioClip empty = AudioClip.Create("empty", 1, 1, 1, false);
                        float[] x = new float[1]; empty.SetData(x, 0);
                        m_EmptyAudioAndUrl[empty] = m_AudioUrl[index];
                        fieldInfo.SetValue(this, empty);
                    }
                }
            }
            

        }

        private void Start ()
        {
            SoundManager.MuteSFX(!GlobalData.ApplicationData.SoundEnabled);
            SoundManager.MuteMusic(!GlobalData.ApplicationData.MusicEnabled);
        }
        #endregion

        #region InternalMethods
        public List<string> m_AudioPropertyName = new List<string>();
        public List<string> m_AudioUrl = new List<string>();
        private Dictionary<AudioClip, string> m_EmptyAudioAndUrl = new Dictionary<AudioClip, string>();

        /// <summary>
        /// The argument must be a placeholder created in Awake; any other clip throws
        /// KeyNotFoundException. IndexOf finds the first property with this path, so if paths
        /// repeat, that first field is the one updated. The mapping is kept, so calling again with
        /// the same placeholder loads it again.
        /// </summary>
        public AudioClip Inicialize(AudioClip audio)
        {
            string url = m_EmptyAudioAndUrl[audio];

            int index = m_AudioUrl.IndexOf(url);
            System.Type t = this.GetType();
            System.Reflection.FieldInfo _fieldInfo = t.GetField(m_AudioPropertyName[index]);

            // Resources.Load returns null when nothing exists at the path, and that null is then
            // written to the field.
            audio = Resources.Load<AudioClip>(url);
            _fieldInfo.SetValue(this, audio);

            return audio;
        }
        #endregion
    }
}
