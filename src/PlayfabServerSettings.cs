using UnityEngine;
using System;
using System.IO;

/// <summary>
/// Tells whether this process is a game server started by PlayFab. PlayFab starts it with
///   -ServerHostDomain &lt;host&gt; -ServerHostPort &lt;port&gt; -OutputFilesDirectory &lt;folder&gt;
/// on its command line; only with all three is it a PlayFab run. Read in Awake, because
/// GameNetworkManager.Awake and the file logger ask for it. One instance survives scene loads.
/// </summary>
public class PlayfabServerSettings : MonoBehaviour {
	public const string SERVER_HOST_DOMAIN_ARG = "-ServerHostDomain";
	public const string SERVER_HOST_PORT_ARG = "-ServerHostPort";
	public const string OUTPUT_FILES_DIRECTORY_ARG = "-OutputFilesDirectory";

	public static PlayfabServerSettings Instance;

	// Set from the editor menu Tools/PlayFab (GameNetworkManager): this build is meant to be started by PlayFab.
	public bool isPlayFabServerBuild;

	public bool isPlayFabRun { get; private set; }
	public string ServerHostDomain { get; private set; }
	public int ServerHostPort { get; private set; }
	// Where a PlayFab run writes its log and replay files; null when not given.
	public string OutputFilesDirectory { get; private set; }

	void Awake () {
		// A later copy destroys itself at once, so the first instance stays the one in use.
		if (Instance != null) {
			DestroyImmediate (gameObject);
			Debug.Log ("Only one instance of PlayfabServerSettings should exist");
			return;
		}
		Instance = this;
		DontDestroyOnLoad (gameObject);
		ReadCommandLine (Environment.GetCommandLineArgs ());
	}

	void ReadCommandLine (string[] args) {
		ServerHostDomain = GetArgument (args, SERVER_HOST_DOMAIN_ARG);
		OutputFilesDirectory = GetArgument (args, OUTPUT_FILES_DIRECTORY_ARG);
		string port = GetArgument (args, SERVER_HOST_PORT_ARG);
		int parsedPort;
		bool hasPort = int.TryParse (port, out parsedPort) && parsedPort > 0;
		if (hasPort) {
			ServerHostPort = parsedPort;
		}

		if (OutputFilesDirectory != null) {
			Directory.CreateDirectory (OutputFilesDirectory);
		}
		isPlayFabRun = ServerHostDomain != null && hasPort && OutputFilesDirectory != null;
		if (isPlayFabRun) {
			Debug.Log ("PlayfabServerSettings: PlayFab run, server " + ServerHostDomain + ":" + ServerHostPort + ", output files in " + OutputFilesDirectory);
		} else if (ServerHostDomain != null || port != null || OutputFilesDirectory != null || isPlayFabServerBuild) {
			Debug.LogError ("PlayfabServerSettings: a PlayFab server needs " + SERVER_HOST_DOMAIN_ARG + " <host> " + SERVER_HOST_PORT_ARG
				+ " <port> " + OUTPUT_FILES_DIRECTORY_ARG + " <folder> on its command line, so this is not a PlayFab run");
		}
	}

	// The value after the argument's name, or null when the name is not on the command line.
	static string GetArgument (string[] args, string name) {
		for (int i = 1; i < args.Length - 1; i++) {
			if (string.Equals (args [i], name, StringComparison.OrdinalIgnoreCase)) {
				return args [i + 1];
			}
		}
		return null;
	}
}
