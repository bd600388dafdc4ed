// Stand-in for Unity's logging interfaces (UnityEngine): LogType, ILogHandler and ILogger, which src/PL/Prolog.cs implements.
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4,
	}

	public interface ILogHandler
	{
		void LogFormat(LogType logType, Object context, string format, params object[] args);
		void LogException(Exception exception, Object context);
	}

	public interface ILogger : ILogHandler
	{
		ILogHandler logHandler { get; set; }
		bool logEnabled { get; set; }
		LogType filterLogType { get; set; }

		bool IsLogTypeAllowed(LogType logType);
		void Log(LogType logType, object message);
		void Log(LogType logType, object message, Object context);
		void Log(LogType logType, string tag, object message);
		void Log(LogType logType, string tag, object message, Object context);
		void Log(object message);
		void Log(string tag, object message);
		void Log(string tag, object message, Object context);
		void LogWarning(string tag, object message);
		void LogWarning(string tag, object message, Object context);
		void LogError(string tag, object message);
		void LogError(string tag, object message, Object context);
		void LogFormat(LogType logType, string format, params object[] args);
		void LogException(Exception exception);
	}
}
