/*
 * Shows the local player's name, level, in-level progress bar and clan badge, and keeps them
 * current through PlayFab signals that are added when the view is shown and removed when it is
 * hidden. AddXP adds the XP to the player at once and spawns a flying XP prefab. When the prefab
 * finishes, a coroutine fills the bar once for each level gained, waits on each level-up window,
 * then eases the bar to the final progress. While that runs, _xpAnimationRunning makes the
 * signal-driven refreshes skip, so they cannot overwrite the animated bar and level text.
 */
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Playfab;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Behaviour;
using DorlaVia.View.Window;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ProfileDisplay : ABaseViewBehaviour {

    [Space(10f)]
    public TextMeshProUGUI NameText;
    public TextMeshProUGUI LevelNumber;
    public Image ProgressFill;
    public Image ProgressFillAdditional;
    public GameObject XPFly;
    public BadgeShow Badge;
    public TextMeshProUGUI ClanName;
    public Button OpenProfileButton;

    /// <summary>
    /// Set in AddXP and cleared only at the end of AddinProgressAnimation; while true,
    /// UpdateProgress and UpdateLevel do nothing, so the XP signal raised by AddXP's own XP change
    /// cannot jump the bar to its end value.
    /// </summary>
    bool _xpAnimationRunning;
    /// <summary>
    /// Makes Subscribe and Unsubscribe idempotent, so repeated show or hide calls add or remove
    /// each listener only once.
    /// </summary>
    bool _bListenerRegistered;

    //xp anim
    int _levelBeforeAnim;
    float _progressBeforeAnim;
    /// <summary>
    /// True while a level-up window opened by CheckLevelUp is showing; the progress coroutine waits
    /// on it and OnCloseLevelUp clears it.
    /// </summary>
    bool _openedLevelUp;

    /// <summary>
    /// Refreshes every field before subscribing, so the panel is correct even if no signal fires
    /// after it is shown.
    /// </summary>
    override protected internal void OnShowView(BaseParentViewBehaviour parentView) {
        base.OnShowView(parentView);
        UpdateAll();
        Subscribe();
    }

    override protected internal void OnHideView(BaseParentViewBehaviour parentView) {
        base.OnHideView(parentView);
        Unsubscribe();
    }

    void Subscribe() {
        if(!_bListenerRegistered) {
            _bListenerRegistered = true;
            Singleton<PlayfabManager>.Instance.SignalOnPlayerInfoLoaded.AddListener(UpdateName);
            Singleton<PlayfabManager>.Instance.Player.SignalOnLevelChanged.AddListener(UpdateLevel);
            Singleton<PlayfabManager>.Instance.Player.SignalOnXPChanged.AddListener(UpdateProgress);
            if (OpenProfileButton != null) {
                this.OpenProfileButton.onClick.AddListener(OpenPlayerProfileWindow);
            }

        }
    }

    void Unsubscribe() {
        if(_bListenerRegistered) {
            _bListenerRegistered = false;
            // The manager can already be gone during shutdown; then the PlayFab listeners are not
            // removed, but the button listener still is.
            if(Singleton<PlayfabManager>.Instance != null) {
                Singleton<PlayfabManager>.Instance.SignalOnPlayerInfoLoaded.RemoveListener(UpdateName);
                Singleton<PlayfabManager>.Instance.Player.SignalOnLevelChanged.RemoveListener(UpdateLevel);
                Singleton<PlayfabManager>.Instance.Player.SignalOnXPChanged.RemoveListener(UpdateProgress);
            }
            if (this.OpenProfileButton != null) {
                this.OpenProfileButton.onClick.RemoveListener(OpenPlayerProfileWindow);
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

        // With no clan or an empty ClanID, the badge is given -1 and the clan label is hidden.
        if(ClanPlayFab.Instance.Clan != null && ClanPlayFab.Instance.Clan.ClanID != string.Empty) {
            flagIndex = ClanPlayFab.Instance.Clan.FlagData;
            clanName = ClanPlayFab.Instance.Clan.ClanName;
        }

        if (Badge) {
            this.Badge.SetupFlagFromHash(flagIndex);
        }

        if (ClanName) {
            if(clanName != string.Empty) {
                this.ClanName.gameObject.SetActive(true);
                this.ClanName.text = clanName;
            }else
                this.ClanName.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// The int matches the XP signal's payload and is ignored; the fill always comes from
    /// GetProgressInLevel.
    /// </summary>
    void UpdateProgress(int xp = -1) {
        if (ProgressFill && !_xpAnimationRunning) {
            ProgressFill.fillAmount = Singleton<PlayfabManager>.Instance.Player.GetProgressInLevel();
        }
    }

    void UpdateLevel() {
        if (_xpAnimationRunning)
            return;
        if(this.LevelNumber) {
            this.LevelNumber.text = Singleton<PlayfabManager>.Instance.Player.Level.ToString();
        }
    }

    /// <summary>
    /// FirstUnsubscribeLevel returns -1 when no level is pending; otherwise the level-up window
    /// opens for that level and closing it calls OnCloseLevelUp.
    /// </summary>
    void CheckLevelUp() {
        int level = Singleton<PlayfabManager>.Instance.Player.FirstUnsubscribeLevel();
        if(level != -1) {
            Singleton<WindowManager>.Instance.OpenWindowOnRoot(WindowID.PlayerLevelUp, level, OnCloseLevelUp);
            _openedLevelUp = true;
        }
    }

    void OnCloseLevelUp(WindowReturnData windowReturnData) {
        _openedLevelUp = false;
    }

    /// <summary>
    /// Lets the level signal, which passes an int, reuse the parameterless refresh.
    /// </summary>
    void UpdateLevel(int level) {
        UpdateLevel();
    }

    void UpdateName() {
        if (NameText) {
            NameText.text = Singleton<PlayfabManager>.Instance.PlayerName;
        }
    }

    /// <summary>
    /// The level is stored before XP is added so the coroutine can count the levels gained, e.g.
    /// level 4 before and 6 after the XP gives two full-bar steps.
    /// </summary>
    public void AddXP(int amount, Vector3 startPosition) {
        if (XPFly) {
            var xpinst = GameObject.Instantiate(XPFly, transform.parent);

            var xpflys = xpinst.GetComponent<XPFlyAnimation>();
            if (xpflys) {
                _xpAnimationRunning = true;
                xpflys.Initialize(amount, startPosition, this.LevelNumber.GetComponent<RectTransform>().position, FinishedAnimationXP);
                _levelBeforeAnim = Singleton<PlayfabManager>.Instance.Player.Level;
                Singleton<PlayfabManager>.Instance.Player.XP += amount;
                xpflys.transform.SetAsLastSibling();
                xpflys.transform.localPosition = Vector3.zero;
                _progressBeforeAnim = ProgressFill.fillAmount;
            } else {
                // Without an XPFlyAnimation component, the instance is removed and the bar
                // animation starts at once.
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
    /// Each gained level fills the bar from its current value to full, waits for that level's
    /// window, resets it to empty and shows the level reached; from 4 to 6 the label reads 5, then
    /// 6. The last step eases to the progress read at the start.
    /// </summary>
    IEnumerator AddinProgressAnimation() {
        int levelsGained = Singleton<PlayfabManager>.Instance.Player.Level - _levelBeforeAnim;
        float actualprogress = Singleton<PlayfabManager>.Instance.Player.GetProgressInLevel();
        float helpTime = 0f;


        // The second fill shows each step's target ahead of the main bar: full during level steps,
        // then the final progress.
        if (ProgressFillAdditional) {
            ProgressFillAdditional.gameObject.SetActive(true);
        }

        while(levelsGained > 0) {
            if (ProgressFillAdditional) {
                ProgressFillAdditional.fillAmount = 1f;
            }
            var beforeProgress = ProgressFill.fillAmount;
            helpTime = 0f;
            // Lerp clamps its t at 1, and the loop runs until helpTime passes 1, so each step
            // takes just over one second of scaled game time.
            while(helpTime <= 1f) {
                helpTime += Time.deltaTime;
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

        if (ProgressFillAdditional) {
            ProgressFillAdditional.fillAmount = actualprogress;
        }

        var beforeProgress1 = ProgressFill.fillAmount;
        helpTime = 0f;
        while(helpTime <= 1f) {
            helpTime += Time.deltaTime;
            ProgressFill.fillAmount = Mathf.Lerp(beforeProgress1, actualprogress, helpTime);
            yield return null;
        }

        if (ProgressFillAdditional) {
            ProgressFillAdditional.gameObject.SetActive(false);
        }

        // The flag is cleared first so UpdateProgress and UpdateLevel apply the final values; the
        // last CheckLevelUp shows any level still pending, including when no level was gained.
        _xpAnimationRunning = false;
        UpdateProgress();
        UpdateLevel();
        CheckLevelUp();
    }

    void OpenPlayerProfileWindow() {

        // The profile window receives the player's PlayFab id, name and country under the keys ID,
        // Name and Country.
        var parameters = new Dictionary<string, string> {
            { "ID", Singleton<PlayfabManager>.Instance.PlayfabId },
            { "Name", Singleton<PlayfabManager>.Instance.PlayerName },
            { "Country", Singleton<PlayfabManager>.Instance.PlayerCountry }
        };

        Singleton<WindowManager>.Instance.OpenWindowOnRoot(WindowID.PlayerProfile, parameters);
    }
}
