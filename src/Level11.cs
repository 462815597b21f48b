/*
 * Runs a five-wave level in which the player orbits a marker with weapons locked while a warp gate
 * charges and fourteen mobs come through it. The player must then fire the EMP ultimate before
 * weapons and mob attacks are switched on. GameScript drives each wave and shares the enemyReady
 * flag with FixedUpdate. FixedUpdate keeps the player orbiting and lets mobs attack only while
 * that flag is set. The level is won after the fifth wave is cleared.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Level11 : LevelClass {
    WarpGateScript gate;
    
    protected override void Start() {
        base.Start();
        
        gate = GameObject.Find("SpaceGatePrefab").GetComponent<WarpGateScript>();
        StartCoroutine(GameScript());
        
        // Everything is locked at the start. GameScript's first yield comes before it touches
        // weapons, so these settings are in place by then.
        player.EMPUltimateStatus = UltimateStatusEnum.Disabled;
        player.Weapons[0].Disabled = true;
        player.Weapons[1].Disabled = true;
        player.Weapons[2].Disabled = true;
    }

    protected override void FixedUpdate() {
        if (player == null || player.gameObject == null) {
            Stop();
            GameBehaviour.Instance.EndGame(false);
            return;
        }
        player.Orbit(GameBehaviour.Instance.markers[1].transform.position, 20);
        if (enemyReady) {
            foreach (Mob item in mobs) {
                AttackOrbitPlayer(item);
            }
        }
    }
    
    /// <summary>
    /// False while a wave is arriving, so the new mobs do not attack until the player has used the
    /// EMP.
    /// </summary>
    bool enemyReady;
    
    IEnumerator GameScript() {
        yield return new WaitForSeconds(1f);
        for (int i = 0; i < 5; ++i) {
            enemyReady = false;
            player.Weapons[0].Disabled = true;
            player.Weapons[1].Disabled = true;
            player.Weapons[2].Disabled = true;
            // Points the camera at the gate marker while it charges.
            Controls.instance.LookTarget = GameBehaviour.Instance.markers[2].transform;
            float duration = 3f;
            float endTime = Time.timeSinceLevelLoad + duration;
            while (Time.timeSinceLevelLoad < endTime) {
                // Ramps the gate from 0 to 1 over the duration. With 1.5 s of 3 s left, diff = 1 -
                // 1.5/3 = 0.5.
                float diff = 1 - (endTime - Time.timeSinceLevelLoad) / duration;
                gate.SetValue(diff);
                // Waiting for one frame's delta time resumes the loop at about the next frame.
                yield return new WaitForSeconds (Time.deltaTime);
            }
            yield return new WaitForSeconds(1f);
            
            // Each wave holds 8 + 4 + 2 = 14 mobs, built at markers[3] and then warped in one at a
            // time.
            var mm = GetMobsPack(8, GameBehaviour.Instance.markers[3].transform.position, new int[] { 0,1,8 });
            mm.AddRange(GetMobsPack(4, GameBehaviour.Instance.markers[3].transform.position, new int[] { 2,3,9 }));
            mm.AddRange(GetMobsPack(2, GameBehaviour.Instance.markers[3].transform.position, new int[] { 4,5,10 }));
            yield return new WaitForSeconds(1f);
            
            foreach (Mob m in mm) {
                // Each mob appears within 2 units of the gate, then heads for a point 10 units
                // out. At 0.3 s apart, the 14 arrivals take about 4.2 s.
                m.WarpTo(GameBehaviour.Instance.markers[2].transform.position + UnityEngine.Random.insideUnitSphere * 2);
                m.MoveTo(GameBehaviour.Instance.markers[2].transform.position + UnityEngine.Random.onUnitSphere * 10);
                yield return new WaitForSeconds(0.3f);
            }
            gate.SetValue(0);
            Controls.instance.LookTarget = null;
            // The shield ultimate is disabled so the EMP is the only ultimate on offer while the
            // UI blinks it.
            player.ShieldUltimateStatus = UltimateStatusEnum.Disabled;
            player.EMPUltimateStatus = UltimateStatusEnum.Ready;
            Controls.instance.BlinkUlt(true);
            yield return new WaitForSeconds(2f);
            while (player.EMPUltimateStatus == UltimateStatusEnum.Ready) yield return new WaitForSeconds(0.1f);
            player.ShieldUltimateStatus = UltimateStatusEnum.Ready;
            Controls.instance.BlinkUlt(false);
            yield return new WaitForSeconds(3f);
            enemyReady = true;
            player.Weapons[0].Disabled = false;
            player.Weapons[1].Disabled = false;
            player.Weapons[2].Disabled = false;
            while (mobs.Any(o => o != null) == true) {
                yield return new WaitForSeconds(0.5f);
            }
            // Emptied so the next wave's checks and the mob attacks in FixedUpdate see only the
            // new mobs.
            mobs.Clear();
            yield return new WaitForSeconds(2f);
        }
        GameBehaviour.Instance.EndGame(true);
    }
}
