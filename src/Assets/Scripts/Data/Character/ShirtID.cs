namespace Assets.Scripts.Data.Character
{
    /// <summary>
    /// Shirts. Member names are what the server stores with the outfit, since they are parsed
    /// with Enum.Parse; values follow position, so a new shirt goes at the end.
    /// </summary>
    public enum ShirtID
    {
        Undefined,
        /// <summary>
        /// No shirt worn; a shirt level is read only for another shirt.
        /// </summary>
        None
    }
}
