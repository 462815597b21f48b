/*
 * Runs a level in which the player travels the marker route and stops at each mob-spawn marker,
 * where a beacon is placed. At that beacon, an EMP effect starts, fifteen mobs warp in around the
 * player, and after they are cleared the beacon is destroyed. FixedUpdate moves the player along
 * the route, sets markerReached and endMarkersReached, and makes mobs attack. GameScript reacts to
 * those flags, runs each encounter, and advances currentMarkerIndex. The level is won after the
 * last marker.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Level14 : LevelClass {
    GameObject empShock;
    
    protected override void Start() {
        base.Start();
        
        GameObject beaconPrefab = Resources.Load("_Bundle/LevelsBundle/Models/ActiveObjects/Beacon/BeaconPrefab") as GameObject;
        empShock = Resources.Load("_Bundle/ShipsBundle/ultimateEMP/UberBombDamagePrefab", typeof(GameObject)) as GameObject;
        
        foreach (var marker in GameBehaviour.Instance.markers) {
            if (marker.type != MovingMarker.MarkerType.MobSpawn) continue;
            var compound = Instantiate(beaconPrefab) as GameObject;
            // Each beacon is parented to its marker, so GameScript can find it later among the
            // marker's children.
            compound.transform.parent = marker.transform;
            compound.transform.localPosition = Vector3.zero;
        }
        StartCoroutine(GameScript());
    }

    protected override void FixedUpdate() {
        if (player == null || player.gameObject == null) {
            Stop();
            GameBehaviour.Instance.EndGame(false);
            return;
        }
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
        foreach (Mob item in mobs) {
            AttackOrbitPlayer(item);
        }
    }
    
    IEnumerator GameScript() {
        while (endMarkersReached == false) {
            if (markerReached) {
                if (GetCurrentMarker().type == MovingMarker.MarkerType.MobSpawn) {
                    // Relies on the beacon prefab containing a Turret somewhere in its hierarchy.
                    var currentBeacon = GetCurrentMarker().GetComponentInChildren<Turret>();
                    var inst = Instantiate(empShock) as GameObject;
                    // The EMP effect is set to loop and parented to the beacon, so it plays until
                    // the beacon dies.
                    inst.particleSystem.loop = true;
                    inst.transform.parent = currentBeacon.transform;
                    inst.transform.localPosition = Vector3.zero;
                    currentBeacon.SetColor(Color.red);
                    yield return new WaitForSeconds(3f);
                    for(int i=0;i<10;++i) {
                        var m = AddNewMob(false, new int[] { 0,1,8 });
                        // Each mob is placed 100 units to the side and then warped to within 5
                        // units of the marker, so it appears to arrive by warp. Ten light mobs and
                        // then five heavy ones arrive 0.3 s apart.
                        m.transform.position = GetCurrentMarker().transform.position + Vector3.right * 100;
                        m.WarpTo(GetCurrentMarker().transform.position + UnityEngine.Random.insideUnitSphere * 5);
                        yield return new WaitForSeconds(0.3f);
                    }
                    for(int i=0;i<5;++i) {
                        var m = AddNewMob(false, new int[] { 4,5,10 });
                        m.transform.position = GetCurrentMarker().transform.position + Vector3.right * 100;
                        m.WarpTo(GetCurrentMarker().transform.position + UnityEngine.Random.insideUnitSphere * 5);
                        yield return new WaitForSeconds(0.3f);
                    }
                    while (mobs.Any(o => o != null) == true) {
                        player.Orbit(GetCurrentMarker().transform.position);
                        yield return new WaitForSeconds(0.2f);
                    }
                    mobs.Clear();
                    // After the wave the camera turns to the beacon for 2 seconds before it is
                    // destroyed. The route then moves to the next marker.
                    Controls.instance.LookTarget = currentBeacon.transform;
                    yield return new WaitForSeconds(2f);
                    currentBeacon.Die();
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
