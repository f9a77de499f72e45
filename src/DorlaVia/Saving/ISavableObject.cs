namespace DorlaVia.Saving
{
    /// <summary>
    /// Something kept in a save file of its own (see ADataStorage).
    /// </summary>
    public interface ISavableObject
    {
    }
}
