/*
 * Checks the ship rules on ships built from database records inside a running mission 1: damage
 * going to shield then armour, damage factors by weapon and attacker class, marker reach distance,
 * what a win saves, reactivating ultimates mid-effect, and angle clamping.
 */
using UnityEngine;
using Xunit;

public class ShipRulesTests : GameTest
{
    /// <summary>
    /// Attaches a Ship to a new GameObject and applies the given database record to it.
    /// </summary>
    Ship NewShip(int record)
    {
        var ship = new GameObject("target").AddComponent<Ship>();
        ship.SetShipRecord(record);
        return ship;
    }

    [Fact]
    public void DamageTakesTheShieldThenTheArmourAndKillsAtZero()
    {
        PlayFromCampaign(1);
        var ship = NewShip(2);
        Ship died = null;
        int deaths = 0;
        ship.OnDestroyShip += s => { died = s; deaths++; };
        // Record 2 hit for 1500 loses all its shield and is left with 900 armour; a further 900
        // kills it, and a third hit must not raise OnDestroyShip again.
        ship.TakeDamage(1500, WeaponTypeEnum.Laser, ShipClassEnum.Cruiser);
        Assert.Equal(0, ship.Shield);
        Assert.Equal(900, ship.Armor);
        ship.TakeDamage(900, WeaponTypeEnum.Laser, ShipClassEnum.Cruiser);
        Assert.Same(ship, died);
        ship.TakeDamage(900, WeaponTypeEnum.Laser, ShipClassEnum.Cruiser);
        Assert.Equal(1, deaths);
        EngineHost.RunFrame();
        // The ship is destroyed a frame later and then compares equal to null.
        Assert.True(ship == null);
    }

    [Theory]
    [InlineData(WeaponTypeEnum.Laser, ShipClassEnum.Cruiser, 2, 100)]
    [InlineData(WeaponTypeEnum.Laser, ShipClassEnum.Frigate, 2, 75)]
    [InlineData(WeaponTypeEnum.Autocannon, ShipClassEnum.Cruiser, 2, 75)]
    [InlineData(WeaponTypeEnum.Autocannon, ShipClassEnum.Frigate, 2, 50)]
    [InlineData(WeaponTypeEnum.Autocannon, ShipClassEnum.Lincor, 2, 100)]
    [InlineData(WeaponTypeEnum.Missile, ShipClassEnum.Cruiser, 2, 50)]
    [InlineData(WeaponTypeEnum.Missile, ShipClassEnum.Frigate, 2, 150)]
    [InlineData(WeaponTypeEnum.Missile, ShipClassEnum.Lincor, 2, 50)]
    [InlineData(WeaponTypeEnum.Missile, ShipClassEnum.Frigate, -1, 200)]
    [InlineData(WeaponTypeEnum.Missile, ShipClassEnum.Structure, -1, 100)]
    [InlineData(WeaponTypeEnum.Charger, ShipClassEnum.Cruiser, 2, 0)]
    public void WeaponsDealDamageByClass(WeaponTypeEnum weapon, ShipClassEnum attacker, int record, float expected)
    {
        PlayFromCampaign(1);
        var ship = NewShip(2);
        if (record < 0) ship.Stuff = Database.Instance.GetObjectByType(ActiveObjectsEnum.Turret);
        ship.TakeDamage(100, weapon, attacker);
        // Compared to 3 decimal places.
        Assert.Equal(expected, ship.MaxShield - ship.Shield, 3);
    }

    [Fact]
    public void TheShipReachesAMarkerWithinItsClassNumberOfUnits()
    {
        PlayFromCampaign(1);
        var level = GameBehaviour.Instance.CurrentLevelClass;
        var marker = level.GetCurrentMarker().transform.position;
        var player = GameBehaviour.Instance.PlayerShip;
        // At 1.5 units off the marker it is not reached, at 0.5 it is; two frames follow each move
        // before checking.
        player.transform.position = marker + new Vector3(1.5f, 0, 0);
        EngineHost.RunFrame();
        EngineHost.RunFrame();
        Assert.False(MarkerReached(level));
        player.transform.position = marker + new Vector3(0.5f, 0, 0);
        EngineHost.RunFrame();
        EngineHost.RunFrame();
        Assert.True(MarkerReached(level));
    }

    [Fact]
    public void AWinSavesProgressTheBestShipAndTheUltimatesOfTheMission()
    {
        // Winning mission 7 saves progress 7, best ship 3 and the shield ultimate but not the EMP
        // one; a later win of mission 2 must lower neither progress nor best ship.
        PlayFromCampaign(7);
        GameBehaviour.Instance.EndGame(true);
        ResetStatics();
        Assert.Equal(7, PlayerPrefsFile.GetInt("progress", 0));
        Assert.Equal(3, PlayerPrefsFile.GetInt("best_ship", 0));
        Assert.Equal(1, PlayerPrefsFile.GetInt("ult_shield", 0));
        Assert.Equal(0, PlayerPrefsFile.GetInt("ult_emp", 0));

        EngineHost.Reset();
        PlayFromCampaign(2);
        GameBehaviour.Instance.EndGame(true);
        ResetStatics();
        Assert.Equal(7, PlayerPrefsFile.GetInt("progress", 0));
        Assert.Equal(3, PlayerPrefsFile.GetInt("best_ship", 0));
    }

    [Fact]
    public void AnUltimateUsedAgainMidEffectRunsOnceFromTheStart()
    {
        PlayFromCampaign(1);
        var player = GameBehaviour.Instance.PlayerShip;
        player.ShieldUltimateActivate();
        player.EMPUltimateActivate();
        EngineHost.RunSeconds(1);
        // As when a marker of mission 16 makes both ready again.
        player.ShieldUltimateStatus = player.EMPUltimateStatus = UltimateStatusEnum.Ready;
        player.ShieldUltimateActivate();
        player.EMPUltimateActivate();
        // After 5.2 more seconds both ultimates are still Activated and only one uberbomb_sphere
        // exists under the ship.
        EngineHost.RunSeconds(5.2f);
        Assert.Equal(UltimateStatusEnum.Activated, player.ShieldUltimateStatus);
        Assert.Equal(UltimateStatusEnum.Activated, player.EMPUltimateStatus);
        Assert.Single(player.GetComponentsInChildren<Transform>(), t => t.name == "uberbomb_sphere");
        NoErrors();
    }

    [Theory]
    [InlineData(100, -30, 30, 30)]
    [InlineData(-100, -30, 30, -30)]
    [InlineData(170, 0, 160, 160)]
    [InlineData(-50, 0, 160, 0)]
    public void AnAngleOutsideItsLimitsClampsToTheNearerOne(float angle, float min, float max, float expected)
    {
        Assert.Equal(expected, Trigonometry.ClampAngle(angle, min, max));
    }
}
