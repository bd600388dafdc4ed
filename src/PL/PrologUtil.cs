using System;
using UnityEngine;
using log4net.Core;

namespace PL {
    /// <summary>
    /// Conversions between Unity's LogType, Prolog's Levels and log4net's Level, and the making of
    /// log4net events.
    /// </summary>
    public static class PrologUtil {
        // Event properties printed by FileAppenderComponent's pattern.
        const string GAME_OBJECT_NAME_PROPERTY = "gameObjectName";
        const string GAME_TIME_PROPERTY = "gameTime";

        public static Levels LogTypeToLevels(LogType logType) {
            switch(logType) {
                case LogType.Exception:
                    return Levels.Critical;
                case LogType.Error:
                case LogType.Assert:
                    return Levels.Error;
                case LogType.Warning:
                    return Levels.Warn;
                default:
                    return Levels.Info;
            }
        }

        public static LogType LevelsToLogType(Levels level) {
            switch(level) {
                case Levels.Critical:
                    return LogType.Exception;
                case Levels.Error:
                    return LogType.Error;
                case Levels.Warn:
                    return LogType.Warning;
                default:
                    // Info and the less severe levels are plain log lines for Unity.
                    return LogType.Log;
            }
        }

        public static Level GetLevel(Levels level) {
            switch(level) {
                case Levels.Finer:
                    return Level.Finer;
                case Levels.Fine:
                    // log4net gives FINE the same value as DEBUG, so a Debug threshold lets Fine pass.
                    return Level.Fine;
                case Levels.Debug:
                    return Level.Debug;
                case Levels.Info:
                    return Level.Info;
                case Levels.Warn:
                    return Level.Warn;
                case Levels.Error:
                    return Level.Error;
                default:
                    return Level.Critical;
            }
        }

        // The three checks take disjoint ranges: info up to warn, warn up to error, error and above.
        // Less severe levels than info are in none of them.
        public static bool IsInfo(Level level) {
            return level >= Level.Info && level < Level.Warn;
        }

        public static bool IsWarning(Level level) {
            return level >= Level.Warn && level < Level.Error;
        }

        public static bool IsError(Level level) {
            return level >= Level.Error;
        }

        /// <summary>
        /// Makes a log4net event for the logger named after the type. It carries the name of the
        /// context's GameObject (none without a context) and the game time.
        /// </summary>
        public static LoggingEvent CreateEvent(Levels level, string msg, UnityEngine.Object context, Type type, Exception ex = null) {
            var loggingEvent = new LoggingEvent(type, null, type.FullName, GetLevel(level), msg, ex);
            if(context != null) {
                Component component = context as Component;
                loggingEvent.Properties[GAME_OBJECT_NAME_PROPERTY] = component != null ? component.gameObject.name : context.name;
            }
            loggingEvent.Properties[GAME_TIME_PROPERTY] = Time.time;
            return loggingEvent;
        }
    }
}
