using System.Collections.Generic;
using UnityEngine;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Repository.Hierarchy;

namespace PL {
    /// <summary>
    /// One instance survives scene loads and is reached through Instance. In Awake it initialises
    /// the AppenderComponents on its object and its children, adds them and a PrologAppender to a
    /// log4net repository of its own, and takes in the game's log lines
    /// (Application.logMessageReceived). Prolog components register with it and send their events
    /// through Log.
    /// </summary>
    public class PrologManager : MonoBehaviour {

        public static PrologManager Instance;

        public PrologSettings Settings = new PrologSettings();

        /// <summary>
        /// Keeps the latest events and counts them by level.
        /// </summary>
        public PrologAppender Appender {
            get;
            private set;
        }

        Hierarchy repository;
        List<Prolog> loggers = new List<Prolog>();
        // True while a game log line is being handed on, so a line logged meanwhile is not taken in
        // again.
        bool receivingLog;

        void Awake() {
            // A later copy (the one in the next scene) destroys itself, so the first instance stays
            // the one in use.
            if(Instance != null) {
                Destroy(gameObject);
                return;
            }
            Instance = this;
            DontDestroyOnLoad(gameObject);

            var appenders = new List<IAppender>();
            Appender = new PrologAppender();
            appenders.Add(Appender);
            // FileAppenderComponent.Init logs with Debug.Log itself; the game's lines are taken in
            // only once log4net is configured below.
            foreach(AppenderComponent appenderComponent in GetComponentsInChildren<AppenderComponent>()) {
                appenderComponent.Init();
                appenders.Add(appenderComponent.Appender);
            }

            repository = new Hierarchy();
            // The levels are checked by IsEnabledFor and by each appender's threshold, so the root
            // logger lets every level through.
            repository.Root.Level = Level.All;
            BasicConfigurator.Configure(repository, appenders.ToArray());

            Application.logMessageReceived += HandleLog;
        }

        void OnDestroy() {
            // A copy that destroyed itself in Awake has set nothing up.
            if(repository == null) {
                return;
            }
            Application.logMessageReceived -= HandleLog;
            // Closes every appender, the log file included.
            repository.Shutdown();
        }

        void HandleLog(string condition, string stackTrace, LogType type) {
            if(receivingLog) {
                return;
            }
            receivingLog = true;
            try {
                Levels level = PrologUtil.LogTypeToLevels(type);
                if(IsEnabledFor(level)) {
                    string msg = condition;
                    if(type == LogType.Exception && !string.IsNullOrEmpty(stackTrace)) {
                        msg += "\n" + stackTrace;
                    }
                    Log(PrologUtil.CreateEvent(level, msg, null, typeof(Debug)));
                }
            } finally {
                receivingLog = false;
            }
        }

        public bool IsEnabledFor(Levels level) {
            return level >= Settings.logLevel;
        }

        public void AddLogger(Prolog logger) {
            if(!loggers.Contains(logger)) {
                loggers.Add(logger);
            }
        }

        public void RemoveLogger(Prolog logger) {
            loggers.Remove(logger);
        }

        /// <summary>
        /// Hands the event to every appender of log4net.
        /// </summary>
        public static void Log(LoggingEvent loggingEvent) {
            // Nothing is logged once the manager is destroyed.
            if(Instance != null) {
                Instance.repository.Log(loggingEvent);
            }
        }
    }
}
