// Stand-in for the Unity player (not Unity's code): applies the settings, loads the scene "Preload",
// then reads one command a line from standard input and runs the frames it asks for.
using System;
using UnityEngine;

namespace CristalWar.UnityPlayer
{
    public static class Program
    {
        public static void Main()
        {
            Settings.Apply();
            Scenes.RegisterAll();
            EngineHost.LoadFirstScene("Preload");
            var commands = new Commands(Console.WriteLine);
            string line;
            while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
            {
                if (Console.IsInputRedirected)
                {
                    Console.WriteLine("> " + line);
                }
                if (!commands.Execute(line))
                {
                    break;
                }
            }
        }
    }

    public static class Settings
    {
        public static void Apply()
        {
            Globals.SERVER_BASE_URL = Environment.GetEnvironmentVariable("CRISTALWAR_SERVER") ?? "http://127.0.0.1:5080/";
            EngineHost.DataPath = Environment.GetEnvironmentVariable("CRISTALWAR_DATA") ?? EngineHost.DataPath;
            EngineHost.Version = Environment.GetEnvironmentVariable("CRISTALWAR_VERSION") ?? "1.0";
        }
    }
}
