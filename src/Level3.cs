/*
 * Runs a two-phase level. First the player, limited to weapon slot 2, faces a scene turret that
 * attacks on every loop iteration until it is destroyed. Then slots 0 and 1 are restored and three
 * mobs are spawned and set on the player; once none remain, the level is won.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class Level3 : LevelClass {

	private Turret turret;
	
	protected override void Start () {
		
		base.Start ();

		player.Weapons[0].Disabled = true;
		player.Weapons[1].Disabled = true;
		player.SelectWeapon(2);

		turret = GameObject.Find("TurretPrefab").transform.GetComponent<Turret>();
		turret.Team = ShipTeamEnum.Enemy;
		GameBehaviour.Instance.AddObject(turret);
	
		StartCoroutine(GameScript());
	}
	
	private IEnumerator GameScript() {

		currentMarkerIndex = 1;

		yield return new WaitForSeconds(3.0f);

		// Unity's overloaded null turns this false once the turret object is destroyed, which ends
		// phase one.
		while (turret != null) {
			turret.Attack(player, Random.insideUnitSphere * 0.1f);
			yield return new WaitForSeconds(Time.deltaTime);
		}

		currentMarkerIndex = 2;

		yield return new WaitForSeconds (3.0f);

		player.Weapons[0].Disabled = false;
		player.Weapons[1].Disabled = false;
		player.SelectWeapon(0);

		AddNewMob(true, new int[1]{8});
		AddNewMob(true, new int[1]{8});
		AddNewMob(9, true, 0.3f);

		while (mobs.Any(m => m != null)) {
			foreach (Mob mob in mobs) {
				AttackOrbitPlayer(mob);
			}
			yield return new WaitForSeconds(0.2f);
		}

		yield return new WaitForSeconds(2.0f);
		
		GameBehaviour.Instance.EndGame(true);
	}
	
}
