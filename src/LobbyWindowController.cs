using System.Collections;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.Windows.Extensions;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using UnityEngine;
using UnityEngine.UI;

public class LobbyWindowController : WindowControllerExtended
{
    public PlayerLobbyDisplay Player;
    public PlayerLobbyDisplay Opponent;
    public Image ProgressFill;
    public Animator OpponentAnim;

    private float startTime;
    private bool waitForNewOpponent;

    public float minTimeWait = 2f;

    protected internal override void PrepareToOpenWindow(object context)
    {
        waitForNewOpponent = false;
        // A true context ignores any cached opponent and waits for a newly loaded one.
        if(context != null && context is bool)
        {
            waitForNewOpponent = (bool)context;
        }
        PlayfabManager.Instance.OnLevelLoaded.AddListener(OnMatchStarting);
        startTime = Time.realtimeSinceStartup;
        Player.SetupPlayer();

        if (Assets.Scripts.Playfab.MultiplayerData.NextOpponent != null &&
            Assets.Scripts.Playfab.MultiplayerData.NextOpponent.Character != null && 
            !Assets.Scripts.Playfab.MultiplayerData.IsCurrentlyGettingOpponent && !waitForNewOpponent)
            Opponent.SetupOpponent(Assets.Scripts.Playfab.MultiplayerData.NextOpponent);
        else
        {
            Assets.Scripts.Playfab.MultiplayerData.OnOpponentTeamLoadedSignal.AddListener(OpponentLoaded);
        }

        if (ProgressFill != null)
        {
            ProgressFill.fillAmount = 0f;
        }
    }

    protected internal override void OnWindowReady()
    {
        base.OnWindowReady();
        // The timer restarts here so the minimum wait counts from when the window is shown.
        startTime = Time.realtimeSinceStartup;
        StartCoroutine(FillProgressBar());
    }

    protected internal override void OnWindowClosed(bool onPreload)
    {
        PlayfabManager.Instance.OnLevelLoaded.RemoveListener(OnMatchStarting);
        Assets.Scripts.Playfab.MultiplayerData.OnOpponentTeamLoadedSignal.RemoveListener(OpponentLoaded);
    }

    private void OnMatchStarting()
    {
        // Unsubscribes first so that one level load starts the match only once.
        PlayfabManager.Instance.OnLevelLoaded.RemoveListener(OnMatchStarting);
        var elapsedTime = Time.realtimeSinceStartup - startTime;
        // Keeps the lobby up for at least minTimeWait. With 2 s and a load after 0.5 s, it waits
        // 1.5 s more.
        if (elapsedTime < minTimeWait)
        {
            StartCoroutine(FakeWait(minTimeWait - elapsedTime));
        }
        else
        {
            StartMatch();
        }
    }

    /// <summary>
    /// Fills over minTimeWait in unscaled time. The last step can pass 1, so the fill is set to
    /// exactly 1 after the loop.
    /// </summary>
    private IEnumerator FillProgressBar()
    {
        float t = 0f;
        while(t <= 1f)
        {
            ProgressFill.fillAmount = t;
            yield return null;
            t += Time.unscaledDeltaTime / minTimeWait;
        }
        ProgressFill.fillAmount = 1f;
    }


    private IEnumerator FakeWait(float waitTime)
    {
        yield return new WaitForSecondsRealtime(waitTime);
        StartMatch();
    }

    private void OpponentLoaded()
    {
        Assets.Scripts.Playfab.MultiplayerData.OnOpponentTeamLoadedSignal.RemoveListener(OpponentLoaded);
        if (waitForNewOpponent)
        {
            Opponent.SetupOpponent(Assets.Scripts.Playfab.MultiplayerData.NextOpponent);
        }
        else
        {
            Opponent.SetupOpponent(Assets.Scripts.Playfab.MultiplayerData.CurrentOpponent);
        }
        waitForNewOpponent = false;
    }

    private void ShowRealOpponent()
    {
        OpponentAnim.SetTrigger("cardsFound");
    }

    private void StartMatch()
    {
        ShowRealOpponent();
        StartCoroutine(WaitForEndAnimation());
    }

    private IEnumerator WaitForEndAnimation()
    {
        // Gives the cardsFound animation time to play before the window closes and the match
        // starts.
        yield return new WaitForSecondsRealtime(1.5f);
        LevelScreenController controller = FindObjectOfType<LevelScreenController>();
        this.CloseWindow(null, (w) => {
            controller.StartMatch();
        });
    }
}
