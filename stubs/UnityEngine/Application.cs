// Stand-in for Unity's Application (UnityEngine): player settings, data folders, Quit and the log event.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		// Raised by every Debug.Log* line.
		public static event LogCallback logMessageReceived;

		public static bool isEditor { get { return false; } }
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }

		// The folder of the game's data: $UNITY_DATA_PATH, else ./Data under the working directory.
		public static string dataPath
		{
			get { return FolderFromEnv("UNITY_DATA_PATH", "Data"); }
		}

		// The folder for saved files: $UNITY_PERSISTENT_DATA_PATH, else ./PersistentData under the working directory.
		public static string persistentDataPath
		{
			get { return FolderFromEnv("UNITY_PERSISTENT_DATA_PATH", "PersistentData"); }
		}

		// Ends EngineHost.Run at the end of the current frame.
		public static void Quit()
		{
			EngineHost.RequestQuit();
		}

		static string FolderFromEnv(string variable, string fallback)
		{
			string path = Environment.GetEnvironmentVariable(variable);
			if (string.IsNullOrEmpty(path)) path = Path.Combine(Directory.GetCurrentDirectory(), fallback);
			return Path.GetFullPath(path).Replace('\\', '/');
		}

		internal static bool HasLogListeners { get { return logMessageReceived != null; } }

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			LogCallback handler = logMessageReceived;
			if (handler != null) handler(condition, stackTrace, type);
		}
	}
}
