namespace Assets.Scripts.Data.Character
{
    /// <summary>
    /// Hats. Member names equal the hat names the server sends and stores, since they are parsed
    /// with Enum.Parse; values follow position, so a new hat goes at the end.
    /// </summary>
    public enum HatID
    {
        /// <summary>
        /// default(HatID); its card always counts as unlocked.
        /// </summary>
        Undefined,
        /// <summary>
        /// No hat worn.
        /// </summary>
        None,
        HatBaseballCap1
    }
}
