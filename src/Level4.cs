/*
 * Scripts a fight followed by a cutscene. There are two rounds, each a pair of mobs from
 * AddNewMob(8, …) followed by one from AddNewMob(9, …), and then a run to marker 2. After that,
 * with the GUI off, an explosion and a damaged model attached to the player play out before the
 * player is warped to marker 4 and the level is won.
 */
using UnityEngine;
using System.Collections;

public class Level4 : LevelClass {

	private GameObject explosion;
	private GameObject damaged;

	protected override void Start () {
	
		base.Start ();
	
		player.SelectWeapon(0);

		StartCoroutine(GameScript());

		// These loads come after StartCoroutine, yet they are ready in time: GameScript runs only
		// up to its first three-second wait before control returns here.
		explosion = Resources.Load("_Bundle/LevelsBundle/Models/Explosions/ExplosionRocketPrefab", typeof(GameObject)) as GameObject;
		damaged = Resources.Load("_Bundle/LevelsBundle/Models/Explosions/damagedTristuraPrefab") as GameObject;
	}

	private IEnumerator GameScript() {

		currentMarkerIndex = 1;

		yield return new WaitForSeconds (3.0f);

		float mobDamage = 0.8f;
		for (int i=0; i<2; i++) {
			Mob mob1 = AddNewMob (8, true, mobDamage);
			Mob mob2 = AddNewMob (8, true, mobDamage);
			// Each stage waits until its mobs are destroyed before the next spawn, re-issuing
			// AttackOrbitPlayer every frame.
			while (mob1 != null || mob2 != null) {
				AttackOrbitPlayer (mob1);
				AttackOrbitPlayer (mob2);
				yield return new WaitForSeconds (Time.deltaTime);
			}
			yield return new WaitForSeconds(3.0f);
			Mob mob3 = AddNewMob (9, true, mobDamage);
			while (mob3 != null) {
				AttackOrbitPlayer (mob3);
				yield return new WaitForSeconds (Time.deltaTime);
			}
			yield return new WaitForSeconds(3.0f);
		}

		currentMarkerIndex = 2;

		// Clears any earlier flag, so only arriving at marker 2 itself ends the wait.
		markerReached = false;
		while (! markerReached) {
			yield return new WaitForSeconds(Time.deltaTime);
		}

		currentMarkerIndex = 3;

		markerReached = false;

		Controls.instance.GUIEnabled(false);

		yield return new WaitForSeconds(2.0f);

		GameObject expl = (GameObject)Instantiate(explosion);
		expl.transform.position = player.transform.position;

		Destroy (expl, 5.0f);

		GameObject sm = (GameObject)Instantiate (damaged);
		sm.transform.parent = player.transform;
		sm.transform.localPosition = Vector3.zero;
		sm.transform.localRotation = Quaternion.identity;

		cinematicEffect = true;

		yield return new WaitForSeconds (1.0f);

		needBlack = true;

		yield return new WaitForSeconds (5.0f);

		currentMarkerIndex = 4;
		// Zero speed holds the player in place at marker 4 during the final waits.
		player.speed = 0.0f;
		player.WarpTo(GameBehaviour.Instance.markers[currentMarkerIndex].transform.position);

		yield return new WaitForSeconds (3.0f);
		needBlack = false;
		yield return new WaitForSeconds (3.0f);
		GameBehaviour.Instance.EndGame(true);
	}

}
