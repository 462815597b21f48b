/*
 * Runs a bomb-laying level: the base class moves the player through the markers and orbits each
 * one, while GameScript acts at each reached marker by dropping a bomb or spawning two five-mob
 * waves. Start turns every child of "explosions" into a HugeMissile and registers every turret
 * under "turrets" as a mob. When all markers are passed, the bombs and then the scene explosions
 * detonate, the remaining mobs die, the station is destroyed and the game is won.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Level8 : LevelClass
{
	List<HugeMissile> bombs;
	GameObject bombPrefab;
	List<HugeMissile> explosions;
	GameObject station;
	
	public Level8 () : base()
	{
	}

	protected override void Start ()
	{
		base.Start ();
		OrbitOnMarkers = true;
		bombPrefab = Resources.Load("_Bundle/LevelsBundle/Models/ActiveObjects/simple_bomb/simple_bomb", typeof(GameObject)) as GameObject;
		player.SelectWeapon(0);
		bombs = new List<HugeMissile>();
		mobs = new List<Mob>();
		explosions = new List<HugeMissile>();
		station = GameObject.Find("asteroid_factory");
		foreach(Transform t in GameObject.Find("explosions").transform)
		{
			explosions.Add(t.gameObject.AddComponent<HugeMissile>());
		}
		foreach(Transform t in GameObject.Find("turrets").transform)
		{
			Turret turret = t.GetComponent<Turret>();
			mobs.Add(turret);
			GameBehaviour.Instance.AddObject(turret);
		}
		StartCoroutine(GameScript());
	}

	protected override void Update ()
	{
		base.Update ();
		foreach(Mob mob in mobs)
		{
			AttackOrbitPlayer(mob);
		}
	}
	
	IEnumerator GameScript()
	{
		currentMarkerIndex = 1;
		AddNewMob(8, true);
		while (!endMarkersReached)
		{
			if (markerReached)
			{
				// interactions
				if (GameBehaviour.Instance.markers[currentMarkerIndex].type == MovingMarker.MarkerType.BombDeploy)
				{
					GameObject bomb = Instantiate(bombPrefab) as GameObject;
					bomb.transform.position = player.transform.position;
					bombs.Add(bomb.AddComponent<HugeMissile>());
				}
				if (GameBehaviour.Instance.markers[currentMarkerIndex].type == MovingMarker.MarkerType.MobSpawn)
				{
					for (int i = 0; i < 5; i++)
					{
						AddNewMob(8, true);
						// The gaps shrink from 8 s to 4 s within each wave.
						yield return new WaitForSeconds(5-i + 3);
					}
					for (int i = 0; i < 5; i++)
					{
						AddNewMob(9, true);
						yield return new WaitForSeconds(5-i + 3);
					}
					// Turrets stay in mobs for the whole level, so only non-turret mobs are waited
					// out.
					while (mobs.Any(m => m != null && !(m is Turret)))
					{
						yield return new WaitForSeconds(.5f);
					}
				}
				
				// Clearing markerReached lets the base FixedUpdate steer toward the next marker.
				markerReached = false;
				currentMarkerIndex++;
				// At the last marker index the player slows to speed 2 and the camera turns to the
				// first bomb, so at least one BombDeploy marker must come earlier or bombs[0]
				// fails.
				if (GameBehaviour.Instance.markers.Length-1 <= currentMarkerIndex)
				{
					player.speed = 2;
					Controls.instance.LookTarget = bombs[0].transform;
				}
			}
			// endMarkersReached is set by the base FixedUpdate once currentMarkerIndex passes the
			// last marker.
			yield return new WaitForSeconds(Time.deltaTime);
		}
		player.speed = 0;
		foreach(HugeMissile bomb in bombs)
		{
			bomb.Die();
			// Bombs detonate half a second apart, in the order they were dropped.
			yield return new WaitForSeconds(0.5f);
		}
		foreach(HugeMissile bomb in explosions)
		{
			bomb.Die();
		}
		yield return new WaitForSeconds(3);
		foreach(Mob m in mobs)
		{
			if (m == null)
				continue;
			m.Die();
		}
		Destroy(station);
		yield return new WaitForSeconds(3);
		GameBehaviour.Instance.EndGame(true);
	}
}
