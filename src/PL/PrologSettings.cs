using System;

namespace PL {
    /// <summary>
    /// Inspector settings of the PrologManager.
    /// </summary>
    [Serializable]
    public class PrologSettings {
        // Level given to a Prolog component when Prolog.AttachLogger adds it.
        public Levels defaultLogLevel = Levels.Debug;
        // Manager-wide level: nothing less severe is logged, whatever a Prolog component's own level.
        public Levels logLevel = Levels.Debug;
    }
}
