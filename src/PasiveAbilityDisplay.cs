/*
 * Fills a passive-ability panel for a character card. After the base setup it looks up the
 * selected special ability and compares the card's level with the ability's unlock level. That
 * decides whether the lock shadow and the ability name are shown. The localized name and
 * description are pointed at keys built from the card ID.
 */
using TMPro;
using UnityEngine;

public class PasiveAbilityDisplay : AbilityDisplay
{
    public TextMeshProUGUI UnlockLevelText;
    public GameObject LockShadow;

    public override void SetUp(Assets.Scripts.Objects.LeveledCards.Characters.CharacterCard card, Assets.Scripts.Windows.UpgradeCardController contoroller, int level, bool upgrade, int SelectedAbility)
    {
        base.SetUp(card, contoroller, level, upgrade, SelectedAbility);
        var cardName = card.ID.ToString();

        // Defaults used when the definition has no ability at this index: the unlock level shows
        // as 1 and the ability counts as locked.
        var unlockLevel = 1;
        bool unlocked = false;

        var abilityInfo = card.Definition.GetSpecialAbility(SelectedAbility);
        if (abilityInfo != null)
        {
            unlockLevel = abilityInfo.AviableFromlevel;
            // Example: an ability available from level 3 stays locked on a level 2 card and
            // unlocks at level 3.
            unlocked = card.Data.Level >= unlockLevel;
        }

        if (LockShadow)
            LockShadow.SetActive(!unlocked);

        if (UnlockLevelText)
            UnlockLevelText.text = unlockLevel.ToString();

        if (Name)
        {
            Name.gameObject.SetActive(unlocked);
            Name.Term = "Ability/" + cardName + "Ability";
        }
        
        if (descriptionText)
            descriptionText.Term = "Ability/" + cardName + "AbilityDesc";
        if (Icon)
        {
            // The icon comes from the shared presets for this card definition at index 0.
            Icon.sprite = DorlaVia.Utils.Singleton<Assets.Scripts.Objects.LeveledCards.LeveledCardPresets>.Instance.GetAbilitySprite(card.Definition, 0);
        }
    }

    /// <summary>
    /// Magnitudes below 1 are treated as fractions and become whole percents, so 0.254 becomes 25
    /// and -0.5 becomes -50. Values of 1 or more pass through unchanged.
    /// </summary>
    private float ConvertPercents(float Value)
    {
        if (Mathf.Abs(Value) < 1)
        {
            Value *= 100;
            Value = Mathf.Round(Value);
        }
        return Value;
    }

    /// <summary>
    /// Scales every value, so 1.5 becomes 150 and 0.254 becomes 25.
    /// </summary>
    private float AsPercents(float Value)
    {
        Value *= 100;
        Value = Mathf.Round(Value);
        return Value;
    }
}
