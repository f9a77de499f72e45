namespace Assets.Scripts.Objects.Chests
{
    /// <summary>
    /// Kinds of chest. The numbers are fixed because the title data's chest definitions name a
    /// chest by its number (cast with (ChestID)int), so a new chest goes at the end with the next
    /// number. Undefined is 0, so default(ChestID) marks an empty slot.
    /// </summary>
    public enum ChestID
    {
        Undefined = 0,
        /// <summary>
        /// A slot that holds nothing to open.
        /// </summary>
        None = 1,
        /// <summary>
        /// Given for the first multiplayer wins.
        /// </summary>
        Tutorial = 2,
        /// <summary>
        /// Given after the tutorial chests while total wins stay within the onboarding limit.
        /// </summary>
        Onboarding = 3,
        Wooden = 4,
        Bronze = 5,
        Silver = 6,
        Gold = 7,
        Diamond = 8,
        /// <summary>
        /// Earned by collecting goal skulls; it goes to its own slot.
        /// </summary>
        Skull = 9
    }
}
