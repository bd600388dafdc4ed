/*
 * Turns the command line into an Options object whose fields start at the defaults shown.
 * Program.Main prints Usage when Parse throws an ArgumentException, and otherwise hands the object
 * to Program.Start. Parse walks the arguments in order and takes each one that starts with two
 * dashes as a name whose value is the next argument; the scene name is checked last, so the
 * default passes too.
 */
using System;
using System.Globalization;

/// <summary>
/// The start's command line. Arguments it does not know (such as a PlayFab server's
/// -ServerHostDomain ...) are left for the game, which reads the whole command line itself.
/// </summary>
public class Options
{
    /// <summary>
    /// Printed by Program.Main under the error message when Parse throws an ArgumentException.
    /// </summary>
    public const string Usage =
        "usage: player [--scene DeckSelection|MatchScene] [--mode Host|Client|Offline|SinglePlayer]\n" +
        "              [--hand RandomHand|Cooldown|Incremental|IncrementalEnergy|IncrementalEnergyCard|IncrementalEnergyMax]\n" +
        "              [--network Default|WebSockets] [--address host] [--port n]\n" +
        "              [--playfab-dir dir] [--device-id id] [--matchmaker host:port] [--data-path dir]\n" +
        "              [--speed factor] [--seed n] [--input script] [--duration game-seconds]";

    public string scene = "DeckSelection";
    public BuildMode mode = BuildMode.Host;
    public HandType hand = HandType.RandomHand;
    public NetworkMode network = NetworkMode.Default;
    public string address = "localhost";
    public int port = 7777;
    public string playFabDir;
    public string deviceId;
    public string matchmakerHost;
    public int matchmakerPort;
    public float speed = 1;
    /// <summary>
    /// Program.Start passes this to UnityEngine.Random.InitState, so runs with equal seeds draw the
    /// same random sequence.
    /// </summary>
    public int seed = 1;
    public string inputScript;
    public float duration;

    public static Options Parse(string[] args)
    {
        var o = new Options();
        for (int i = 0; i < args.Length; i++) {
            // Anything without two dashes is passed over, so for -ServerHostDomain example both
            // words are skipped, while for --port 7000 the value is taken by the ++i below.
            if (!args[i].StartsWith("--"))
                continue;
            // A name given as the last argument has no value, so it fails here rather than reading
            // past the array.
            if (i + 1 >= args.Length)
                throw new ArgumentException("missing value for " + args[i]);
            string v = args[++i];
            switch (args[i - 1]) {
            case "--scene": o.scene = v; break;
            case "--mode": o.mode = Enum.Parse<BuildMode>(v); break;
            case "--hand": o.hand = Enum.Parse<HandType>(v); break;
            case "--network": o.network = Enum.Parse<NetworkMode>(v); break;
            case "--address": o.address = v; break;
            case "--port": o.port = int.Parse(v); break;
            case "--playfab-dir": o.playFabDir = v; break;
            case "--device-id": o.deviceId = v; break;
            case "--matchmaker":
                // The last colon splits host from port, so ::1:9000 gives host ::1 and port 9000.
                int colon = v.LastIndexOf(':');
                o.matchmakerHost = v.Substring(0, colon);
                o.matchmakerPort = int.Parse(v.Substring(colon + 1));
                break;
            // Not kept in a field: the variable is set at once, before Program.Start builds any
            // scene.
            case "--data-path": Environment.SetEnvironmentVariable("UNITY_DATA_PATH", v); break;
            case "--speed": o.speed = float.Parse(v, CultureInfo.InvariantCulture); break;
            case "--seed": o.seed = int.Parse(v); break;
            case "--input": o.inputScript = v; break;
            case "--duration": o.duration = float.Parse(v, CultureInfo.InvariantCulture); break;
            default: throw new ArgumentException("unknown option " + args[i - 1]);
            }
        }
        if (o.scene != "DeckSelection" && o.scene != "MatchScene")
            throw new ArgumentException("unknown scene " + o.scene);
        return o;
    }
}
