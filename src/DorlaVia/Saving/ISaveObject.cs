namespace DorlaVia.Saving
{
    /// <summary>
    /// Data that a storage writes whenever the data asks to be saved (see ASaveObject).
    /// </summary>
    public interface ISaveObject
    {
    }
}
