/*
 * Holds the scene object, image and text references for an XP reward card view, plus a daily limit
 * flag; the second background, glow, icon and text fields mirror the roles of the first.
 */
using Assets.Scripts.Objects;
using Assets.Scripts.Objects.LeveledCards;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// View component for a xp reward card.
/// </summary>
public class XPRewardCard: MonoBehaviour
{
    public GameObject dailyCurrencyReward, cardReward, particle, textlay, hint, layout, back, timer;
    public bool DailyLimit = false;
    public Image background, backgrnd, glow, ico;
    public TMPro.TextMeshProUGUI cardtext;
    public Image background2, backgrnd2, glow2, ico2;
    public TMPro.TextMeshProUGUI cardtext2;
}
