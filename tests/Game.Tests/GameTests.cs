/*
 * Plays mission 1 from the campaign and checks the in-game flow: targeting and shooting its single
 * drone to win, the HUD and touch controls, pause and its options, leaving, and the win and loss
 * screens. Conditions are awaited with RunUntil under a bound, and ResetStatics before reading
 * PlayerPrefsFile checks what reached the save file rather than what is held in memory.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MissionOneTests : GameTest
{
    GameBehaviour.GameStatusEnum Status { get { return GameBehaviour.Instance.GameStatus; } }

    [Fact]
    public void FlyingTheRouteAndShootingTheDronesWinsTheMission()
    {
        PlayFromCampaign(1);
        var player = GameBehaviour.Instance.PlayerShip;
        // Every ship except the player's; mission 1 is expected to start with exactly one drone.
        var drones = GameBehaviour.Instance.GetObjects<Ship>().Where(s => s != player).ToArray();
        Assert.Single(drones);
        Assert.True(RunUntil(() => Controls.instance.currentTarget == drones[0], 10));
        // Space is held from here on while the drone is the current target, and the test expects
        // that to destroy it within the bound.
        EngineHost.Hold(KeyCode.Space);
        Assert.True(RunUntil(() => drones[0] == null, 30));
        Assert.True(RunUntil(() => Status == GameBehaviour.GameStatusEnum.Win, 120));
        // After the win, the player's ship is the only ship left.
        Assert.All(GameBehaviour.Instance.GetObjects<Ship>(), s => Assert.Same(player, s));
        NoErrors();
    }

    [Fact]
    public void TheHudShowsMarkersWeaponsHintsAndTheMenuButton()
    {
        PlayFromCampaign(1);
        EngineHost.RunFrame();
        Assert.NotNull(Drawn("target_neitral"));
        Assert.NotNull(Drawn("progressbar_hp"));
        // Three weapon buttons in all, counting the one drawn as recommended.
        Assert.Equal(3, EngineHost.Drawn.Count(r => r.Text == "[weaponButton]" || r.Text == "[recommendetWeapon]"));
        Assert.NotNull(Drawn(L._("help_fire")));
        Assert.NotNull(Drawn("[menuButton]"));
        Assert.Null(Drawn("uber_shields"));

        var second = EngineHost.Drawn.Where(r => r.Kind == "box").ElementAt(1).Rect;
        // The drawn rect's y counts down from the top of the screen, while the touch's y counts up
        // from the bottom, hence Screen.height minus the centre; tapping the second box selects
        // weapon index 1.
        EngineHost.Touch(second.center.x, Screen.height - second.center.y);
        EngineHost.RunFrame();
        EngineHost.Lift();
        EngineHost.RunFrame();
        Assert.Equal(1, GameBehaviour.Instance.PlayerShip.CurrentWeaponIndex);

        // One finger holds the joystick, another the fire zone; only the joystick finger steers.
        Program.Run("touch 146 146");
        var thumb = Drawn("JoystickThumb").Rect;
        Program.Run("touch 1200 100 1");
        Program.Run("touch 1210 110 1");
        Assert.Equal(thumb, Drawn("JoystickThumb").Rect);
        Program.Run("lift 1");
        Program.Run("touch 196 146");
        // Moving the joystick finger from x 146 to x 196 must move the thumb, while the second
        // finger's moves did not.
        Assert.NotEqual(thumb, Drawn("JoystickThumb").Rect);
    }

    [Fact]
    public void PauseStopsTimeAndBackResumesAndSaves()
    {
        PlayFromCampaign(1);
        Click("menuButton");
        // Opening the menu pauses the game by setting the time scale to 0, and Back restores it to
        // 1.
        Assert.Equal(0, Time.timeScale);
        Click("Music");
        Assert.False(Options.Instance.Music);
        Click("Back");
        Assert.Equal(1, Time.timeScale);
        EngineHost.RunSeconds(0.5f);
        // After half a second of running, the measured frame rate is expected to lie between 1 and
        // 61.
        Assert.InRange(FPS.fpsRate, 1, 61);
        ResetStatics();
        // Turning music off in the pause menu must already be saved, since ResetStatics drops the
        // in-memory value.
        Assert.Equal(0, PlayerPrefsFile.GetInt("music", 1));
    }

    [Fact]
    public void EscapePausesAndLeaveReturnsToTheCampaign()
    {
        PlayFromCampaign(1);
        Key(KeyCode.Escape);
        Assert.Equal(0, Time.timeScale);
        Click("Leave");
        EngineHost.RunFrame();
        Assert.Equal("campaign", Application.loadedLevelName);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void AWinIsSavedAndNextOpensTheNextBriefing()
    {
        PlayFromCampaign(1);
        // Ends the game as a win directly, without flying the mission.
        GameBehaviour.Instance.EndGame(true);
        EngineHost.RunFrame();
        Assert.Equal(GameBehaviour.GameStatusEnum.Win, Status);
        Click("vkButton");
        // The share address must carry mission 1's title, with its space encoded as a plus sign.
        Assert.Contains(Output, l => l.StartsWith("open: http://vk.com/share.php?") && l.Contains("First+Flight"));
        Click("Next");
        EngineHost.RunFrame();
        Assert.Equal("campaign", Application.loadedLevelName);
        EngineHost.RunFrame();
        Assert.NotNull(Drawn(L._("mission_text_2")));

        ResetStatics();
        // Winning mission 1 saves progress 1, which opens mission 2's briefing.
        Assert.Equal(1, PlayerPrefsFile.GetInt("progress", 0));
    }

    [Fact]
    public void ALossOffersReplayAndBackReturnsToTheMenu()
    {
        PlayFromCampaign(1);
        GameBehaviour.Instance.EndGame(false);
        EngineHost.RunFrame();
        Assert.Equal(GameBehaviour.GameStatusEnum.Fail, Status);
        Assert.NotNull(Drawn(L._("fail")));
        Click("Replay");
        EngineHost.RunFrame();
        Assert.Equal(GameBehaviour.GameStatusEnum.Play, Status);
        Assert.Equal(1, GameInfo.Instance.Mission.Id);
        // Destroying the player's ship after a replay must turn the status to Fail within one
        // second.
        Object.Destroy(GameBehaviour.Instance.PlayerShip.gameObject);
        Assert.True(RunUntil(() => Status == GameBehaviour.GameStatusEnum.Fail, 1));
        Click("Back");
        EngineHost.RunFrame();
        Assert.Equal("main", Application.loadedLevelName);
    }
}
