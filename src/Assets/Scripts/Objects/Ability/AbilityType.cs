namespace Assets.Scripts.Objects.Ability
{
    /// <summary>
    /// The ability a player uses in a match. Every card has a default one, picked by its class
    /// (CardDef.GetAbilityType); legendary cards get Boot.
    /// </summary>
    public enum AbilityType
    {
        None,
        Boot,
        Boxer,
        Farts,
        ScorpionMagnet
    }
}
