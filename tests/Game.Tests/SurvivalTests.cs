/*
 * Survival mode is exercised end to end through the simulated engine. Each test enters through
 * PlaySurvival, which walks the menus from the main scene into the game scene. Assertions then
 * read the level's score, the drawn GUI labels and the recorded output. Mobs of a chosen class are
 * spawned by invoking the level's private AddMobByClass through reflection.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class SurvivalTests : GameTest
{
    GameSurvival Survival { get { return (GameSurvival)GameBehaviour.Instance.CurrentLevelClass; } }

    /// <summary>
    /// The ship argument is how many times the picker steps right before combat: 1 gives the ship
    /// with id 1 and 2 a cruiser, as the tests below check. RunUntil allows 60 frames for the game
    /// scene to load.
    /// </summary>
    void PlaySurvival(int ship)
    {
        Start();
        Click("Survival");
        EngineHost.RunFrame();
        for (int i = 0; i < ship; i++) Click("right");
        Click(L._("combat"));
        RunUntil(() => Application.loadedLevelName == "game", 1);
        EngineHost.RunFrame();
    }

    [Fact]
    public void WavesComeAndDestroyingThemRaisesTheScore()
    {
        // With the shield ultimate unlocked, only its button may be drawn, not the bomb.
        PlayerPrefsFile.SetInt("ult_shield", 1);
        PlaySurvival(2);
        var player = GameBehaviour.Instance.PlayerShip;
        Assert.Equal(ShipClassEnum.Cruiser, player.Stuff.ShipClass);
        Assert.All(GameBehaviour.Instance.GetObjects<Mob>(), m => Assert.Contains(m.Stuff.Id, new[] { 0, 1, 8 }));
        Assert.NotNull(Drawn("uber_shields"));
        Assert.Null(Drawn("uber_bomb"));
        EngineHost.Hold(KeyCode.Space);
        // Holding fire for up to 90 seconds (5400 frames) must kill at least one mob.
        Assert.True(RunUntil(() => Survival.score > 0, 90));
        Assert.NotNull(Drawn(L._("score") + Survival.score));
        NoErrors();
    }

    [Fact]
    public void TheEndOffersSharingTheScoreReplayAndBack()
    {
        PlaySurvival(1);
        // Setting the score directly lets the tweet link be checked for the exact number.
        Survival.score = 450;
        GameBehaviour.Instance.EndGame(false);
        EngineHost.RunFrame();
        Assert.NotNull(Drawn(L._("fail")));
        Click("twButton");
        Assert.Contains(Output, l => l.StartsWith("open: https://twitter.com/intent/tweet?text=") && l.Contains("450"));
        Click("Replay");
        EngineHost.RunFrame();
        Assert.Equal(GameBehaviour.GameStatusEnum.Play, GameBehaviour.Instance.GameStatus);
        Assert.Equal(1, GameBehaviour.Instance.PlayerShip.Stuff.Id);
        Assert.Equal(0, Survival.score);
        GameBehaviour.Instance.EndGame(false);
        EngineHost.RunFrame();
        Click("Back");
        EngineHost.RunFrame();
        Assert.Equal("main", Application.loadedLevelName);
    }

    [Fact]
    public void LeaveReturnsToShipSelect()
    {
        PlaySurvival(0);
        Key(KeyCode.Escape);
        Click("Leave");
        EngineHost.RunFrame();
        Assert.Equal("ship_select", Application.loadedLevelName);
    }

    Mob AddMobByClass(int mobClass)
    {
        // The spawned mob is taken to be the last object returned by GetObjects.
        typeof(GameSurvival).GetMethod("AddMobByClass", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Survival, new object[] { mobClass });
        return GameBehaviour.Instance.GetObjects<Mob>().Last();
    }

    [Theory]
    [InlineData(0, new[] { 0, 1, 8 })]
    [InlineData(2, new[] { 2, 3, 9 })]
    [InlineData(3, new[] { 4, 5, 10 })]
    [InlineData(5, new[] { 6, 7, 11 })]
    public void AClassDrawsItsShips(int mobClass, int[] ids)
    {
        PlaySurvival(0);
        Assert.Contains(AddMobByClass(mobClass).Stuff.Id, ids);
    }

    [Fact]
    public void BotsOfAnotherClassAreScaledAndScoreByClass()
    {
        PlaySurvival(2);
        var weaker = AddMobByClass(5);
        // The third argument compares to three decimal places.
        Assert.Equal(weaker.Stuff.MaxArmor * 1.5f, weaker.MaxArmor, 3);
        Assert.Equal(weaker.MaxArmor, weaker.Armor);
        var stronger = AddMobByClass(0);
        Assert.Equal(stronger.Stuff.MaxShield * 0.75f, stronger.MaxShield, 3);
        var same = AddMobByClass(2);
        Assert.Equal(same.Stuff.MaxArmor, same.MaxArmor);

        // Each death adds its own amount: 200 here, 112 for class 0 and 375 for class 5, giving
        // 200, 312 and 687.
        same.Die();
        Assert.Equal(200, Survival.score);
        stronger.Die();
        Assert.Equal(200 + 112, Survival.score);
        weaker.Die();
        Assert.Equal(200 + 112 + 375, Survival.score);
    }
}
