/*
 * Runs a level of repeated rounds in which the player fights mob waves and then gets a short
 * window to shoot the shield generators of a station. When all generators are down, a scripted
 * sequence sends missiles from the planet into the station. FixedUpdate advances the marker route,
 * has mobs attack the player, and pulses the shield when the number of live generators changes.
 * GameScript runs the rounds and the final sequence, and it sets cinematicEffect to stop all
 * FixedUpdate logic while that sequence plays. The generators are registered with GameBehaviour
 * only during each shooting window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Level12 : LevelClass {
    List<Beacon> generators;
    GameObject rocketPrefab;
    GameObject station;
    GameObject planet;
    GameObject shield;
    int prevGenCount;
    
    protected override void Start() {
        base.Start();
        
        rocketPrefab = Resources.Load("_Bundle/LevelsBundle/Models/ActiveObjects/simple_bomb/planetBombPrefab", typeof(GameObject)) as GameObject;
        station = GameObject.Find("death_star");
        planet = GameObject.Find("RandomPlanet");
        shield = GameObject.Find("PowerShieldRedPrefab");
        // The shield begins half visible. WowWowShield returns it to 0.5 after each pulse.
        shield.renderer.material.SetFloat("_fade_float", 0.5f);
        
        generators = new List<Beacon>();
        foreach (Transform transform in GameObject.Find("generators").transform) {
            Beacon comp = transform.GetComponent<Beacon>();
            // Every generator is set to 1000 armor, whatever its prefab holds.
            comp.Armor = 1000;
            comp.MaxArmor = 1000;
            comp.LerpArmor = 1000;
            generators.Add(comp);
        }
        
        // This point lies on the line from the planet's centre toward the station, the planet's y
        // scale away from the centre. The final missiles spawn at the same point.
        var g = planet.transform.position + (station.transform.position - planet.transform.position).normalized * planet.transform.localScale.y;
        Debug.DrawLine(planet.transform.position, g, Color.blue, 30);
        // The route begins at marker 1. Once the end is reached, FixedUpdate wraps the index back
        // to 0.
        currentMarkerIndex = 1;
        
        StartCoroutine(GameScript());
    }

    protected override void FixedUpdate() {
        // During the final sequence, marker movement, mob attacks and the shield check are all
        // skipped.
        if (cinematicEffect) return;
        base.FixedUpdate();
        
        if (markerReached) {
            currentMarkerIndex++;
            markerReached = false;
        }
        
        if (endMarkersReached == true) {
            markerReached = false;
            endMarkersReached = false;
            currentMarkerIndex = 0;
        }
        
        foreach (Mob item in mobs) {
            AttackOrbitPlayer(item);
        }
        
        // prevGenCount starts at 0, so the first tick with live generators also plays a pulse. A
        // count of 0 plays the fade-out version instead.
        var count = generators.Count(o => o != null);
        if (count != prevGenCount) {
            prevGenCount = count;
            StartCoroutine(WowWowShield(count == 0));
        }
    }
    
    IEnumerator WowWowShield(bool last) {
        float duration = 2f;
        float endTime = Time.timeSinceLevelLoad + duration;
        if (last) {
            while (Time.timeSinceLevelLoad < endTime) {
                // delta runs from 1 down to 0 over the 2 seconds, so the fade value rises from 0
                // toward 1 before being set to 0 at the end.
                float delta = (endTime - Time.timeSinceLevelLoad) / duration;
                shield.renderer.material.SetFloat("_fade_float", 1 - delta);
                yield return new WaitForSeconds (Time.deltaTime);
            }
            shield.renderer.material.SetFloat("_fade_float", 0);
        }
        else {
            while (Time.timeSinceLevelLoad < endTime) {
                float delta = (endTime - Time.timeSinceLevelLoad) / duration;
                // This is one full sine cycle over 2 seconds. With delta 1, 0.75, 0.5, 0.25 and 0,
                // the values are about 0.5, 1, 0.5, 0 and 0.5.
                delta = -Mathf.Sin(delta * 6.28f) * 0.5f + 0.5f;
                shield.renderer.material.SetFloat("_fade_float", delta);
                yield return new WaitForSeconds (Time.deltaTime);
            }
            shield.renderer.material.SetFloat("_fade_float", 0.5f);
        }
    }
    
    /// <summary>
    /// Returns the transform of the nearest live generator, or null when none are left.
    /// </summary>
    Transform GetClosestGenerator() {
        return generators
        .Where(o => o != null)
        .OrderBy(o => Vector3.Distance(o.transform.position, player.transform.position))
        .Select(o => o.transform).FirstOrDefault();
    }
    
    IEnumerator GameScript() {
        yield return new WaitForSeconds(1f);
        int counter = 0;
        while (generators.Any(o => o != null)) {
            foreach (Beacon b in generators) {
                if (b != null) {
                    // Unregistered during the mob phase and registered again only for the shooting
                    // window below.
                    GameBehaviour.Instance.RemoveObject(b);
                }
            }
            
            player.Weapons[0].Disabled = false;
            player.Weapons[1].Disabled = false;
            player.Weapons[2].Disabled = true;
            Controls.instance.LookTarget = null;
            player.SelectWeapon(0);
            
            // The number of light mobs drops by one each round: 8 in round 0, 6 in round 2, and
            // never fewer than 1 from round 7 on.
            for (int i = 0; i < Mathf.Clamp(8 - counter, 1, 8); ++i) {
                AddNewMob(true, new int[] { 0,1,8 });
            }
            yield return new WaitForSeconds(5f);
            
            
            // The medium mobs appear only in the first six rounds, four of them 7 s apart. The
            // heavy mobs below appear only in the first three rounds.
            if (counter < 6) {
                for (int i = 0; i < 4; ++i) {
                    AddNewMob(true, new int[] { 2,3,9 });
                    yield return new WaitForSeconds(7f);
                }
            }
            yield return new WaitForSeconds(5f);
            
            if (counter < 3) {
                for (int i = 0; i < 2; ++i) {
                    AddNewMob(true, new int[] { 4,5,10 });
                    yield return new WaitForSeconds(13f);
                }
            }
            
            while (mobs.Any(o => o != null) == true) {
                yield return new WaitForSeconds(1f);
            }
            mobs.Clear();
            
            if (generators.Any(o => o != null)) {
                foreach (Beacon b in generators) {
                    if (b != null) {
                        GameBehaviour.Instance.AddObject(b);
                    }
                }
                // In the shooting window only weapon 2 is usable, and the camera is aimed at the
                // nearest generator.
                Controls.instance.LookTarget = GetClosestGenerator();
                player.Weapons[0].Disabled = true;
                player.Weapons[1].Disabled = true;
                player.Weapons[2].Disabled = false;
                player.SelectWeapon(2);
                // The window lasts 10 seconds. It is polled every 0.2 s and closes early once
                // every generator is destroyed.
                float endTime = Time.timeSinceLevelLoad + 10;
                while (Time.timeSinceLevelLoad < endTime) {
                    yield return new WaitForSeconds(0.2f);
                    if (generators.All(o => o == null)) {
                    break;
                }
                }
            }
            counter++;
        }        
        // и тут наступает кошмарный кошмар
        cinematicEffect = true;
        player.speed *= 3;
        Controls.instance.GUIEnabled(false);
        // Sends the player along the line from the station through the player, to 100 times the
        // current offset, which carries it well away from the station.
        player.MoveTo(station.transform.position + (player.transform.position - station.transform.position) * 100);
        shield.renderer.material.SetFloat("_fade_float", 0);
        var spawnPos = planet.transform.position + (station.transform.position - planet.transform.position).normalized * planet.transform.localScale.y;
        var missiles = new List<HugeMissile>();
        // Eleven missiles are launched, the first at once and the rest 0.2 s apart. The camera
        // follows the first one.
        missiles.Add(SpawnRocket(spawnPos));
        Controls.instance.LookTarget = missiles[0].transform;
        for (int i = 0; i < 10; ++i) {
            missiles.Add(SpawnRocket(spawnPos));
            yield return new WaitForSeconds(0.2f);
        }
        while (missiles.Any(o => o != null) == true) {
            // The station is destroyed when the first missile is gone.
            if (missiles[0] == null && station != null) {
                Destroy(station.gameObject);
            }
            foreach (var m in missiles) {
                if (m == null || station == null) continue;
                // A dot product above 0.5 means the missile is flying within about 60 degrees of
                // straight away from the station, so it is treated as having passed through and is
                // destroyed.
                if (Vector3.Dot(m.transform.forward, (m.transform.position - station.transform.position).normalized) > 0.5f) {
                    m.Die();
                }
            }
            yield return new WaitForSeconds(0.2f);
        }
        yield return new WaitForSeconds(3.0f);
        GameBehaviour.Instance.EndGame(true);
    }
    
    /// <summary>
    /// Unlike the missiles in the level with turrets, these are not registered with GameBehaviour.
    /// They turn sharply (agility 1.3), explode in a small range of 5, and aim at a random point
    /// within 20 units of the station.
    /// </summary>
    HugeMissile SpawnRocket(Vector3 pos) {
        var inst = Instantiate(rocketPrefab) as GameObject;
        inst.transform.position = pos;
        inst.layer = 8;
        var rocket = inst.AddComponent<HugeMissile>();
        rocket.speed = 30;
        rocket.agility = 1.3f;
        
        rocket.Stuff = Database.Instance.GetObjectByType(ActiveObjectsEnum.Missile);
        rocket.Armor = rocket.Stuff.MaxArmor;
        rocket.MaxArmor = rocket.Stuff.MaxArmor;
        rocket.ExplosionRange = 5;
        rocket.Team = ShipTeamEnum.Enemy;
        rocket.MoveTo(station.transform.position + UnityEngine.Random.insideUnitSphere * 20);
        return rocket;
    }
}
