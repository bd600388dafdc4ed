namespace PL {
    /// <summary>
    /// Log levels of Prolog. More severe levels have larger values, so "level >= threshold" tells
    /// whether a level passes a threshold.
    /// </summary>
    public enum Levels {
        Finer,
        Fine,
        Debug,
        Info,
        Warn,
        Error,
        Critical
    }
}
