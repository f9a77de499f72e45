namespace Assets.Scripts.Data.Character
{
    /// <summary>
    /// Accessories. Member names equal the accessory names the server sends and stores, since
    /// they are parsed with Enum.Parse; values follow position, so a new accessory goes at the
    /// end.
    /// </summary>
    public enum AccessoryID
    {
        Undefined,
        /// <summary>
        /// No accessory worn.
        /// </summary>
        None,
        /// <summary>
        /// Wildcard that never names a real accessory, so amounts of it are never counted.
        /// </summary>
        ANY,
        GlassesSun1
    }
}
