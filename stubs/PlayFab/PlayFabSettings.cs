// Stand-in for the PlayFab SDK/service: PlayFabSettings, here the settings of the local file store that plays the service.
using System;
using System.IO;

namespace PlayFab
{
    /// <summary>
    /// Where the stand-in service keeps its data, and which game server its matchmaker answers.
    /// A server and its clients in other processes share the store when they use the same folder.
    /// </summary>
    public static class PlayFabSettings
    {
        /// <summary>Folder of the store: env PLAYFAB_STUB_DIR, else "playfab-stub" in the temp folder.</summary>
        public static string LocalStoreDirectory { get; set; } =
            Environment.GetEnvironmentVariable("PLAYFAB_STUB_DIR") is string dir && dir.Length > 0
                ? dir
                : Path.Combine(Path.GetTempPath(), "playfab-stub");

        /// <summary>Host the matchmaker sends players to: env PLAYFAB_STUB_SERVER_HOST, else localhost.</summary>
        public static string MatchmakerHost { get; set; } =
            Environment.GetEnvironmentVariable("PLAYFAB_STUB_SERVER_HOST") is string host && host.Length > 0
                ? host
                : "localhost";

        /// <summary>Port the matchmaker sends players to: env PLAYFAB_STUB_SERVER_PORT, else 7777.</summary>
        public static int MatchmakerPort { get; set; } =
            int.TryParse(Environment.GetEnvironmentVariable("PLAYFAB_STUB_SERVER_PORT"), out int port) ? port : 7777;
    }
}
