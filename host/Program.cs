// The start: registers the scenes and assets, loads "CN_Intro", runs frames at a fixed 1/60 s and plays a script of input.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
        Scenes.RegisterAll();
        // HOST_SEED: a fixed seed for Random, so that a script meets the same random choices on every run.
        if (Environment.GetEnvironmentVariable("HOST_SEED") is string seed) UnityEngine.Random.InitState(int.Parse(seed));
        // HOST_WEB: a folder served at the code's site (legal/priv_tou.html answers its terms and privacy links) with the
        // network counted as reachable; nothing goes to the network.
        if (Environment.GetEnvironmentVariable("HOST_WEB") is string web) {
            Engine.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            foreach (var f in Directory.GetFiles(web, "*", SearchOption.AllDirectories))
                foreach (var scheme in new[] { "http", "https" })
                    Engine.WebPages[scheme + "://www.publisher.example/" + Path.GetRelativePath(web, f)] = File.ReadAllText(f);
        }
        Commands.Start(Environment.GetEnvironmentVariable("HOST_SCENE") ?? "CN_Intro");  // HOST_SCENE: a scene started directly (e.g. DialogTest)
        string line;
        // Stops at "quit", at the end of the input, or when the game quits itself (Application.Quit).
        while (!Engine.HasQuit && (line = input.ReadLine()) != null) {
            if (!Commands.Run(line)) break;
        }
        Commands.Quit();
        return 0;
    }
}
