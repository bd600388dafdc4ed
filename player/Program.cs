using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// The start: does the host's part that the Unity player would do. It builds both scenes in code,
/// registers them for SceneManager.LoadScene, feeds the input script and runs the frame loop.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        Options options;
        try {
            options = Options.Parse(args);
        } catch (ArgumentException e) {
            Console.Error.WriteLine(e.Message);
            Console.Error.WriteLine(Options.Usage);
            return 2;
        }
        Start(options);
        EngineHost.Run(options.duration);
        Console.WriteLine("[Player] stopped at " + Time.time.ToString("N1", CultureInfo.InvariantCulture) + "s");
        return 0;
    }

    /// <summary>
    /// Everything but the loop, so tests can drive the frames themselves.
    /// </summary>
    public static void Start(Options options)
    {
        EngineHost.SpeedFactor = options.speed;
        UnityEngine.Random.InitState(options.seed);
        if (options.deviceId != null)
            SystemInfo.deviceUniqueIdentifier = options.deviceId;
        if (options.playFabDir != null)
            PlayFab.PlayFabSettings.LocalStoreDirectory = options.playFabDir;
        if (options.matchmakerHost != null) {
            PlayFab.PlayFabSettings.MatchmakerHost = options.matchmakerHost;
            PlayFab.PlayFabSettings.MatchmakerPort = options.matchmakerPort;
        }
        var scenes = new SceneBuilder(options);
        EngineHost.RegisterScene("DeckSelection", scenes.BuildDeckSelection);
        EngineHost.RegisterScene("MatchScene", scenes.BuildMatchScene);
        if (options.inputScript != null)
            InputScript.Load(options.inputScript).Attach();
        UnityEngine.SceneManagement.SceneManager.LoadScene(options.scene);
    }
}
