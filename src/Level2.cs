/*
 * Spawns four groups of mobs two seconds apart. The mobs circle the current marker and turn on the
 * player only after losing shield or armor. The level calls EndGame(true) three seconds after all
 * of them are gone.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class Level2 : LevelClass {

	protected override void Start () {
	
		base.Start ();
	
		StartCoroutine(GameScript());

		player.DamageMod(0.5f);
	}

	protected override void Update() {

		base.Update();

		if (markerReached) {
			currentMarkerIndex++;
			markerReached = false;
		}
		// While endMarkersReached is set, the index is forced back to 0 every frame, restarting
		// the marker route.
		if (endMarkersReached) {
			currentMarkerIndex = 0;
		}

		foreach (Mob m in mobs) {
			if (m == null) {
				continue;
			}
			// Any damage, to shield or armor, switches a mob from patrolling to attacking the
			// player.
			if (m.Shield < m.MaxShield || m.Armor < m.MaxArmor) {
				AttackOrbitPlayer (m);
			}
			else {
				m.Orbit (GetCurrentMarker ().transform.position);
			}
		}
	}
	
	private IEnumerator GameScript() {
		yield return new WaitForSeconds(2.0f);
		AddNewMob(8, true, 3.0f);
		yield return new WaitForSeconds(2.0f);
		AddNewMob(8, true, 3.0f);
		yield return new WaitForSeconds(2.0f);
		AddNewMob(8, true, 3.0f);
		yield return new WaitForSeconds(2.0f);
		AddNewMob(8, true, 3.0f);

		while (mobs.Any(m => (m != null))) {
			yield return new WaitForSeconds(1.0f);
		}

		yield return new WaitForSeconds(3.0f);
		GameBehaviour.Instance.EndGame(true);
	}

}
