using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Stubs.Engine;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The start: plays the engine's part for the game. It sets the data folder, loads the launch scene
    /// (the launch objects wake in order), runs the first frames while the game logs in and loads, then
    /// takes typed commands from the arguments (a scripted run: each argument is one command, and the
    /// app quits after the last) or, without any, from standard input until "quit" or its end.
    /// The engine's log goes to standard error; what the commands print goes to standard output.
    /// </summary>
    public static class Program
    {
        private const string DefaultDataFolder = ".gamedata";

        private const string Usage =
@"usage: dotnet run --project example -- [options] [command ...]
options:
  --data DIR          the data folder (default: $UNITY_PERSISTENT_DATA_PATH, else ./.gamedata)
  --fresh             empty the data folder first (a first start)
  --offline           start with the network off
  --server FILE       the stand-in server's state file, shared by several data folders (devices)
  --startup SECONDS   game time to run before the first command (default 2)
  --log all|warnings|errors|none   which engine log lines go to standard error (default all)
Each other argument is one command (quote it); without commands they are read from standard input.";

        public static int Main(string[] args)
        {
            string dataFolder = Environment.GetEnvironmentVariable(EngineSettings.PersistentDataEnv);
            if (string.IsNullOrEmpty(dataFolder))
            {
                dataFolder = DefaultDataFolder;
            }
            bool fresh = false;
            bool offline = false;
            float startupSeconds = 2f;
            var commands = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--data":
                        dataFolder = args[++i];
                        break;
                    case "--fresh":
                        fresh = true;
                        break;
                    case "--offline":
                        offline = true;
                        break;
                    case "--server":
                        Stubs.PlayFab.PlayFabServer.SharedStateFile = Path.GetFullPath(args[++i]);
                        break;
                    case "--startup":
                        startupSeconds = float.Parse(args[++i], CultureInfo.InvariantCulture);
                        break;
                    case "--log":
                        SetLogLevel(args[++i]);
                        break;
                    case "--help":
                    case "-h":
                        Console.WriteLine(Usage);
                        Console.WriteLine(CommandShell.Help);
                        return 0;
                    default:
                        commands.Add(args[i]);
                        break;
                }
            }

            dataFolder = Path.GetFullPath(dataFolder);
            if (fresh && Directory.Exists(dataFolder))
            {
                Directory.Delete(dataFolder, true);
            }
            Directory.CreateDirectory(dataFolder);
            Environment.SetEnvironmentVariable(EngineSettings.PersistentDataEnv, dataFolder);
            Stubs.Engine.Network.Reachable = !offline;

            Console.WriteLine("data folder: " + dataFolder + (fresh ? " (emptied)" : ""));
            var launcher = new Launcher();
            launcher.FirstScreenSceneLoaded += () => Console.WriteLine("loading finished: the first screen's scene is loaded (frame " + Time.frameCount + ")");
            launcher.Start();
            Console.WriteLine("launch scene loaded: " + string.Join(", ", launcher.LaunchObjects.ConvertAll(o => o.name)));
            Engine.RunSeconds(startupSeconds);

            var shell = new CommandShell(Console.Out);
            shell.Status();
            if (commands.Count > 0)
            {
                foreach (string command in commands)
                {
                    shell.Run(command);
                    if (shell.HasQuit)
                    {
                        break;
                    }
                }
            }
            else
            {
                string line;
                while (!shell.HasQuit && (line = Console.ReadLine()) != null)
                {
                    shell.Run(line);
                }
            }
            if (!shell.HasQuit)
            {
                shell.Run("quit");
            }
            return 0;
        }

        private static void SetLogLevel(string level)
        {
            switch (level.ToLowerInvariant())
            {
                case "none":
                    EngineLog.ToConsole = false;
                    Stubs.PlayFab.PlayFabServer.Log = TextWriter.Null;
                    break;
                case "errors":
                    EngineLog.ConsoleMinimum = LogType.Error;
                    break;
                case "warnings":
                    EngineLog.ConsoleMinimum = LogType.Warning;
                    break;
                default:
                    EngineLog.ConsoleMinimum = LogType.Log;
                    break;
            }
        }
    }
}
