namespace Assets.Scripts.Objects.SpecialAbility
{
    /// <summary>
    /// When a card's special ability takes effect.
    /// </summary>
    public enum SpecialAbilityTrigger
    {
        None
    }
}
