/*
 * Celebrates a player level-up. It shows the new level, records it and logs it, and credits the
 * level's rewards one by one after a delay. It also lists the cards whose unlock level equals the
 * new level. Card views already under the parent are reused by type. Missing views are created
 * from prefabs, unused ones are hidden, and all cards are finally ordered by rarity. The continue
 * button appears once the rewards are paid, or the window closes itself when there is no button.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Equipment;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Windows.Extensions;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Character;
using Assets.Scripts.Utils.Firebase;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerLevelUpWindowController : WindowControllerExtended
{
    public Button ContinueButton;
    public TextMeshProUGUI newLevel;
    public CurrencyDisplayWithLabel Reward1;
    public CurrencyDisplayWithLabel Reward2;
    public float Delay = 5f;
    /// <summary>
    /// Replaced on every open with the rewards for the level; only the first two entries are shown
    /// and credited.
    /// </summary>
    public CurrencyAmount[] reward;

    public GameObject UnlockedCards;
    public Transform UnlockedCardsParent;
    public GameObject CharacterCardPrefab;
    public GameObject HatCardPrefab;
    public GameObject AccessoryCardPrefab;

    private int _level;

    private void OnEnable()
    {
        if (ContinueButton != null)
        {
            ContinueButton.onClick.AddListener(OncloseClick);
        }
    }

    private void OnDisable()
    {
        if (ContinueButton != null)
        {
            ContinueButton.onClick.RemoveListener(OncloseClick);
        }
    }

    protected internal override void PrepareToOpenWindow(object content)
    {
        // The context must convert to an int, since it becomes the level used by every step below.
        _level = Convert.ToInt32(content);
        Singleton<PlayfabManager>.Instance.Player.SubscribeLevel(_level);
        newLevel.text = _level.ToString();
        SoundManager.PlaySFX(SoundModel.Instance.PlayerUpgradeComplete);
        FirebaseManager.LogPlayerLevelUp(_level.ToString());
        reward = Singleton<PlayfabManager>.Instance.Player.GetLevelReward( _level);
        StartCoroutine(DelayedAddreward());
        ShowCardsUnlockedAtLvl();
    }

    private int ShowCardsUnlockedAtLvl()
    {
        var amount = 0;

        amount += ShowCardsUnlockedAtLvl<CharacterCardID, CharacterCardDefinition, PlayerCardController>(CharacterCardDefinition.Definitions, CharacterCardPrefab);
        amount += ShowCardsUnlockedAtLvl<HatID, HatDefinition, HatCardController>(HatDefinition.Definitions, HatCardPrefab);
        amount += ShowCardsUnlockedAtLvl<AccessoryID, AccessoryDefinition, AccessoryCardController>(AccessoryDefinition.Definitions, AccessoryCardPrefab);

        // Reorders across all three card types: setting each as the last sibling in ascending
        // rarity leaves the layout running from lowest to highest rarity.
        var allCards = UnlockedCardsParent.GetComponentsInChildren<ICardController>().ToList();
        allCards.Sort((c1, c2) =>
        {
            return c1.Rarity.CompareTo(c2.Rarity);
        });

        foreach (var c in allCards)
        {
            c.gameObject.transform.SetAsLastSibling();
        }

        UnlockedCards.SetActive(amount > 0);
        return amount;
    }

    /// <summary>
    /// Returns how many definitions unlock at exactly this level. Existing child controllers of
    /// this type are reused by position, prefab copies fill any shortfall, and leftover controllers
    /// are hidden.
    /// </summary>
    private int ShowCardsUnlockedAtLvl<TID, TDef, TCtrl>(TDef[] definitions, GameObject prefab)
        where TDef : ICardDef<TID>
        where TCtrl : ICardController<TID>
    {
        var appropriateTypes = new List<TDef>();
        foreach (var d in definitions)
        {
            if (d.AvailableFromLvl == _level)
            {
                appropriateTypes.Add(d);
            }
        }

        // The parameterless call returns only active children, so cards hidden on an earlier open
        // are not found here for reuse.
        var cards = UnlockedCardsParent.GetComponentsInChildren<TCtrl>();
        if (appropriateTypes.Count > 0)
        {
            appropriateTypes.Sort((c1, c2) =>
            {
                return c1.Rarity.CompareTo(c2.Rarity);
            });
            for (int i = 0; i < appropriateTypes.Count; i++)
            {
                TCtrl card;
                if (i < cards.Length)
                {
                    card = cards[i];
                    card.gameObject.SetActive(true);
                }
                else
                {
                    var item = Instantiate(prefab, UnlockedCardsParent, false);
                    card = item.GetComponent<TCtrl>();
                }
                card.InAlbum = false;
                card.InLeaguesWindow = true;
                card.LinkCard(appropriateTypes[i].ID);
            }
        }
        // For example, 2 unlocks against 3 existing views reuses the first two and hides the
        // third; 0 unlocks hides all of them.
        for (var i = appropriateTypes.Count; i < cards.Length; i++)
        {
            cards[i].gameObject.SetActive(false);
        }

        return appropriateTypes.Count;
    }

    /// <summary>
    /// The rewards appear on real time (the level screen under the result window pauses the game):
    /// with Delay 5 and two rewards, the first lands at 5 s, the
    /// second at 6 s and the button at 7 s.
    /// </summary>
    IEnumerator DelayedAddreward()
    {
        var delayPerObject = 1F;
        yield return new WaitForSecondsRealtime(Delay);
        if (reward.Length > 0)
        {
            Reward1.SetCurrency(reward[0]);
            Reward1.gameObject.SetActive(true);
            Currency.Instance.AddCurrency(reward[0], Reward1.transform.position);
            yield return new WaitForSecondsRealtime(delayPerObject);
        }
        if (reward.Length > 1)
        {
            Reward2.SetCurrency(reward[1]);
            Reward2.gameObject.SetActive(true);
            Currency.Instance.AddCurrency(reward[1], Reward2.transform.position);
            yield return new WaitForSecondsRealtime(delayPerObject);
        }
        if (ContinueButton)
        {
            ContinueButton.gameObject.SetActive(true);
        }
        else
        {
            // Without a continue button, the window closes itself ten seconds after the last
            // reward.
            yield return new WaitForSecondsRealtime(delayPerObject * 10F);
            CloseWindow();
        }
    }

    private void OncloseClick()
    {
        SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
        CloseWindow();
    }
}
