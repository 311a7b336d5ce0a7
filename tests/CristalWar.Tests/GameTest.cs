using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty engine and its own empty data folder (a new player).
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// xUnit builds one instance per test, so each test gets its own folder.
    /// </summary>
    protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "cristalwar-tests", Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Directory.CreateDirectory(DataFolder);
        EngineHost.Output = _ => { };
        EngineHost.DataPath = DataFolder;
        EngineHost.Reset();
        PlayerInfo.PlayerData = null;
    }

    public virtual void Dispose()
    {
        EngineHost.Reset();
        PlayerInfo.PlayerData = null;
        // A folder that cannot be deleted is left behind rather than failing the test.
        try { Directory.Delete(DataFolder, true); } catch (IOException) { }
    }
}
