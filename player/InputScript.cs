using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Timed input lines, in game seconds since the start:
///   2.0 key RightArrow            a key press
///   3.0 click Canvas/Play         pointer down, up and the Button's onClick on a UI object
///   3.5 tap Canvas/Grid/Card#0    pointer down and up (#n picks the n-th child of that name)
///   4.0 drag Canvas/Grid/Card#1 Canvas/Hand/HandCard(Clone)#3
///   5.0 press -5.2 -2.8           mouse button down at a world point
///   5.2 move -2 0.3               mouse moved to a world point
///   5.4 release -2 0.3            mouse button up at a world point
/// Blank lines and lines starting with # are skipped.
/// </summary>
public class InputScript
{
    List<string[]> lines = new List<string[]>();
    int next;
    // A mouse button change shows from the next frame on, so the lines after it wait until the
    // frame that sees it has passed with the pointer where it was.
    int waitUntilFrame;

    public static InputScript Load(string path)
    {
        var script = new InputScript();
        foreach (var raw in File.ReadAllLines(path)) {
            string line = raw.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
                continue;
            script.lines.Add(line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
        }
        script.lines = script.lines.OrderBy(At).ToList();
        return script;
    }

    static float At(string[] line)
    {
        return float.Parse(line[0], CultureInfo.InvariantCulture);
    }

    public void Attach()
    {
        EngineHost.EarlyUpdate += Feed;
    }

    void Feed()
    {
        while (next < lines.Count && At(lines[next]) <= Time.time && Time.frameCount >= waitUntilFrame) {
            string[] line = lines[next++];
            Console.WriteLine("[Input] " + string.Join(" ", line));
            try {
                Perform(line);
            } catch (Exception e) {
                Console.WriteLine("[Input] failed: " + e.Message);
            }
        }
    }

    void Perform(string[] line)
    {
        switch (line[1]) {
        case "key":
            Input.PressKey(Enum.Parse<KeyCode>(line[2]));
            break;
        case "click":
            EventSystem.Click(Find(line[2]));
            break;
        case "tap":
            EventSystem.Tap(Find(line[2]));
            break;
        case "drag":
            EventSystem.Drag(Find(line[2]), Find(line[3]));
            break;
        case "press":
        case "move":
        case "release":
            var world = new Vector3(float.Parse(line[2], CultureInfo.InvariantCulture), float.Parse(line[3], CultureInfo.InvariantCulture), 0);
            Input.SetMousePosition(Camera.main.WorldToScreenPoint(world));
            if (line[1] != "move")
                Input.SetMouseButton(0, line[1] == "press");
            waitUntilFrame = Time.frameCount + 2;
            break;
        default:
            throw new ArgumentException("unknown input " + line[1]);
        }
    }

    /// <summary>
    /// A path of object names from a scene root, each name optionally followed by #n to take the
    /// n-th object of that name.
    /// </summary>
    static GameObject Find(string path)
    {
        Transform current = null;
        foreach (string part in path.Split('/')) {
            int hash = part.LastIndexOf('#');
            string name = hash < 0 ? part : part.Substring(0, hash);
            int index = hash < 0 ? 0 : int.Parse(part.Substring(hash + 1));
            if (current == null) {
                current = (GameObject.Find(name) ?? throw new ArgumentException("no object " + path)).transform;
                continue;
            }
            Transform found = null;
            for (int i = 0; i < current.childCount && found == null; i++) {
                var child = current.GetChild(i);
                if (child.name == name && child.gameObject.activeInHierarchy && index-- == 0)
                    found = child;
            }
            current = found ?? throw new ArgumentException("no object " + path);
        }
        return current.gameObject;
    }
}
