using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

// The engine is one static world per process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A folder of its own for a test, and a free loopback port.
/// </summary>
public static class Scratch
{
    public static string Folder(string name)
    {
        var dir = Path.Combine(Path.GetTempPath(), "cardgame-tests", name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
        Directory.CreateDirectory(dir);
        return dir;
    }

    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}

/// <summary>
/// The game in this process: the start's scenes on the stand-in engine, stepped by the test. What
/// the game prints is kept in Output.
/// </summary>
public sealed class InProcessGame : IDisposable
{
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;

    public InProcessGame(Options options, string dataPath = null)
    {
        EngineHost.Reset();
        Console.SetOut(output);
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", dataPath ?? Scratch.Folder("data"));
        if (options.playFabDir == null)
            options.playFabDir = Scratch.Folder("playfab");
        Program.Start(options);
    }

    public string Output { get { return output.ToString(); } }

    public void Step(float seconds, float frame = 0.05f)
    {
        for (float t = 0; t < seconds; t += frame)
            EngineHost.Step(frame);
    }

    /// <summary>
    /// Steps until the condition holds, within the given game seconds.
    /// </summary>
    public void StepUntil(Func<bool> condition, float seconds, float frame = 0.05f)
    {
        for (float t = 0; t < seconds; t += frame) {
            if (condition())
                return;
            EngineHost.Step(frame);
            Thread.Sleep(0);
        }
        Assert.True(condition(), "condition not met within " + seconds + " game seconds");
    }

    public void Dispose()
    {
        EngineHost.Reset();
        Console.SetOut(console);
    }
}

/// <summary>
/// The built start (player.dll) in its own process, as a user runs it; its output lines are kept.
/// </summary>
public sealed class PlayerProcess : IDisposable
{
    readonly Process process;
    readonly List<string> lines = new List<string>();
    public readonly string Folder;

    public PlayerProcess(string name, params string[] args)
    {
        Folder = Scratch.Folder(name);
        var info = new ProcessStartInfo("dotnet") {
            WorkingDirectory = Folder,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
        };
        info.ArgumentList.Add(typeof(Program).Assembly.Location);
        foreach (var arg in args)
            info.ArgumentList.Add(arg);
        info.ArgumentList.Add("--data-path");
        info.ArgumentList.Add(Path.Combine(Folder, "data"));
        process = new Process { StartInfo = info };
        process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
        process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
        process.Start();
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
    }

    public string[] Lines { get { lock (lines) return lines.ToArray(); } }

    public string Output { get { return string.Join("\n", Lines); } }

    public bool HasExited { get { return process.HasExited; } }

    /// <summary>
    /// Waits for a line that contains the text; returns it.
    /// </summary>
    public string WaitFor(string text, int seconds = 60)
    {
        var deadline = DateTime.UtcNow.AddSeconds(seconds);
        while (DateTime.UtcNow < deadline) {
            var line = Lines.FirstOrDefault(l => l.Contains(text));
            if (line != null)
                return line;
            if (process.HasExited && !Lines.Any(l => l.Contains(text)))
                break;
            Thread.Sleep(50);
        }
        File.WriteAllLines(Path.Combine(Folder, "output.txt"), Lines);
        Assert.Fail("no line with \"" + text + "\" in " + Folder + ":\n" + string.Join("\n", Lines.TakeLast(40)));
        return null;
    }

    public bool WaitForExit(int seconds)
    {
        return process.WaitForExit(seconds * 1000);
    }

    public void Dispose()
    {
        if (!process.HasExited)
            process.Kill(true);
        process.WaitForExit();
        File.WriteAllLines(Path.Combine(Folder, "output.txt"), Lines);
    }
}
