/*
 * Runs a level in which the player orbits a fixed marker, first clearing the mobs already present
 * and then fighting waves while turrets send missiles toward the planet. Start gathers the turrets
 * and planet and launches GameScript. GameScript sequences the phases and produces rockets through
 * SpawnRocket. FixedUpdate keeps the player in orbit, ends the game as lost once the player is
 * gone, and points the camera at the first rocket that still has armor. Update makes every mob
 * attack the orbiting player each frame.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Level10 : LevelClass {    
    /// <summary>
    /// Filled from the children of the "turrets" object. Destroyed turrets compare equal to null,
    /// which GameScript uses to tell when the phase is over.
    /// </summary>
    List<Turret> turrets;
    Transform planet;
    GameObject rocketPrefab;
    List<HugeMissile> rockets;
    /// <summary>
    /// Shared by all turrets, so launching from one turret holds back every other turret for 15
    /// seconds.
    /// </summary>
    float nextLaunch;
    protected override void Start() {
        base.Start();
        
        rocketPrefab = Resources.Load("_Bundle/LevelsBundle/Models/ActiveObjects/simple_bomb/planetBombPrefab", typeof(GameObject)) as GameObject;
        
        rockets = new List<HugeMissile>();
        
        turrets = new List<Turret>();
        foreach (Transform transform in GameObject.Find("turrets").transform) {
            Turret comp = transform.GetComponent<Turret>();
            turrets.Add(comp);            
        }
        planet = GameObject.Find("RandomPlanet").transform;
        StartCoroutine(GameScript());
    }
    
    protected override void Update() {
        base.Update();
        foreach (Mob item in mobs) {
            AttackOrbitPlayer(item);
        }
    }
    
    void SpawnRocket(Vector3 pos) {
        var inst = Instantiate(rocketPrefab) as GameObject;
        inst.transform.position = pos;
        // Launched rockets are enemy missiles that fly at the planet with a large 650 explosion
        // range. Each is kept in rockets so FixedUpdate can pick a camera target, and it is
        // registered with GameBehaviour.
        inst.layer = 8;
        var rocket = inst.AddComponent<HugeMissile>();
        rocket.speed = 30;
        rocket.agility = 0.3f;
        
        rocket.Stuff = Database.Instance.GetObjectByType(ActiveObjectsEnum.Missile);
        rocket.Armor = rocket.Stuff.MaxArmor;
        rocket.MaxArmor = rocket.Stuff.MaxArmor;
        rocket.ExplosionRange = 650;
        rocket.Team = ShipTeamEnum.Enemy;
        rocket.MoveTo(planet.transform.position);
        rockets.Add(rocket);
        GameBehaviour.Instance.AddObject(rocket);
    }
    
    protected override void FixedUpdate() {
        if (player == null || player.gameObject == null) {
            Stop();
            GameBehaviour.Instance.EndGame(false);
            return;
        }
        player.Orbit(GameBehaviour.Instance.markers[0].transform.position, 20);
        // A rocket at zero armor is dropped so that the next live rocket in launch order becomes
        // the camera target.
        if (currentRocket != null && currentRocket.Armor == 0) {
            currentRocket = null;
        }
        if (currentRocket == null) {
            Controls.instance.LookTarget = null;
            currentRocket = rockets.FirstOrDefault(o => o.Armor > 0);
            if (currentRocket != null) {
                Controls.instance.LookTarget = currentRocket.transform;
            }
        }
    }
    
    HugeMissile currentRocket;
    
    IEnumerator GameScript() {
        // Waits for the mobs placed in the scene to be destroyed before the turrets are registered
        // and the rocket waves begin.
        while (mobs.Any(o => o != null) == true) {
            yield return new WaitForSeconds(0.5f);
        }
        yield return new WaitForSeconds(3.0f);
        foreach (Turret t in turrets) {
            GameBehaviour.Instance.AddObject(t);
        }
        yield return new WaitForSeconds(3.0f);
        
        while (turrets.Any(o => o != null) == true) {
            foreach (Turret turret in turrets) {
                // Each pass takes at least 20 seconds (5 s plus 15 s), so nextLaunch has always
                // expired when the next pass starts. The first live turret then fires and the rest
                // are skipped. For example, a launch at t=40 sets nextLaunch to 55, and the next
                // pass begins at or after t=60.
                if (turret != null && nextLaunch < Time.timeSinceLevelLoad) {
                    // The random unit offset places the rocket one unit away from the turret's
                    // centre.
                    SpawnRocket(turret.transform.position + UnityEngine.Random.onUnitSphere);
                    nextLaunch = Time.timeSinceLevelLoad + 15;
                }
            }
            yield return new WaitForSeconds(5.0f);

            //spawn and wait for mobs
            Mob[] mm = new Mob[] {
                AddNewMob(true, new int[] { 2, 3, 9 }),
                AddNewMob(true, new int[] { 2, 3, 9 }),
                AddNewMob(true, new int[] { 2, 3, 9 }),
                AddNewMob(true, new int[] { 4, 5, 10 }),
                AddNewMob(true, new int[] { 4, 5, 10 })
            };
            
            while (mm.Any(m => m != null) == true) {
                yield return new WaitForSeconds(1.0f);
            }
            // Checked after the wave so that losing the last turret during a fight ends the level
            // without the extra 15-second pause.
            if (turrets.All(o => o == null)) {
                break;
            } 
            yield return new WaitForSeconds(15.0f);
        }
        yield return new WaitForSeconds(3.0f);
        GameBehaviour.Instance.EndGame(true);
    }
}
