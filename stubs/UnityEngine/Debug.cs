// Stand-in for Unity's Debug (UnityEngine): prints each log call as one console line "[Level] message" and raises
// Application.logMessageReceived.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static readonly object s_Lock = new object();

		public static void Log(object message) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		/// <summary>
		/// The context object is ignored here and in LogException; Unity keeps it to link the
		/// console entry to that object.
		/// </summary>
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogException(Exception exception) { LogException(exception, null); }

		public static void LogException(Exception exception, Object context)
		{
			if (exception is System.Reflection.TargetInvocationException && exception.InnerException != null)
				exception = exception.InnerException;
			string condition = exception.GetType().Name + ": " + exception.Message;
			string stackTrace = exception.StackTrace ?? "";
			string firstFrame = stackTrace.Split('\n')[0].Trim();
			Emit("[Exception] " + condition + (firstFrame.Length > 0 ? " (" + firstFrame + ")" : ""), condition, stackTrace, LogType.Exception);
		}

		static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			string level = type == LogType.Warning ? "Warning" : (type == LogType.Log ? "Info" : "Error");
			// The stack trace is costly: only taken when someone listens.
			Emit("[" + level + "] " + text, text, Application.HasLogListeners ? Environment.StackTrace : "", type);
		}

		static void Emit(string line, string condition, string stackTrace, LogType type)
		{
			lock (s_Lock)
			{
				Console.Out.WriteLine(line);
				Console.Out.Flush();
			}
			Application.RaiseLog(condition, stackTrace, type);
		}
	}
}
