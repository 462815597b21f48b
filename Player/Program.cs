// The start: does Unity's part for the game's scripts on the stand-in engine. It builds each
// scene's root objects, loads "main", runs the frames and reads typed commands, one a line.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        // SceneBuilder has to be in place before the first LoadScene, which hands it the scene
        // name to make that scene's root objects.
        EngineHost.SceneBuilder = Scenes.Build;
        EngineHost.LoadScene("main");
        // One frame runs before any command is read, so the new objects have had Start, Update and
        // an OnGUI pass by the time the first command arrives.
        EngineHost.RunFrame();
        string line;
        // Reading stops at the end of input or once a command or the game has asked to quit, since
        // Application.Quit also sets QuitRequested.
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            // Each command is echoed before it runs, so the output shows which lines each command
            // produced.
            Console.WriteLine("> " + line);
            Run(line.Trim());
        }
    }

    public static void Run(string line)
    {
        // The command is the text up to the first space and the argument is the trimmed rest:
        // "touch 10 20 1" gives command "touch" and argument "10 20 1", while "quit" gives an
        // empty argument.
        var space = line.IndexOf(' ');
        var command = space < 0 ? line : line.Substring(0, space);
        var arg = space < 0 ? "" : line.Substring(space + 1).Trim();
        switch (command)
        {
            // RunSeconds runs the rounded number of 1/60 s frames, so "wait 0.5" runs 30 frames
            // and "wait 0.001" runs none.
            case "wait": EngineHost.RunSeconds(float.Parse(arg, CultureInfo.InvariantCulture)); break;
            // The click is taken up by the first frame's OnGUI passes; the second frame lets
            // objects made during the first, such as those of a scene loaded at its end, run Start
            // and draw once.
            case "click": EngineHost.Click(arg); EngineHost.RunFrame(); EngineHost.RunFrame(); break;
            // Key presses now and queues the release, so the first frame sees the key go down and
            // the second sees it come up again.
            case "key": EngineHost.Key(Key(arg)); EngineHost.RunFrame(); EngineHost.RunFrame(); break;
            // Unlike key, nothing is released here: the key stays held through later frames until
            // a release command.
            case "hold": EngineHost.Hold(Key(arg)); EngineHost.RunFrame(); break;
            case "release": EngineHost.Release(Key(arg)); EngineHost.RunFrame(); break;
            case "touch":
                var xy = arg.Split(' ');
                // The optional third number picks the finger, 0 when left out; another touch on
                // the same finger moves it.
                EngineHost.Touch(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture), xy.Length > 2 ? int.Parse(xy[2]) : 0);
                EngineHost.RunFrame();
                break;
            // An empty argument lifts finger 0, matching touch's default.
            case "lift": EngineHost.Lift(arg == "" ? 0 : int.Parse(arg)); EngineHost.RunFrame(); break;
            case "screen": foreach (var record in EngineHost.Drawn) Console.WriteLine("  " + record); break;
            case "quit": EngineHost.Quit(); break;
            case "": break;
            default: Console.WriteLine("unknown command: " + command); break;
        }
    }

    /// <summary>
    /// The name is matched case-insensitively, so "escape" gives KeyCode.Escape.
    /// </summary>
    static KeyCode Key(string name) { return (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }
}

// Each scene's root objects, made in code in an order in which every Awake finds what it looks up.
public static class Scenes
{
    public static void Build(string scene)
    {
        switch (scene)
        {
            case "main": new GameObject("MainMenu").AddComponent<MainMenu>(); break;
            case "campaign": new GameObject("Campaign").AddComponent<Campaign>(); break;
            case "options": new GameObject("Options").AddComponent<OptionsBehaviour>(); break;
            case "ship_select":
                new GameObject("TouchHelper").AddComponent<TouchHelper>();
                var view = MainCamera();
                view.AddComponent<ShipSelect>();
                break;
            case "game":
                MainCamera();
                new GameObject("CameraGUI").AddComponent<Camera>();
                new GameObject("fire_active").AddComponent<MeshRenderer>();
                foreach (var bar in new[] { "armorBar", "shieldBar" })
                {
                    var go = new GameObject(bar);
                    go.AddComponent<MeshRenderer>();
                    go.AddComponent<RadialProgress>();
                }
                new GameObject("TouchHelper").AddComponent<TouchHelper>();
                new GameObject("GameBehaviour").AddComponent<GameBehaviour>();
                new GameObject("Controls").AddComponent<Controls>();
                new GameObject("GameGUI").AddComponent<GameGUI>();
                new GameObject("FPS").AddComponent<FPS>();
                break;
        }
    }

    static GameObject MainCamera()
    {
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        return camera;
    }
}
