using System.Linq;
using System.Text;
using CristalWar.Server;
using CristalWar.UnityPlayer;
using UnityEngine;

// A test driven through the console player's scenes and commands, against an in-process game server
// (or, until StartServer, a local port where nothing listens).
public abstract class PlayerTest : GameTest
{
    protected readonly StringBuilder Output = new StringBuilder();
    protected readonly Commands Commands;
    protected GameServer Server;

    protected PlayerTest()
    {
        // Engine and command logs go to one buffer, which tests search for expected lines.
        EngineHost.Output = line => Output.AppendLine(line);
        Commands = new Commands(line => Output.AppendLine(line));
        Scenes.RegisterAll();
        // Each test starts unconnected.
        SyncManager.StaticIsConnected = false;
        // A free port where nothing listens, so a test without StartServer sees the server
        // unreachable.
        Globals.SERVER_BASE_URL = $"http://127.0.0.1:{GameServer.FreePort()}/";
    }

    protected void StartServer(string version = "1.0", double joinWaitSeconds = 10)
    {
        Server = new GameServer(GameServer.FreePort(), version, joinWaitSeconds);
        Server.Start();
        Globals.SERVER_BASE_URL = Server.BaseUrl;
    }

    protected void Load(string scene) => EngineHost.LoadFirstScene(scene);

    protected void Run(params string[] commands)
    {
        foreach (var command in commands)
        {
            Commands.Execute(command);
        }
    }

    // Runs the step until done, at most `tries` times
    protected void WaitFor(System.Func<bool> done, string step = "wait 0.1", int tries = 3000)
    {
        // Stops early once done; after the last try it returns without failing.
        for (int i = 0; i < tries && !done(); i++) Run(step);
    }

    protected static T Find<T>(string path) where T : Component => Commands.Find(path).GetComponent<T>();

    protected static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

    public override void Dispose()
    {
        // The server stops before the base teardown.
        Server?.Stop();
        base.Dispose();
    }
}
