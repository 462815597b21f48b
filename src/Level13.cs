/*
 * Runs a level in which the player travels the marker route in order, with a dormant beacon turret
 * placed at each mob-spawn marker. A turret activates when the player comes within 15 units of it.
 * FixedUpdate moves the player, makes turrets and mobs attack, and sets markerReached. GameScript
 * reacts to that flag, spawns a wave at spawn markers, and advances currentMarkerIndex. The level
 * is won after the last marker is passed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Level13 : LevelClass {    
    List<Turret> turrets;
    
    protected override void Start() {
        base.Start();
        
        GameObject beaconPrefab = Resources.Load("_Bundle/LevelsBundle/Models/ActiveObjects/Turret/BeaconTurretPrefab", typeof(GameObject)) as GameObject;
        
        turrets = new List<Turret>();
        
        foreach (var marker in GameBehaviour.Instance.markers) {
            if (marker.type != MovingMarker.MarkerType.MobSpawn) continue;
            var eyeball = Instantiate(beaconPrefab) as GameObject;
            eyeball.transform.position = marker.transform.position;
            var turret = eyeball.GetComponent<Turret>();
            // The turrets are very tough (18000 armor) and start on the None team, so they stay
            // passive until the player comes near.
            turret.StaticArmor = 18000;
            turret.StaticDamage = 100;
            turret.Team = ShipTeamEnum.None;
            turrets.Add(turret);
        }
        StartCoroutine(GameScript());
    }
    
    protected override void FixedUpdate() {
        if (player == null || player.gameObject == null) {
            Stop();
            GameBehaviour.Instance.EndGame(false);
            return;
        }
        foreach (var t in turrets) {
            if (t != null && Vector3.Distance(t.transform.position, player.transform.position) < 15) {
                // On first contact the turret is switched to the enemy team and registered with
                // GameBehaviour, once only, since its team is no longer None afterward.
                if (t.Team == ShipTeamEnum.None) {
                    t.Team = ShipTeamEnum.Enemy;
                    GameBehaviour.Instance.AddObject(t);
                }
                t.SetColor(Color.red);
                // The small random offset spreads each shot slightly around the player.
                t.Attack(player, UnityEngine.Random.insideUnitSphere * 0.1f);
            }
        }
        foreach (Mob item in mobs) {
            AttackOrbitPlayer(item);
        }
        // Once the index passes the last marker, the route is done and GameScript exits its loop.
        if (GameBehaviour.Instance.markers.Length <= currentMarkerIndex) {
            endMarkersReached = true;
            return;
        }
        if (Vector3.Distance(player.transform.position, GameBehaviour.Instance.markers[currentMarkerIndex].transform.position) < 10) {
            markerReached = true;
        }
        else {
            markerReached = false;
            player.MoveTo(GameBehaviour.Instance.markers[currentMarkerIndex].transform.position);
        }
        if (markerReached) {
            player.Orbit(GameBehaviour.Instance.markers[currentMarkerIndex].transform.position);
        }
    }
    
    IEnumerator GameScript() {
        // Polls once per second. Only this coroutine advances currentMarkerIndex; FixedUpdate
        // recalculates markerReached on every physics step.
        while (endMarkersReached == false) {
            if (markerReached) {
                if (GetCurrentMarker().type == MovingMarker.MarkerType.MobSpawn) {
                    AddNewMob(true, new int[] { 2, 3, 9 });
                    AddNewMob(true, new int[] { 2, 3, 9 });
                    AddNewMob(true, new int[] { 2, 3, 9 });
                    AddNewMob(true, new int[] { 4, 5, 10 });
                    AddNewMob(true, new int[] { 4, 5, 10 });
                    // Keeps the player orbiting the spawn marker until all five mobs are
                    // destroyed. The list is then emptied so that later waits consider only new
                    // mobs.
                    while (mobs.Any(o => o != null) == true) {
                        player.Orbit(GetCurrentMarker().transform.position);
                        yield return new WaitForSeconds(0.2f);
                    }
                    mobs.Clear();
                }
                currentMarkerIndex++;
                markerReached = false;
            }
            yield return new WaitForSeconds(1f);
        }
        yield return new WaitForSeconds(3.0f);
        GameBehaviour.Instance.EndGame(true);
    }
}
