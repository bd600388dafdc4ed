/*
 * Sets up a log4net rolling file appender for the PL logging system. Init first prunes the log
 * directory down to the maxLogFiles newest files, then builds a pattern layout and activates a
 * RollingFileAppender that writes to GetFullLogFilename. The log directory depends on whether the
 * game runs in the editor, as a standalone build, or as a PlayFab run according to
 * PlayfabServerSettings. Threshold keeps the level in _Threshold and passes it to the appender
 * only once Init has created it.
 */
using UnityEngine;
using System.IO;
using log4net;
using log4net.Appender;
using System.Linq;
using log4net.Layout;
using log4net.Core;

namespace PL {
    public class FileAppenderComponent : AppenderComponent {
        const string CONVERSION_PATTERN = "%date [%property{gameTime}] [%thread] [%level] - [%property{gameObjectName}] - %message%n";
        public RollingFileAppender.RollingMode rollingStyle = RollingFileAppender.RollingMode.Composite;
        public string logFilename = "log.txt";
        public int maxLogFiles = 5;

        RollingFileAppender fileAppender;

        public string GetFullLogFilename() {
            string filename = this.logFilename;
            if(UnityEngine.Application.isEditor) {
                // In the editor the extension is replaced, so "log.txt" becomes "log_editor.txt".
                filename = Path.GetFileNameWithoutExtension(logFilename) + "_editor.txt";
            }
            return Path.Combine(GetLogDirectory(), filename);
        }

        public string GetLogDirectory(){

            if(Application.isEditor){
                return Application.persistentDataPath + "/prolog/";
            }
            else
            {
                if(!PlayfabServerSettings.Instance.isPlayFabRun){
                    return Application.dataPath + "/prolog/";
                } else{
                    return PlayfabServerSettings.Instance.OutputFilesDirectory;
                }
            }
        }

        public override Levels Threshold {
            get {
                return _Threshold;
            }
            set {
                this._Threshold = value;
                // Before Init the appender is still null, so the stored value is applied when Init
                // creates it.
                if(fileAppender != null) {
                    fileAppender.Threshold = PrologUtil.GetLevel(_Threshold);
                }
            }
        }

        public override IAppender Appender {
            get {
                return fileAppender;
            }
        }

        public override void Init() {

            // Remove old log files to respect the max log file value
            if(maxLogFiles > -1) {
                // A maxLogFiles of -1 or less turns pruning off.
                try {
                    DirectoryInfo logDi = new DirectoryInfo(GetLogDirectory());
                    if(logDi.Exists) {
                        FileInfo[] files = logDi.GetFiles();
                        if(files.Length > maxLogFiles) {
                            // Every file in the directory counts, rolled backups included. With
                            // maxLogFiles 5 and 8 files present, the 3 least recently written are
                            // deleted.
                            foreach(FileInfo fi in files.OrderByDescending(f => f.LastWriteTime).Skip(maxLogFiles)) {
                                fi.Delete();
                            }
                        }
                    }
                } catch(System.Exception e) {
                    // A pruning failure is reported but does not stop the appender from being set
                    // up.
                    Debug.LogError("Unable to remove old log files: " + e.ToString(), this);
                }
            }

            var pl = new PatternLayout();
			pl.ConversionPattern = CONVERSION_PATTERN;
			pl.ActivateOptions();

            fileAppender = new RollingFileAppender();
            fileAppender.AppendToFile = true;
            fileAppender.MaxFileSize = 1024 * 1024 * 2; // 2MB
            fileAppender.MaxSizeRollBackups = 10;
            fileAppender.RollingStyle = this.rollingStyle;
            fileAppender.Threshold = PrologUtil.GetLevel(_Threshold);
            fileAppender.File = GetFullLogFilename();
            fileAppender.Layout = pl;
            // Backups keep the extension, as log.1.txt rather than log.txt.1.
            fileAppender.PreserveLogFileNameExtension = true;
            fileAppender.ImmediateFlush = true;
            // Applies the properties set above; changes made after this call take effect only when
            // it is called again.
            fileAppender.ActivateOptions();

            UnityEngine.Debug.Log("Using file Logging: " + fileAppender.File);
        }
    }
}
