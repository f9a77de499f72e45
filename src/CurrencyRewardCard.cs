/*
 * Shows a currency reward card in one of two states. SetupDailyLimit switches between the daily
 * reward object and the background with particles. It returns early when asked for the state
 * already recorded in DailyLimit, so the scene objects must match DailyLimit at start for the
 * switch to show correctly.
 */
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Playfab.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CurrencyRewardCard : MonoBehaviour
{
    public GameObject dailyCurrencyReward;
    public GameObject cardReward;
    public GameObject particle;
    public GameObject textlay;
    public GameObject hint;
    public GameObject layout;
    public GameObject back;
    public GameObject timer;

    /// <summary>
    /// True after SetupDailyLimit(true), when the daily reward object is shown and the particles
    /// are hidden.
    /// </summary>
    public bool DailyLimit;

    public Image background;
    public Image backgrnd;
    public Image glow;
    public Image ico;
    public TextMeshProUGUI cardtext;
    public Image background2;
    public Image backgrnd2;
    public Image glow2;
    public Image ico2;
    public TextMeshProUGUI cardtext2;

    public void SetupDailyLimit(bool available)
    {
        if (available == DailyLimit)
            return;
        if (available)
        {
            particle.SetActive(false);
            dailyCurrencyReward.SetActive(true);
            background.gameObject.SetActive(false);
            DailyLimit = true;
        }
        else
        {
            particle.SetActive(true);
            background.gameObject.SetActive(true);
            dailyCurrencyReward.SetActive(false);
            DailyLimit = false;
        }
    }
}
