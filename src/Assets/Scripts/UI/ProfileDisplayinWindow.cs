/*
 * A window version of the profile panel: it shows the player's name, level, progress bar and clan
 * badge, and runs the same XP fly and level-up bar animation. It has no profile button. Its bar
 * animation advances by unscaled time, so it keeps moving when Time.timeScale is zero. Signal
 * listeners are added on show and removed on hide. While the animation runs, a flag blocks the
 * signal-driven refreshes.
 */
namespace Assets.Scripts.UI {
    using Assets.Scripts.Core.Dough.View;
    using Assets.Scripts.Playfab;
    using DorlaVia.Server.Playfab;
    using DorlaVia.Utils;
    using DorlaVia.View.Behaviour;
    using DorlaVia.View.Window;
    using DorlaVia.View.Window.Behaviour;
    using System.Collections;
    using System.Collections.Generic;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;
    using static Assets.Scripts.Core.Dough.View.XPFlyAnimation;

    public class ProfileDisplayInWindow : AWindowBehaviour {

        [Space(10f)]
        public TextMeshProUGUI NameText;
        public TextMeshProUGUI LevelNumber;
        public Image ProgressFill;
        public Image ProgressFillAdditional;
        public GameObject XPFly;
        public BadgeShow Badge;
        public TextMeshProUGUI ClanName;

        /// <summary>
        /// True from AddXP until the bar animation ends; UpdateProgress and UpdateLevel return
        /// early while set, so the XP signal raised by AddXP cannot overwrite the animated bar.
        /// </summary>
        bool _xpAnimationRunning;
        /// <summary>
        /// Keeps each listener from being added or removed twice across repeated show and hide
        /// calls.
        /// </summary>
        bool _bListenerRegistered;

        //xp anim
        int _levelBeforeAnim;
        float _progressBeforeAnim;
        /// <summary>
        /// Set when CheckLevelUp opens a level-up window and cleared by OnCloseLevelUp; the
        /// coroutine waits while it is true.
        /// </summary>
        bool _openedLevelUp;

        /// <summary>
        /// All fields are filled before subscribing, so the window is current even if no signal
        /// follows.
        /// </summary>
        override protected internal void OnShowView(BaseParentViewBehaviour viewBehaviour) {
            base.OnShowView(viewBehaviour);
            UpdateAll();
            Subscribe();
        }

        override protected internal void OnHideView(BaseParentViewBehaviour viewBehaviour) {
            base.OnHideView(viewBehaviour);
            Unsubscribe();
        }

        void Subscribe() {
            if(!_bListenerRegistered) {
                _bListenerRegistered = true;
                Singleton<PlayfabManager>.Instance.SignalOnPlayerInfoLoaded.AddListener(UpdateName);
                Singleton<PlayfabManager>.Instance.Player.SignalOnLevelChanged.AddListener(UpdateLevel);
                Singleton<PlayfabManager>.Instance.Player.SignalOnXPChanged.AddListener(UpdateProgress);
            }
        }

        void Unsubscribe() {
            if(_bListenerRegistered) {
                _bListenerRegistered = false;
                // The PlayFab manager may already be destroyed during shutdown; its listeners are
                // then left alone.
                if(Singleton<PlayfabManager>.Instance != null) {
                    Singleton<PlayfabManager>.Instance.SignalOnPlayerInfoLoaded.RemoveListener(UpdateName);
                    Singleton<PlayfabManager>.Instance.Player.SignalOnLevelChanged.RemoveListener(UpdateLevel);
                    Singleton<PlayfabManager>.Instance.Player.SignalOnXPChanged.RemoveListener(UpdateProgress);
                }
            }
        }

        void UpdateAll() {
            UpdateName();
            UpdateProgress();
            UpdateLevel();
            this.UpdateClan();
        }

        private void UpdateClan() {
            int flagIndex = -1;
            string clanName = string.Empty;

            // A missing clan or empty ClanID leaves the badge at -1 and hides the clan label.
            if (ClanPlayFab.Instance.Clan != null && ClanPlayFab.Instance.Clan.ClanID != string.Empty) {
                flagIndex = ClanPlayFab.Instance.Clan.FlagData;
                clanName = ClanPlayFab.Instance.Clan.ClanName;
            }

            if (Badge)
                this.Badge.SetupFlagFromHash(flagIndex);

            if (ClanName) {
                if (clanName != string.Empty) {
                    this.ClanName.gameObject.SetActive(true);
                    this.ClanName.text = clanName;
                } else
                    this.ClanName.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The signal's int argument is ignored; the fill is always read from GetProgressInLevel.
        /// </summary>
        void UpdateProgress(int obj = -1) {
            if (ProgressFill && !_xpAnimationRunning) {
                ProgressFill.fillAmount = Singleton<PlayfabManager>.Instance.Player.GetProgressInLevel();
            }
        }

        void UpdateLevel() {
            if (_xpAnimationRunning)
                return;
            if (this.LevelNumber) {
                this.LevelNumber.text = Singleton<PlayfabManager>.Instance.Player.Level.ToString();
            }
        }

        /// <summary>
        /// A return of -1 means no level is waiting; otherwise a level-up window opens for the
        /// returned level.
        /// </summary>
        void CheckLevelUp() {
            int level = Singleton<PlayfabManager>.Instance.Player.FirstUnsubscribeLevel();
            if (level != -1) {
                Singleton<WindowManager>.Instance.OpenWindowOnRoot(WindowID.PlayerLevelUp, level, OnCloseLevelUp);
                _openedLevelUp = true;
            }
        }

        void OnCloseLevelUp(WindowReturnData windowReturnData) {
            _openedLevelUp = false;
        }

        /// <summary>
        /// Adapter so the level signal's int payload can call the parameterless refresh.
        /// </summary>
        void UpdateLevel(int obj) {
            UpdateLevel();
        }

        void UpdateName() {
            if (NameText) {
                NameText.text = Singleton<PlayfabManager>.Instance.PlayerName;
            }
        }

        /// <summary>
        /// Player.Level is stored before the XP is added, so the difference afterwards is the
        /// number of levels gained, e.g. 2 to 3 gives one full-bar step.
        /// </summary>
        public void AddXP(int amount, Vector3 startPosition) {
            if (XPFly) {
                var xpinst = GameObject.Instantiate(XPFly, this.transform.parent);

                var xpflys = xpinst.GetComponent<XPFlyAnimation>();
                if (xpflys) {
                    _xpAnimationRunning = true;
                    xpflys.Initialize(amount, startPosition, this.LevelNumber.GetComponent<RectTransform>().position, FinishedAnimationXP);
                    _levelBeforeAnim = Singleton<PlayfabManager>.Instance.Player.Level;
                    Singleton<PlayfabManager>.Instance.Player.XP += amount;
                    xpflys.transform.SetAsLastSibling();
                    xpflys.transform.localPosition = UnityEngine.Vector3.zero;
                    _progressBeforeAnim = ProgressFill.fillAmount;
                } else {
                    // A prefab without XPFlyAnimation is destroyed and the bar animation begins
                    // immediately.
                    GameObject.Destroy(xpinst.gameObject);
                    _xpAnimationRunning = true;
                    _levelBeforeAnim = Singleton<PlayfabManager>.Instance.Player.Level;
                    Singleton<PlayfabManager>.Instance.Player.XP += amount;
                    FinishedAnimationXP();
                }
            } else {
                _xpAnimationRunning = true;
                _levelBeforeAnim = Singleton<PlayfabManager>.Instance.Player.Level;
                Singleton<PlayfabManager>.Instance.Player.XP += amount;
                FinishedAnimationXP();
            }
        }

        void FinishedAnimationXP() {
            StartCoroutine(AddinProgressAnimation());
        }

        /// <summary>
        /// The final in-level progress is read once at the start. Each gained level then animates
        /// to full, waits for its window, resets to empty and updates the label; going from 2 to 3
        /// shows 3 after the first step.
        /// </summary>
        IEnumerator AddinProgressAnimation() {
            int levelsGained = Singleton<PlayfabManager>.Instance.Player.Level - _levelBeforeAnim;
            float actualprogress = Singleton<PlayfabManager>.Instance.Player.GetProgressInLevel();
            float helpTime = 0f;


            if (ProgressFillAdditional) {
                ProgressFillAdditional.gameObject.SetActive(true);
            }

            while (levelsGained > 0) {
                if (ProgressFillAdditional) {
                    ProgressFillAdditional.fillAmount = 1f;
                }
                var beforeProgress = ProgressFill.fillAmount;
                helpTime = 0f;
                // unscaledDeltaTime ignores Time.timeScale, so a step takes just over one real
                // second even while the game is paused.
                while (helpTime <= 1f) {
                    helpTime += Time.unscaledDeltaTime;
                    ProgressFill.fillAmount = Mathf.Lerp(beforeProgress, 1f, helpTime);
                    yield return null;
                }

                CheckLevelUp();
                while (_openedLevelUp)
                    yield return null;


                ProgressFill.fillAmount = 0f;
                levelsGained--;
                LevelNumber.text = (Singleton<PlayfabManager>.Instance.Player.Level - levelsGained).ToString();
            }

            // The second fill jumps to the final progress so it leads the main bar during the last
            // ease.
            if (ProgressFillAdditional) {
                ProgressFillAdditional.fillAmount = actualprogress;
            }

            var beforeProgress1 = ProgressFill.fillAmount;
            helpTime = 0f;
            while (helpTime <= 1f) {
                helpTime += Time.unscaledDeltaTime;
                ProgressFill.fillAmount = Mathf.Lerp(beforeProgress1, actualprogress, helpTime);
                yield return null;
            }

            if (ProgressFillAdditional) {
                ProgressFillAdditional.gameObject.SetActive(false);
            }

            // Clearing the flag first lets the following refreshes take effect; the closing
            // CheckLevelUp also catches levels pending when none were gained here.
            _xpAnimationRunning = false;
            UpdateProgress();
            UpdateLevel();
            CheckLevelUp();
        }
    }

}
