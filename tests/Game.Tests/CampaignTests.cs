/*
 * Drives the campaign and survival ship-select menus through the GameTest helpers: buttons are
 * clicked by their drawn text, frames are stepped, and the checks read what is drawn, which scene
 * is loaded and what GameInfo holds afterwards. OpenCampaign writes the saved progress before
 * Start, so the menu opens with missions unlocked up to that count.
 */
using UnityEngine;
using Xunit;

public class CampaignTests : GameTest
{
    /// <summary>
    /// Progress has to be stored before Start so the menu reads it on opening; the extra frame lets
    /// the campaign scene draw once after loading.
    /// </summary>
    void OpenCampaign(int progress)
    {
        PlayerPrefsFile.SetInt("progress", progress);
        Start();
        Click("Campaign");
        EngineHost.RunFrame();
    }

    /// <summary>
    /// Builds the mission button label, e.g. mission 1 gives "1. " followed by the localized text
    /// for "mission_title_1".
    /// </summary>
    static string Title(int mission) { return mission + ". " + L._("mission_title_" + mission); }

    [Fact]
    public void AMissionGoesFromBriefingToLoadoutToTheGame()
    {
        OpenCampaign(0);
        Click("Chapter 1");
        Click(Title(1));
        // One more frame after choosing a mission so the briefing page is drawn before its texts
        // are looked up.
        EngineHost.RunFrame();
        Assert.NotNull(Drawn(L._("mission_text_1")));
        Assert.NotNull(Drawn(L._("mission_obj_1")));
        Click("Next");
        Assert.NotNull(Drawn(L._("ship_name_0")));
        Assert.NotNull(Drawn(L._("autocannon")));
        Assert.NotNull(Drawn(L._("missile")));
        // Mission 1's loadout has no modules section, unlike mission 7 in the test below.
        Assert.Null(Drawn(L._("modules")));
        Click("Next");
        // The scene load is checked after a tenth of a second of run time rather than after a
        // single frame.
        EngineHost.RunSeconds(0.1f);
        Assert.Equal("game", Application.loadedLevelName);
        Assert.Equal(GameInfo.GameTypeEnum.Campaign, GameInfo.Instance.GameType);
        Assert.Equal(1, GameInfo.Instance.Mission.Id);
    }

    [Fact]
    public void ProgressOpensTheMissionsUpToTheNextOne()
    {
        OpenCampaign(3);
        Click("Chapter 1");
        // With progress 3, mission 4 is the next one and is open; chapter 2 starts at mission 5,
        // which stays shut.
        Assert.True(Drawn(Title(4)).Enabled);
        Click("Chapter 2");
        Assert.Null(Drawn(Title(4)));
        Assert.False(Drawn(Title(5)).Enabled);
        // EngineHost.Click is used directly, and the test expects the disabled button to be
        // reported in Output as having nothing to click.
        EngineHost.Click(Title(5));
        EngineHost.RunFrame();
        Assert.Contains("nothing to click: " + Title(5), Output);
    }

    [Fact]
    public void TheLoadoutShowsTheModulesOfAMissionWithUltimates()
    {
        // Progress 6 opens mission 7, whose loadout lists modules with the shield ultimate but not
        // the EMP one.
        OpenCampaign(6);
        Click("Chapter 2");
        Click(Title(7));
        EngineHost.RunFrame();
        Click("Next");
        Assert.NotNull(Drawn(L._("modules")));
        Assert.NotNull(Drawn(L._("ultimate_shield")));
        Assert.Null(Drawn(L._("ultimate_emp")));
    }

    [Fact]
    public void BackAndEscapeStepDownOnePageAtATime()
    {
        OpenCampaign(0);
        Click("Chapter 1");
        Click(Title(1));
        EngineHost.RunFrame();
        Click("Next");
        Click("Back");
        Assert.NotNull(Drawn(L._("briefing")));
        Click("Next");
        // Each Escape goes back one page: loadout to briefing, briefing to the chapter list, then
        // out to the main scene.
        Key(KeyCode.Escape);
        Assert.NotNull(Drawn(L._("briefing")));
        Key(KeyCode.Escape);
        Assert.NotNull(Drawn("Chapter 1"));
        Key(KeyCode.Escape);
        Assert.Equal("main", Application.loadedLevelName);
        NoErrors();
    }
}

public class ShipSelectTests : GameTest
{
    [Fact]
    public void ArrowsAndDragsStepBetweenShipsAndCombatStartsSurvival()
    {
        Start();
        Click("Survival");
        EngineHost.RunFrame();
        // On the first ship the left arrow is drawn disabled.
        Assert.False(Drawn("[left]").Enabled);
        Assert.NotNull(Drawn(L._("ship_0_title")));
        Click("right");
        Assert.NotNull(Drawn(L._("ship_1_title")));
        Assert.NotNull(Drawn(L._("ship_1_description")));
        // A drag from x 900 to x 600 moves one ship onward, from 1 to 2; five right clicks then
        // reach 7, the last, where the right arrow is disabled.
        EngineHost.Touch(900, 300);
        EngineHost.RunFrame();
        EngineHost.Touch(600, 300);
        EngineHost.RunFrame();
        EngineHost.Lift();
        EngineHost.RunFrame();
        Assert.Equal(2, ShipSelect.selectedShip);
        for (int i = 0; i < 5; i++) Click("right");
        Assert.Equal(7, ShipSelect.selectedShip);
        Assert.False(Drawn("[right]").Enabled);

        Click(L._("combat"));
        EngineHost.RunFrame();
        Assert.Equal("game", Application.loadedLevelName);
        Assert.Equal(GameInfo.GameTypeEnum.Survival, GameInfo.Instance.GameType);
        // The ship chosen in the menu becomes the mission's PlayerShipId.
        Assert.Equal(7, GameInfo.Instance.Mission.PlayerShipId);
    }

    [Fact]
    public void BackAndEscapeReturnToTheMainMenu()
    {
        Start();
        Click("Survival");
        Click("Back");
        Assert.Equal("main", Application.loadedLevelName);
        Click("Survival");
        Key(KeyCode.Escape);
        Assert.Equal("main", Application.loadedLevelName);
        NoErrors();
    }
}
