namespace Assets.Scripts.Playfab
{
    /// <summary>
    /// One running cloud function call of CloudScript, kept by CloudScript until it reports itself
    /// finished.
    /// </summary>
    interface ICloudScriptInternalExecutionHandler
    {
    }
}
