namespace Assets.Scripts.Objects.SpecialAbility
{
    /// <summary>
    /// What a card's special ability does; one value for each action class in Actions/. Also keys
    /// the ability sprites in the avatar definitions.
    /// </summary>
    public enum SpecialAbilityAction
    {
        None,
        Neutralize,
        Protection,
        Rage,
        Resilience,
        Tamper
    }
}
