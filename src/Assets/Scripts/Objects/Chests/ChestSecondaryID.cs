namespace Assets.Scripts.Objects.Chests
{
    /// <summary>
    /// Variant of a chest kind, kept beside the ChestID in slots and chest tables. Undefined is
    /// the default and means no variant.
    /// </summary>
    public enum ChestSecondaryID
    {
        Undefined,
        Worst,
        Base
    }
}
