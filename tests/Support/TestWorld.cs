using System;
using System.IO;
using Stubs.Engine;

/// <summary>
/// A fresh start for one test: its own data folder, a fresh engine and fresh stand-ins (the engine's and the
/// packages'). Dispose removes the folder.
/// </summary>
public sealed class TestWorld : IDisposable
{
    public string DataFolder { get; }

    public TestWorld()
    {
        DataFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataFolder);
        Environment.SetEnvironmentVariable(EngineSettings.PersistentDataEnv, DataFolder);
        Engine.Reset();
        Stubs.Packages.PackageStandIns.Reset();
        Network.Reachable = true;
    }

    public void Dispose()
    {
        Engine.Reset();
        try
        {
            Directory.Delete(DataFolder, true);
        }
        catch (IOException)
        {
        }
    }
}
