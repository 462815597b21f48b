/*
 * Scripts a marker-driven assault that ends with a station being destroyed. GameScript advances
 * markers as they are reached, spawning enemy packs at spawn markers and, at the bomb-deploy
 * marker, ally ships and a cinematic finale. GameTick runs alongside it, steering every mob on an
 * interval tied to the frame rate: enemies go for a nearby player, and allies go for the nearest
 * non-ally mob. Once the finale has started and no enemy remains, explosions grow at each child of
 * the explosions object, the station is destroyed and EndGame(true) is called.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class Level16 : LevelClass {

	private GameObject cloud;
	private GameObject station;
	private GameObject explosion;
	private List<Transform> explosionPlaces;

	protected override void Start() {

		base.Start();

		explosion = Resources.Load("_Bundle/LevelsBundle/Models/Explosions/MegaExplosivePrefab_1") as GameObject;

		explosionPlaces = new List<Transform>();

		foreach (Transform t in GameObject.Find("explosions").transform) {
			explosionPlaces.Add(t);
		}

		station = GameObject.Find ("enemy_staff");

		cloud = Resources.Load("_Bundle/LevelsBundle/Models/Explosions/StasisFieldPrefab") as GameObject;
		// Scales the loaded prefab asset itself, so every instance later created from cloud starts
		// at 40 times size.
		cloud.transform.localScale = Vector3.one * 40.0f;

		StartCoroutine(GameScript());
		StartCoroutine(GameTick());
	}

	private List<Mob> SpawnEnemy() {
		List<Mob> lm1 = GetMobsPack(6, Random.onUnitSphere * 100.0f, new int[] {4, 5, 10});
		// Two packs at separate random points 100 units from the origin, all steered towards the
		// marker that is current at spawn time.
		lm1.AddRange(GetMobsPack(3, Random.onUnitSphere * 100.0f, new int[] {6, 7, 11}));
		foreach (Mob m in lm1) {
			m.ApproachTarget = GetCurrentMarker().transform;
		}
		return lm1;
	}

	private List<Mob> SpawnAlly() {
		List<Mob> ma = GetMobsPack(10, station.transform.position + Random.onUnitSphere * 100.0f, new int[] {6, 7});
		foreach (Mob m in ma) {
			m.Team = ShipTeamEnum.Ally;
			m.ActualDPS = 10000.0f;
			// Near-zero speed keeps each ally close to where it warps in while it moves towards
			// the station.
			m.speed = 0.001f;
			m.FitWeapons (new Weapon[1]{new Weapon(WeaponTypeEnum.Laser){Cooldown = 0.5f}});
			m.MoveTo(station.transform.position);
			m.gameObject.name = "Ally";
		}
		return ma;
	}

	private IEnumerator GameTick() {
		while (GameBehaviour.Instance.GameStatus == GameBehaviour.GameStatusEnum.Play) {
			// The tick interval shrinks as the frame rate rises: 60 fps gives 1/30 ≈ 0.033 s, 30
			// fps or below clamps to 0.5 for a 2-second wait, and 130 fps or more gives 0.01 s.
			float waitTime = 1.0f / Mathf.Clamp (FPS.fpsRate - 30.0f, 0.5f, 100.0f);
			// Loops over a copy, so changes made to mobs during the pass do not disturb the
			// iteration.
			Mob[] mm = mobs.ToArray();
			for (int i=0; i<mm.Length; i++) {
				Mob m = mm[i];
				if (m == null) {
					continue;
				}
				if (player != null && m.Team == ShipTeamEnum.Enemy && Vector3.Distance(player.transform.position, m.transform.position) < 25.0f) {
					m.Attack (player, Random.insideUnitSphere * player.Stuff.ShipSize * 0.5f);
					if (m.ApproachTarget != null) {
						m.Orbit(m.ApproachTarget.position);
					}
				}
				if (m.Team == ShipTeamEnum.Ally) {
					// Picks the closest live mob of any other team; when none is left, allies fire
					// on the station instead.
					Mob mo = mobs.Where(o => (o != null && o.Team != ShipTeamEnum.Ally)).OrderBy( o => Vector3.Distance(o.transform.position, m.transform.position)).FirstOrDefault();
					if (mo != null) {
						m.Attack (mo, Random.insideUnitSphere * 0.1f);
					} else {
						if (station != null) {
							m.Attack(station.transform, Random.insideUnitSphere * 10.0f);
						}
					}
				}
			}
			yield return new WaitForSeconds(waitTime);
		}
	}

	private IEnumerator GameScript() {

		yield return new WaitForSeconds (1.0f);

		// markerReached is set outside this coroutine; each pass handles at most one reached
		// marker and then clears the flag.
		while (! endMarkersReached) {

			// grab marker
			if (markerReached) {

				// spawn mobs on marker
				if (GetCurrentMarker().type == MovingMarker.MarkerType.MobSpawn) {
					foreach (Mob m in SpawnEnemy()) {
						m.WarpTo (GetCurrentMarker ().transform.position + Random.onUnitSphere * 10.0f);
					}
					GameObject cl = (GameObject)Instantiate(cloud);
					cl.transform.position = player.transform.position;
					Destroy(cl, 30.0f);
				}

				// deploy bombs on marker
				if (GetCurrentMarker().type == MovingMarker.MarkerType.BombDeploy) {
					foreach (Mob m in SpawnAlly()) {
						m.WarpTo(station.transform.position + Random.onUnitSphere * 50.0f);
					}
					foreach (RocketScript rs in FindSceneObjectsOfType(typeof(RocketScript))) {
						rs.Detonate();
					}
					Controls.instance.GUIEnabled(false);
					cinematicEffect = true;
					Controls.instance.LookTarget = station.transform;
					player.speed = 2.0f;
					// Ends the marker loop after this pass, moving on to waiting for the remaining
					// enemies.
					endMarkersReached = true;
				}

				currentMarkerIndex += 1;

				// Both ultimates are re-armed at every reached marker. The checks below turn an
				// ultimate in Cooldown into Disabled, so each can be used once per marker.
				player.EMPUltimateStatus = UltimateStatusEnum.Ready;
				player.ShieldUltimateStatus = UltimateStatusEnum.Ready;

				markerReached = false;
			}

			if (player.EMPUltimateStatus == UltimateStatusEnum.Cooldown) {
				player.EMPUltimateStatus = UltimateStatusEnum.Disabled;
			}

			if (player.ShieldUltimateStatus == UltimateStatusEnum.Cooldown) {
				player.ShieldUltimateStatus = UltimateStatusEnum.Disabled;
			}

			yield return new WaitForSeconds (0.2f);
		}

		// Only enemy-team mobs count, so allies still alive do not hold up the finale.
		while (mobs.Any (o => o != null && o.Team == ShipTeamEnum.Enemy)) {
			yield return new WaitForSeconds (0.5f);
		}

		yield return new WaitForSeconds (3.0f);

		// Each explosion grows in its own coroutine, and they start 0.3 s apart so they overlap.
		foreach (Transform t in explosionPlaces) {
			GameObject expl = (GameObject)Instantiate(explosion);
			expl.transform.position = t.transform.position;
			StartCoroutine(ExplosionGrow(expl));
			yield return new WaitForSeconds(0.3f);
		}

		yield return new WaitForSeconds (3.0f);

		Destroy (station);
		
		yield return new WaitForSeconds(5.0f);
		
		GameBehaviour.Instance.EndGame (true);
	}

	private IEnumerator ExplosionGrow(GameObject expl) {

		Renderer[] rend = expl.GetComponentsInChildren<Renderer>();
		LensFlare lens = expl.GetComponentInChildren<LensFlare>();

		if (Options.Instance.Effects) {
			expl.AddComponent<AudioSource>();
			AudioClip[] clips = expl.GetComponent<SoundHolder>().AudioClips;
			expl.audio.PlayOneShot (clips[Random.Range(0, clips.Length)]);
		}

		lens.brightness = 0.0f;

		float duration = 6.0f;
		float endTime = Time.timeSinceLevelLoad + duration;

		Vector3 resultSize = Vector3.one * 300.0f;
		Vector3 startSize = Vector3.one;

		// diff falls from 1 to 0 over six seconds and perc = (1 - diff)^3. Halfway, diff 0.5 gives
		// perc 0.125 and a scale of about 38, so growth is slow at first and fast at the end. Lens
		// brightness follows sin(diff·3.14)·2.5, which is near zero at both ends and about 2.5 at
		// the midpoint.
		while (Time.timeSinceLevelLoad < endTime) {
			float diff = (endTime - Time.timeSinceLevelLoad) / duration;
			float perc = 1.0f - diff;
			perc = perc * perc * perc;
			lens.brightness = Mathf.Sin(diff * 3.14f) * 2.5f;
			expl.transform.localScale = Vector3.Lerp(startSize, resultSize, perc);
			foreach (Renderer r in rend) {
				r.material.SetFloat ("_active", diff);
			}
			// The explosion's current y scale serves as the radius within which the player
			// triggers a camera shake.
			if (Vector3.Distance(GameBehaviour.Instance.PlayerShip.transform.position, expl.transform.position) < expl.transform.localScale.y) {
				Controls.instance.Shake();
			}
			yield return new WaitForSeconds(Time.deltaTime);
		}

		Destroy (expl);
	}

}
