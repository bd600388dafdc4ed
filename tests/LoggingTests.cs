/*
 * Checks logging two ways: through a game run in process, and through the appenders built
 * directly. In the game run, Prolog lines land in PrologManager's appender queue and counters and
 * in log.txt under the data folder's prolog directory. Built directly, the appenders show the
 * queue's cap and counters and the file appender's trimming of older files. OldLogFiles seeds a
 * directory with dated files for the trimming checks. The last test resets EngineHost before each
 * run and once after its loop.
 */
using System;
using System.IO;
using System.Linq;
using log4net.Core;
using PL;
using UnityEngine;
using Xunit;

/// <summary>
/// Job 7 and the rules it rests on: the PL library's file and in-memory appenders.
/// </summary>
public class LoggingTests
{
    /// <summary>
    /// Writes count files, old0.txt upward, dated 10 - i days back, so lower numbers are older;
    /// with count 7, old0 is 10 days old and old6 is 4.
    /// </summary>
    static string OldLogFiles(string logDir, int count)
    {
        Directory.CreateDirectory(logDir);
        for (int i = 0; i < count; i++) {
            var file = Path.Combine(logDir, "old" + i + ".txt");
            File.WriteAllText(file, "old");
            File.SetLastWriteTimeUtc(file, DateTime.UtcNow.AddDays(-10 + i));
        }
        return logDir;
    }

    [Fact]
    public void PrologLinesReachTheLogFileAndTheQueue()
    {
        var data = Scratch.Folder("data");
        var logDir = OldLogFiles(Path.Combine(data, "prolog"), 7);
        using (var game = new InProcessGame(new Options { scene = "DeckSelection" }, data)) {
            game.Step(0.2f);

            // The logger's object name, Scout, appears in brackets in each file line after the
            // level, as the asserts on the log file expect.
            var prolog = Prolog.AttachLogger(new GameObject("Scout"));
            prolog.LogWarning("Net", "timeout");
            prolog.LogError("Net", "down");
            prolog.Log("Net", "hello");
            var appender = PrologManager.Instance.Appender;
            Assert.Equal(1, appender.NumWarnings);
            Assert.Equal(1, appender.NumErrors);
            Assert.True(appender.NumInfo >= 2, "the game's own lines count too");
            Assert.Contains(appender.GetEvents(), e => e.RenderedMessage == "Net: hello" && e.Level == Level.Info);

            var log = File.ReadAllText(Path.Combine(logDir, "log.txt"));
            Assert.Contains("[WARN] - [Scout] - Net: timeout", log);
            Assert.Contains("[ERROR] - [Scout] - Net: down", log);
            // A line the game logs on its own during login also reaches the file, not only the
            // lines written by this test.
            Assert.Contains("PlayFabClientManager.Login()", log);
            // The two oldest of the seven old files were trimmed to keep five.
            Assert.False(File.Exists(Path.Combine(logDir, "old0.txt")));
            Assert.False(File.Exists(Path.Combine(logDir, "old1.txt")));
            Assert.True(File.Exists(Path.Combine(logDir, "old2.txt")));
        }
    }

    [Fact]
    public void AppenderQueueIsBoundedAndCountsWhatItHolds()
    {
        var appender = new PrologAppender { maxEvents = 2 };
        foreach (var level in new[] { Levels.Info, Levels.Warn, Levels.Error, Levels.Debug })
            appender.DoAppend(PrologUtil.CreateEvent(level, level.ToString(), null, typeof(LoggingTests)));
        // Info and Warn were pushed out; Debug is kept but counted in none of the three.
        Assert.Equal(new[] { "Error", "Debug" }, appender.GetEvents().Select(e => e.RenderedMessage));
        Assert.Equal((0, 0, 1), (appender.NumInfo, appender.NumWarnings, appender.NumErrors));
        // The counters follow what the queue holds. So after the cap drops to 1, the single
        // Critical event left must be the one counted in NumErrors.
        appender.maxEvents = 1;
        appender.DoAppend(PrologUtil.CreateEvent(Levels.Critical, "Critical", null, typeof(LoggingTests)));
        Assert.Single(appender.GetEvents());
        Assert.Equal(1, appender.NumErrors);
        appender.Clear();
        Assert.Empty(appender.GetEvents());
        Assert.Equal((0, 0, 0), (appender.NumInfo, appender.NumWarnings, appender.NumErrors));
    }

    [Fact]
    public void FileAppenderTrimsOldFilesOnlyWhenAsked()
    {
        // Each pair is a maxLogFiles value and how many of the four seeded files should survive
        // Init: -1 keeps all four, 0 removes all four.
        foreach (var (max, left) in new[] { (-1, 4), (0, 0) }) {
            // Each run starts from a fresh engine and a new data folder set in UNITY_DATA_PATH, so
            // the four seeded files are the only old ones the appender can find.
            EngineHost.Reset();
            var data = Scratch.Folder("data");
            Environment.SetEnvironmentVariable("UNITY_DATA_PATH", data);
            var logDir = OldLogFiles(Path.Combine(data, "prolog"), 4);
            new GameObject("Settings").AddComponent<PlayfabServerSettings>();
            var file = new GameObject("Log").AddComponent<FileAppenderComponent>();
            file.maxLogFiles = max;
            file.Init();
            Assert.Equal(left, Directory.GetFiles(logDir, "old*").Length);
            file.Appender.Close();
        }
        EngineHost.Reset();
    }
}
