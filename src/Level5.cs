/*
 * Runs a station-defence level in which twenty mobs in total warp in around a damaged station.
 * Undamaged mobs attack drone anchor points and circle the station at radius 40, and they switch
 * to the player once hurt. GameScript controls spawning and the win, while GameTick steers the
 * mobs on a frame-rate-based interval; both read the mobs list, which GameScript also prunes.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class Level5 : LevelClass {

	private List<Transform> drones;
	private Transform station;

	protected override void Start () {

		base.Start ();

		station = GameObject.Find ("damaged_station").transform;

		drones = new List<Transform> ();
		foreach (Transform t in GameObject.Find("Drones").transform) {
			GameObject d = (GameObject)Instantiate(Resources.Load("_Bundle/LevelsBundle/Models/Celestials/Prefabs/RepairDronePrefab"));
			d.transform.parent = t;
			d.transform.localPosition = Vector3.zero;
			d.transform.localRotation = Quaternion.identity;
			d.transform.localScale = Vector3.one;
			// The list holds the anchor transforms under Drones, each now carrying a drone
			// instance, not the instances themselves.
			drones.Add (t);
		}

		mobs = new List<Mob> ();

		StartCoroutine (GameScript ());
		StartCoroutine (GameTick ());
	}

	protected override void Update ()
	{	
		base.Update();
		
		if (markerReached) {
			currentMarkerIndex++;
			markerReached = false;
		}
		if (endMarkersReached) {
			currentMarkerIndex = 0;
			markerReached = false;
		}
	}

	private IEnumerator GameTick() {
		while (GameBehaviour.Instance.GameStatus == GameBehaviour.GameStatusEnum.Play) {
			// With the 1.0 floor the interval is at most one second, and 60 fps gives 1/30 s. A
			// wait follows every mob, so a pass over N mobs takes N+1 intervals.
			float waitTime = 1.0f / Mathf.Clamp (FPS.fpsRate - 30.0f, 1.0f, 100.0f);
			foreach (Mob m in mobs.ToArray()) {
				if (m == null) {
					continue;
				}
				if (m.Shield < m.MaxShield || m.Armor < m.MaxArmor) {
					AttackOrbitPlayer (m);
				} else {
					m.Attack (drones [Random.Range (0, drones.Count)], Vector3.zero);
					m.Orbit (station.position, 40.0f);
				}
				yield return new WaitForSeconds (waitTime);
			}
			yield return new WaitForSeconds (waitTime);
		}
	}

	private IEnumerator GameScript() {

		for (int i=0; i<10; i++) {
			Mob mob = AddNewMob(0, false, 1.0f);
			mob.WarpTo(station.position + Random.onUnitSphere * 40.0f);
			mobs.Add(mob);
			yield return new WaitForSeconds(3.0f);
		}

		for (int i=0; i<10; i++) {
			// Allows at most nine entries after each spawn; destroyed mobs are pruned once a
			// second so the count can fall.
			while (mobs.Count > 8) {
				mobs = mobs.Where(o => o != null).ToList();
				yield return new WaitForSeconds(1.0f);
			}
			Mob mob = AddNewMob(0, false, 1.0f);
			mob.WarpTo(station.position + Random.onUnitSphere * 40.0f);
			mobs.Add(mob);
		}

		while (mobs.Any(o => o != null)) {
			yield return new WaitForSeconds(1.0f);
		}

		yield return new WaitForSeconds(2.0f);
		GameBehaviour.Instance.EndGame (true);
	}

}
