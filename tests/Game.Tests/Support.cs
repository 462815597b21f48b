using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// A fresh start of the program for each test: the engine, the game's statics and a save folder of its own.
public abstract class GameTest : IDisposable
{
    protected readonly List<string> Output = new List<string>();
    protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        EngineHost.Reset();
        ResetStatics();
        EngineHost.Output = Output.Add;
        EngineHost.SceneBuilder = Scenes.Build;
        UnityEngine.Random.seed = 1;
    }

    // As if the program started again: every static of the game back to its value at the first start.
    static readonly Dictionary<FieldInfo, object> initial = typeof(GameBehaviour).Assembly.GetTypes()
        .Where(t => !t.IsGenericTypeDefinition)
        .SelectMany(t => { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle); return t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic); })
        .Where(f => !f.IsLiteral && !f.IsInitOnly)
        .ToDictionary(f => f, f => f.GetValue(null));

    protected static void ResetStatics()
    {
        foreach (var pair in initial) pair.Key.SetValue(null, pair.Value);
    }

    protected void Start(string scene = "main")
    {
        EngineHost.LoadScene(scene);
        EngineHost.RunFrame();
    }

    // Typed as at the start's prompt.
    protected void Click(string text)
    {
        Program.Run("click " + text);
        Assert.DoesNotContain(Output, l => l.StartsWith("nothing to click"));
    }

    protected void Key(KeyCode key) { Program.Run("key " + key); }

    // Opens a mission the way a player does: campaign, its chapter, the mission, Next on the briefing and the loadout.
    protected void PlayFromCampaign(int mission)
    {
        if (PlayerPrefsFile.GetInt("progress", 0) < mission - 1) PlayerPrefsFile.SetInt("progress", mission - 1);
        Start();
        Click("Campaign");
        EngineHost.RunFrame();
        Click(L._("chapter", (mission - 1) / 4 + 1));
        Click(mission + ". " + L._("mission_title_" + mission));
        EngineHost.RunFrame();
        Click("Next");
        Click("Next");
        RunUntil(() => Application.loadedLevelName == "game", 1);
        EngineHost.RunFrame();
    }

    protected bool RunUntil(Func<bool> condition, float seconds)
    {
        for (int frame = 0; frame < seconds * 60; frame++)
        {
            if (condition()) return true;
            EngineHost.RunFrame();
        }
        return condition();
    }

    // Plays as a person would from what the screen shows: fire held, a lit ultimate button or the
    // recommended weapon touched, and the joystick turning the view toward the nearest marked ship,
    // enemies first, until one sits in the lock square.
    protected bool Fly(Func<bool> until, float seconds)
    {
        EngineHost.Hold(KeyCode.Space);
        var pad = new Vector2(146, 146);
        bool steering = false;
        for (float t = 0; t < seconds; t += 0.25f)
        {
            if (until()) return true;
            var drawn = EngineHost.Drawn;
            var boxes = drawn.Where(r => r.Text == "[weaponButton]" || r.Text == "[recommendetWeapon]").ToArray();
            var press = drawn.FirstOrDefault(r => (r.Text == "uber_shields" || r.Text == "uber_bomb") && r.Enabled)
                ?? boxes.FirstOrDefault(r => r.Text == "[recommendetWeapon]" && r.Enabled && r.Rect.height < boxes.Max(b => b.Rect.height));
            var marks = drawn.Where(r => r.Text == "target_enemy").ToArray();
            if (marks.Length == 0) marks = drawn.Where(r => r.Text == "target_neitral").ToArray();
            var nearest = marks.Select(r => r.Rect.center - new Vector2(Screen.width / 2, Screen.height / 2)).OrderBy(d => d.magnitude).FirstOrDefault();
            bool locked = Math.Max(Math.Abs(nearest.x), Math.Abs(nearest.y)) < Screen.height * 0.12f;
            if (steering && (press != null || marks.Length == 0 || locked))
            {
                EngineHost.Lift();
                EngineHost.RunFrame();
                steering = false;
            }
            if (press != null)
            {
                EngineHost.Touch(press.Rect.center.x, Screen.height - press.Rect.center.y);
                EngineHost.RunFrame();
                EngineHost.Lift();
            }
            else if (marks.Length > 0 && !locked)
            {
                if (!steering) { EngineHost.Touch(pad.x, pad.y); EngineHost.RunFrame(); steering = true; }
                var d = nearest.normalized * 100;
                EngineHost.Touch(pad.x + d.x, pad.y - d.y);
            }
            EngineHost.RunSeconds(0.25f);
        }
        return until();
    }

    // The level's own flag for having arrived at its current marker.
    protected static bool MarkerReached(LevelClass level)
    {
        return (bool)typeof(LevelClass).GetField("markerReached", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(level);
    }

    protected GUIRecord Drawn(string text) { return EngineHost.Drawn.FirstOrDefault(r => r.Text == text); }

    protected void NoErrors() { Assert.DoesNotContain(Output, l => l.StartsWith("exception:") || l.StartsWith("error:")); }

    public void Dispose()
    {
        EngineHost.Reset();
        EngineHost.Output = Console.WriteLine;
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", null);
        if (Directory.Exists(DataDir)) Directory.Delete(DataDir, true);
    }
}
