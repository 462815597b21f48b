/*
 * Runs a three-round mission against barges. Each round spawns an enemy-team industrial barge at
 * marker 1, 2 or 3, sends it towards marker 0, and warps the player and a mob pack in beside it.
 * The round lasts until both barge and pack are gone. FixedUpdate steers the pack while GameScript
 * sequences the rounds, and both use the mobs list and the Time.timeScale that GameScript lowers
 * when a barge dies. Losing the player calls EndGame(false); finishing all three rounds calls
 * EndGame(true).
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class Level15 : LevelClass {

	private Vector3 prewPos;
	private IndustrialShip bar1;
	/// <summary>
	/// Set true at each round start, so the slow-motion shield prompt below fires only once per
	/// destroyed barge.
	/// </summary>
	private bool notShieldedYet = false;

	protected override void Start() {

		base.Start();

		player.ShieldUltimateStatus = UltimateStatusEnum.Disabled;

		StartCoroutine(GameScript());
	}

	protected override void FixedUpdate() {
		if (player == null || player.gameObject == null) {
			Stop();
			// Restores normal speed, since GameScript may have left time at 0.2 when the player
			// was lost.
			Time.timeScale = 1.0f;
			GameBehaviour.Instance.EndGame(false);
			return;
		}
		foreach (Mob m in mobs) {
			if (m == null) {
				continue;
			}
			// Mobs engage only a player within 50 units who is not warping; otherwise they circle
			// their approach target at radius 10.
			if (! player.IsInWarp && Vector3.Distance(m.transform.position, player.transform.position) < 50.0f) {
				AttackOrbitPlayer(m);
			} else {
				if (m.ApproachTarget != null) {
					m.Orbit (m.ApproachTarget.transform.position, 10.0f);
				}
			}
		}
	}

	private IndustrialShip AddBarge(int index) {
		GameObject br = (GameObject)Instantiate(Resources.Load("_Bundle/LevelsBundle/Models/ActiveObjects/industrialShipPrefab"));
		br.transform.position = GameBehaviour.Instance.markers[index].transform.position;
		br.transform.LookAt(Vector3.zero);
		br.layer = 8;

		IndustrialShip bar = br.AddComponent<IndustrialShip>();
		bar.Stuff = Database.Instance.GetObjectByType(ActiveObjectsEnum.Industrial);
		bar.MaxArmor = bar.Stuff.MaxArmor;
		bar.Armor = bar.MaxArmor;
		bar.MaxShield = bar.Stuff.MaxShield;
		bar.Shield = bar.MaxShield;
		bar.LerpArmor = bar.Armor;
		bar.LerpShield = bar.Shield;
		bar.Team = ShipTeamEnum.Enemy;
		bar.speed = 0.3f;

		bar.MoveTo (GameBehaviour.Instance.markers[0].transform.position);

		return bar;
	}

	private IEnumerator GameScript() {

		yield return new WaitForSeconds(1.0f);

		for (int i=1; i<4; i++) {

			currentMarkerIndex = i;

			notShieldedYet = true;

			bar1 = AddBarge(i);
			GameBehaviour.Instance.AddObject(bar1);
			player.WarpTo(GameBehaviour.Instance.markers[i].transform.position + Vector3.back * 30.0f + Random.insideUnitSphere * 5.0f);

			List<Mob> mm = GetMobsPack(4, bar1.transform.position + Vector3.right * 100.0f, new int[] {4, 5, 10});
			foreach (Mob m in mm) {
				m.ApproachTarget = bar1.transform;
				m.WarpTo(bar1.transform.position + Random.onUnitSphere * m.Stuff.ShipSize * 5.0f);
				yield return new WaitForSeconds(0.3f);
			}


			// Unity's overloaded null makes destroyed mobs and a destroyed barge compare equal to
			// null. prewPos keeps the barge's last position, so the player keeps orbiting that
			// spot after it is gone.
			while (mobs.Any (o => o != null) || bar1 != null) {

				if (bar1 != null) {
					prewPos = bar1.transform.position;
				}
				player.Orbit (prewPos);

				if (bar1 == null || bar1.exploded) {
					if (notShieldedYet) {
						// WaitForSeconds is scaled, so at 0.2 each 0.2-second wait in this loop
						// lasts one real second until the shield ultimate is activated.
						Time.timeScale = 0.2f;
						player.ShieldUltimateStatus = UltimateStatusEnum.Ready;
						player.EMPUltimateStatus = UltimateStatusEnum.Disabled;
						Controls.instance.BlinkUlt(true);
						notShieldedYet = false;
					}
					else if (player.ShieldUltimateStatus == UltimateStatusEnum.Activated) {
						Time.timeScale = 1.0f;
						if (player.EMPUltimateStatus == UltimateStatusEnum.Disabled) {
							player.EMPUltimateStatus = UltimateStatusEnum.Ready;
						}
						Controls.instance.BlinkUlt(false);
					}
				}
				yield return new WaitForSeconds(0.2f);
			}
			mobs.Clear();
			yield return new WaitForSeconds(5.0f);
		}
		yield return new WaitForSeconds(3.0f);
		GameBehaviour.Instance.EndGame(true);
	}

}
