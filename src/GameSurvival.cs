/*
 * Runs the survival mode. A coroutine started in Start spawns enemy ships on a timed script keyed
 * to the player's ship class, and its waits shorten each cycle. FixedUpdate drives every listed
 * mob against the player and advances the marker index. Each mob's destruction feeds MobDestroy,
 * which adds to the score that OnGUI draws.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class GameSurvival : LevelClass
{
    private GUISkin skin;
    public int score = 0;


    protected override void Start()
    {
        base.Start();
        skin = Resources.Load("Skin") as GUISkin;
        StartCoroutine(Spawner());
    }


    /// <summary>
    /// One cycle spawns 16 mobs over 120 s of base waits, plus 10 more over another 156 s when the
    /// class is below 4; every wait is multiplied by timeSpeed.
    /// </summary>
    IEnumerator Spawner()
    {
        currentMarkerIndex = 1;
        var timeSpeed = 1f;
        var wave = 0f;
        // The status is tested only between cycles, so a cycle already under way keeps spawning to
        // its end.
        while (GameBehaviour.Instance.GameStatus == GameBehaviour.GameStatusEnum.Play)
        {
            // This is read once per cycle, so a class change applies from the next cycle.
            // playerClass - 1 can drop to 0 or below, which AddMobByClass folds into its lowest
            // set.
            var playerClass = (int)player.Stuff.ShipClass;
            AddMobByClass(playerClass - 1);
            yield return new WaitForSeconds(6 * timeSpeed);
            AddMobByClass(playerClass - 1);
            yield return new WaitForSeconds(6 * timeSpeed);
            AddMobByClass(playerClass - 1);
            AddMobByClass(playerClass - 1);
            yield return new WaitForSeconds(12 * timeSpeed);
            AddMobByClass(playerClass - 1);
            AddMobByClass(playerClass - 1);
            yield return new WaitForSeconds(12 * timeSpeed);
            AddMobByClass(playerClass);
            yield return new WaitForSeconds(10 * timeSpeed);
            AddMobByClass(playerClass);
            yield return new WaitForSeconds(10 * timeSpeed);
            AddMobByClass(playerClass - 1);
            AddMobByClass(playerClass);
            yield return new WaitForSeconds(16 * timeSpeed);
            AddMobByClass(playerClass - 1);
            AddMobByClass(playerClass);
            yield return new WaitForSeconds(16 * timeSpeed);
            AddMobByClass(playerClass);
            AddMobByClass(playerClass);
            yield return new WaitForSeconds(16 * timeSpeed);
            AddMobByClass(playerClass);
            AddMobByClass(playerClass);
            yield return new WaitForSeconds(16 * timeSpeed);
            if (playerClass < 4)
            {
                AddMobByClass(playerClass + 1);
                yield return new WaitForSeconds(18 * timeSpeed);
                AddMobByClass(playerClass + 1);
                yield return new WaitForSeconds(18 * timeSpeed);
                AddMobByClass(playerClass - 1);
                AddMobByClass(playerClass + 1);
                yield return new WaitForSeconds(24 * timeSpeed);
                AddMobByClass(playerClass);
                AddMobByClass(playerClass + 1);
                yield return new WaitForSeconds(28 * timeSpeed);
                AddMobByClass(playerClass);
                AddMobByClass(playerClass + 1);
                yield return new WaitForSeconds(28 * timeSpeed);
                AddMobByClass(playerClass + 1);
                AddMobByClass(playerClass + 1);
                yield return new WaitForSeconds(40 * timeSpeed);
            }
            // Destroyed Unity objects compare equal to null, so this drops killed mobs from the
            // list.
            mobs = mobs.Where(o => o != null).ToList();
            // The decrement grows each cycle. After cycles 1 to 4, timeSpeed is 1, 0.8, 0.4, then
            // -0.2 clamped to 0.3, where it stays, so a 276 s base cycle shrinks to about 83 s.
            timeSpeed -= wave * 0.2f;
            wave++;
            if (timeSpeed < 0.3f)
                timeSpeed = 0.3f;
        }

    }

    /// <summary>
    /// Picks a ship id set for the requested class (0 or less shares the set of 1; 4 or more shares
    /// the last), spawns one near the player, and scales it by 1.5 if its real class is below the
    /// request or 0.75 if above.
    /// </summary>
    void AddMobByClass(int mobClass)
    {
        var classMas = new int[] { };

        if (mobClass <= 1)
            classMas = new[] { 0, 1, 8 };
        if (mobClass == 2)
            classMas = new[] { 2, 3, 9 };

        if (mobClass == 3)
            classMas = new[] { 4, 5, 10 };

        if (mobClass >= 4)
            classMas = new[] { 6, 7, 11 };

        var shipBot = AddNewMob(warpToPlayer: true, ids: classMas);
        float mod = 1;

        if (mobClass > (int)shipBot.Stuff.ShipClass)
            mod = 1.5f;
        if (mobClass < (int)shipBot.Stuff.ShipClass)
            mod = 0.75f;
        shipBot.DamageMod(mod);

        // Current and lerped armor and shield are reset to the scaled maxima, so the mob starts
        // full.
        shipBot.MaxArmor *= mod;
        shipBot.Armor = shipBot.MaxArmor;
        shipBot.MaxShield *= mod;
        shipBot.Shield = shipBot.MaxShield;

        shipBot.LerpArmor = shipBot.Armor;
        shipBot.LerpShield = shipBot.Shield;


        shipBot.OnDestroyShip += MobDestroy;


    }
    void OnGUI()
    {
        GUI.skin = skin;
        OptionsBehaviour.CheckFonts();
        GUI.Label(new Rect(0, 0, Screen.width * 0.5f, Screen.height * 0.1f), L._("score") + score, "H2");
    }

    /// <summary>
    /// mod is MaxArmor over the record's MaxArmor, which recovers the spawn multiplier if the ship
    /// began at its record value. The base of 200, 150 or 250 is chosen by comparing the mob's
    /// class with the player's. Example: a same-class mob at 1.5 gives 300, and a lower-class mob
    /// at 0.75 gives (int)112.5 = 112.
    /// </summary>
    void MobDestroy(Ship mob)
    {
        var mod = mob.MaxArmor / mob.Stuff.MaxArmor;
        var pl = player.Stuff.ShipClass;

        if (mob.Stuff.ShipClass == pl)
            score += (int)(200 * mod);
        else
        if (mob.Stuff.ShipClass < pl)
            score += (int)(150 * mod);
        else
        if (mob.Stuff.ShipClass > pl)
            score += (int)(250 * mod);
    }

    /// <summary>
    /// Both marker flags are consumed here. Reaching a marker moves to the next index, and reaching
    /// the end wraps to 0, so the route loops.
    /// </summary>
    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        if (GameBehaviour.Instance.GameStatus != GameBehaviour.GameStatusEnum.Play) return;

        foreach (var mob in mobs)
        {
            this.AttackOrbitPlayer(mob);
        }

        if (markerReached)
        {
            markerReached = false;
            currentMarkerIndex += 1;
        }
        if (endMarkersReached)
        {
            endMarkersReached = false;
            currentMarkerIndex = 0;
        }
    }
}
