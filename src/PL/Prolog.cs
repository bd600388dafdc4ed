#define LOG_ALL    // Capture all @level log calls
#define LOG_ERROR  // Capture only error log calls

using System;
using UnityEngine;
using System.Diagnostics;

namespace PL
{
    /// <summary>
    /// Component that implements Unity's ILogger. It maps each LogType to Levels and forwards
    /// events to PrologManager. With ExecuteInEditMode, Awake and OnDestroy also register and
    /// unregister it outside play mode.
    /// </summary>
    [Serializable]
    [ExecuteInEditMode]
    public class Prolog : MonoBehaviour, ILogger
    {
        private ILogHandler _logHandler;
        private bool _logEnabled = true;

        [SerializeField]
        protected Levels _Level = Levels.Debug;

        public bool IsLogTypeAllowed(LogType logType)
        {
            var level = PrologUtil.LogTypeToLevels(logType);
            return IsEnabledFor(level);
        }

        public void Log(LogType logType, object message)
        {
            var level = PrologUtil.LogTypeToLevels(logType);
            // ToString runs before any level check, so a null message throws even when the level
            // is filtered out.
            Log(level, message.ToString());
        }

        public void Log(LogType logType, object message, UnityEngine.Object context)
        {
            var level = PrologUtil.LogTypeToLevels(logType);
            Log(level, message.ToString(), context);
        }

        public void Log(LogType logType, string tag, object message)
        {
            var level = PrologUtil.LogTypeToLevels(logType);
            // The tag is prefixed as "tag: message", e.g. "Net: timeout".
            Log(level, tag + ": " + message.ToString());
        }

        public void Log(LogType logType, string tag, object message, UnityEngine.Object context)
        {
            var level = PrologUtil.LogTypeToLevels(logType);
            Log(level, tag + ": " + message.ToString(), context);
        }

        /// <summary>
        /// Log a message with the <see cref="Levels.Info"/> level.
        /// </summary>
        /// <param name="message">The message object to log.</param>
        public void Log(object message)
        {
            Log(Levels.Info, message.ToString());
        }

        public void Log(string tag, object message)
        {
            Log(Levels.Info, tag + ": " + message.ToString());
        }

        /// <summary>
        /// Log a tagged message with the <see cref="Levels.Info"/> level.
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="message"></param>
        /// <param name="context"></param>
        public void Log(string tag, object message, UnityEngine.Object context)
        {
            Log(Levels.Info, tag + ": " + message.ToString(), context);
        }

        /// <summary>
        /// Logs a tagged warning message.
        /// </summary>
        /// <param name="tag">Tag placed before the message.</param>
        /// <param name="message">String to be converted to string representation for display.</param>
        public void LogWarning(string tag, object message)
        {
            Log(Levels.Warn, tag + ": " + message.ToString());
        }

        /// <summary>
        /// Logs a tagged warning message with a context object.
        /// </summary>
        /// <param name="tag">Tag placed before the message.</param>
        /// <param name="message">String to be converted to string representation for display.</param>
        /// <param name="context">UnityEngine.Object to which the message applies.</param>
        public void LogWarning(string tag, object message, UnityEngine.Object context)
        {
            Log(Levels.Warn, tag + ": " + message.ToString(), context);
        }

        /// <summary>
        /// Logs a tagged error message.
        /// </summary>
        /// <param name="tag">Tag placed before the message.</param>
        /// <param name="message">String to be converted to string representation for display.</param>
        public void LogError(string tag, object message)
        {
            Log(Levels.Error, tag + ": " + message.ToString());
        }

        /// <summary>
        /// Logs a tagged error message with a context object.
        /// </summary>
        /// <param name="tag">Tag placed before the message.</param>
        /// <param name="message">String to be converted to string representation for display.</param>
        /// <param name="context">UnityEngine.Object to which the message applies.</param>
        public void LogError(string tag, object message, UnityEngine.Object context)
        {
            Log(Levels.Error, tag + ": " + message.ToString(), context);
        }

        /// <summary>
        /// Logs a formatted message with the given log type.
        /// </summary>
        /// <param name="logType">Type of the log message.</param>
        /// <param name="format">Composite format string.</param>
        /// <param name="args">Format arguments.</param>
        public void LogFormat(LogType logType, string format, params object[] args)
        {
            Log(logType, string.Format(format, args));
        }

        /// <summary>
        /// Logs an exception.
        /// </summary>
        public void LogException(Exception exception)
        {
            PrologManager.Log(PrologUtil.CreateEvent(Levels.Error, exception.ToString(), gameObject, typeof(Prolog), exception));
        }

        public ILogHandler logHandler
        {
            get { return _logHandler; }
            set { _logHandler = value; }
        }

        public bool logEnabled
        {
            get { return _logEnabled; }
            set { _logEnabled = value; }
        }

        public LogType filterLogType
        {
            // Backed by _Level, the same field used by LogLevel and IsEnabledFor.
            get { return PrologUtil.LevelsToLogType(_Level); }
            set { _Level = PrologUtil.LogTypeToLevels(value); }
        }

        /// <summary>
        /// Logs a formatted message with the given log type and context object.
        /// </summary>
        /// <param name="logType">Type of the log message.</param>
        /// <param name="context">UnityEngine.Object to which the message applies.</param>
        /// <param name="format">Composite format string.</param>
        /// <param name="args">Format arguments.</param>
        public void LogFormat(LogType logType, UnityEngine.Object context, string format, params object[] args)
        {
            var level = PrologUtil.LogTypeToLevels(logType);
            var msg = string.Format(format, args);
            if (IsEnabledFor(level))
                PrologManager.Log(PrologUtil.CreateEvent(level, msg, context, typeof(Prolog)));
        }

        public void LogException(Exception exception, UnityEngine.Object context)
        {
            PrologManager.Log(PrologUtil.CreateEvent(Levels.Critical, exception.ToString(), context, typeof(Prolog), exception));
        }

        public static Prolog AttachLogger(GameObject obj) 
        {
            Prolog l = obj.GetComponent<Prolog>();
            if(l == null){
                l = obj.AddComponent<Prolog>();
                // The default level is applied only when the component is newly added. An existing
                // component keeps its level.
                l._Level = PrologManager.Instance.Settings.defaultLogLevel;
            }
            return l;
        }

        public Levels LogLevel 
        {
            get { return _Level; }
            set { _Level = value; }
        }

        public bool IsEnabledFor(Levels level)
        {
            // Both this component's level and the manager's must allow the level. This relies on
            // more severe Levels having larger enum values.
            return level >= LogLevel  &&  PrologManager.Instance.IsEnabledFor(level);
        }

        protected void Awake()
        {
            // ILogger users that go through logHandler come back into this component. It stays
            // null until Awake has run.
            this._logHandler = this;
            PrologManager.Instance.AddLogger(this);
        }
        
        protected void OnDestroy()
        {
            // Unregisters so the manager keeps no reference to a destroyed component.
            PrologManager.Instance.RemoveLogger(this);
        }

        #region Level Calls

        /// <summary>
        /// [Conditional] is resolved in the calling file. The #define lines at the top keep only
        /// the calls made inside this file, which is what keeps the ILogger methods working. Other
        /// scripts need LOG_ALL defined themselves or project-wide, or their calls to these
        /// overloads are removed.
        /// </summary>
        [Conditional("LOG_ALL")]
        public void Log(Levels level, string msg, UnityEngine.Object sender)
        {
            if (IsEnabledFor(level))
                PrologManager.Log(PrologUtil.CreateEvent(level, msg, sender, typeof(Prolog)));
        }

        [Conditional("LOG_ALL")]
        public void Log(Levels level, string msg)
        {
            // Uses this component's GameObject as the context.
            Log(level, msg, gameObject);
        }

        #endregion


        #region Convenience Functions

        /// <summary>
        /// Fine, Finer and Debug are all kept only where LOG_FINE is defined. Info and Warn
        /// likewise need LOG_INFO and LOG_WARN, none of which this file defines.
        /// </summary>
        [Conditional("LOG_FINE")]
        public void Fine(string msg)
        {
            Log(Levels.Fine, msg);
        }

        [Conditional("LOG_FINE")]
        public void Finer(string msg)
        {
            Log(Levels.Finer, msg);
        }

        [Conditional("LOG_FINE")]
        public void Debug(string msg)
        {
            Log(Levels.Debug, msg);
        }

        [Conditional("LOG_INFO")]
        public void Info(string msg)
        {
            Log(Levels.Info, msg);
        }

        [Conditional("LOG_WARN")]
        public void Warn(string msg)
        {
            Log(Levels.Warn, msg);
        }

        [Conditional("LOG_ERROR")]
        public void Error(string msg)
        {
            Log(Levels.Error, msg);
        }

        [Conditional("LOG_ERROR")]
        public void Exception(Exception ex)
        {
            // ex.Message becomes the text and the whole exception is attached to the event. A null
            // ex throws here.
            Exception(ex.Message, ex);
        }

        [Conditional("LOG_ERROR")]
        public void Exception(string msg, Exception ex)
        {
            if (IsEnabledFor(Levels.Error))
                PrologManager.Log(PrologUtil.CreateEvent(Levels.Error, msg, gameObject, typeof(Prolog), ex));
        }

        #endregion
    }
}
