/*
 * Base for scripted levels. Awake picks a random skybox and planet, Start builds the player ship
 * from the current mission, and FixedUpdate steers the player toward the marker at
 * currentMarkerIndex until within range. Subclasses drive the story by setting currentMarkerIndex
 * and clearing markerReached, and they read endMarkersReached once the index runs past the last
 * marker. The AddNewMob overloads spawn, register and track enemies. Update and OnGUI fade the
 * letterbox bars and a black overlay in and out according to the cinematicEffect and needBlack
 * flags.
 */
using UnityEngine;
using System.Collections.Generic;


public abstract class LevelClass : MonoBehaviour
{
	/// <summary>
	/// Mobs spawned or added by the level; destroyed entries turn null and are not removed here, so
	/// every loop checks for null.
	/// </summary>
	protected List<Mob> mobs;
	protected ShipMy player;

	protected int currentMarkerIndex;
	protected bool markerReached;
	protected bool endMarkersReached;

	protected bool needBlack;
	public bool cinematicEffect;
	
	protected bool OrbitOnMarkers;
	private Texture2D blackPixel;
	private float blackBoxAlpha;
	private float frameSize;

	protected virtual void Awake ()
	{
		StopAllCoroutines();
		// Integer Random.Range excludes the upper bound, so skybox indices are 0–8 and planet
		// prefabs 0–4.
		RenderSettings.skybox = Resources.Load(string.Format("_Bundle/SkyboxBundle/Prefabs/skybox_{0}", Random.Range(0,9))) as Material;
		GameObject planet = Resources.Load(string.Format("_Bundle/PlanetsBundle/Prefabs/{0}.Planet", Random.Range(0,5))) as GameObject;
		GameObject pGO = GameObject.Find("RandomPlanet");
		if (pGO != null)
		{
			// The planet is instantiated only when a RandomPlanet anchor exists, then fitted to it
			// at zero offset and unit scale.
			planet = Instantiate(planet) as GameObject;
			planet.transform.parent = pGO.transform;
			planet.transform.localPosition = Vector3.zero;
			planet.transform.localScale = Vector3.one;
		}
	}

	protected virtual void Start ()
	{
		mobs = new List<Mob>();
		blackPixel = GUICustom.GetFilledTexture(Color.black);
		InitPlayer();
		player.FitWeapons(GameInfo.Instance.Mission.Weapons);
		player.SelectWeapon(0);
	}
	
	protected virtual void Update ()
	{
		// Both values ease toward their targets by deltaTime*2 of the remaining gap; at 60 fps
		// that is about 3% per frame.
		blackBoxAlpha = Mathf.Lerp(blackBoxAlpha, needBlack ? 1 : 0, Time.deltaTime * 2);
		// Each letterbox bar grows to a tenth of the screen height, for example 108 px at 1080 px.
		frameSize = Mathf.Lerp(frameSize, cinematicEffect ? Screen.height * 0.1f : 0, Time.deltaTime * 2);
	}
	
	void OnGUI()
	{
		if (cinematicEffect && GameBehaviour.Instance.GameStatus == GameBehaviour.GameStatusEnum.Play)
		{
			GUI.DrawTexture(new Rect(0,0,Screen.width, frameSize), blackPixel);
			// Only the full-screen overlay uses blackBoxAlpha; the color is reset to white so the
			// bottom bar is drawn opaque.
			GUI.color = new Color(1,1,1,blackBoxAlpha);
			GUI.DrawTexture(new Rect(0,0,Screen.width, Screen.height), blackPixel);
			GUI.color = Color.white;
			GUI.DrawTexture(new Rect(0,Screen.height-frameSize, Screen.width, frameSize), blackPixel);
		}
	}
	
	#region HELPERS
	/// <summary>
	/// Creates count mobs without warping and moves each to startPos; every mob gets its own random
	/// id from ids.
	/// </summary>
	protected List<Mob> GetMobsPack(int count, Vector3 startPos, params int[] ids)
	{
		List<Mob> list = new List<Mob>();
		for (int i = 0; i < count; i++)
		{
			Mob mob = AddNewMob(false, ids);
			mob.transform.position = startPos;
			list.Add(mob);
		}
		return list;
	}
	
	protected Mob AddNewMob(bool warpToPlayer, params int[] ids)
	{
		// ids must be non-empty; one id is drawn uniformly, so {0, 1, 8} gives each a one-in-three
		// chance.
		return AddNewMob(ids[Random.Range(0, ids.Length)], warpToPlayer);
	}

	protected Mob AddNewMob(int id, bool warpToPlayer, float damageMod = 1)
	{
		// Integer Random.Range(1, 4) yields 1, 2 or 3, which is cast to the weapon type.
		return AddNewMob(id, (WeaponTypeEnum)Random.Range(1,4), warpToPlayer, damageMod);
	}

	protected Mob AddNewMob(int id, WeaponTypeEnum weapon, bool warpToPlayer, float damageMod = 1)
	{
		// The mob appears exactly 60 units from a point one unit ahead of the player and is warped
		// to within 4 units of that point if asked.
		Mob mob = Mob.Spawn(player.transform.position + player.transform.forward + Random.onUnitSphere * 60, id, weapon);
		if (mob.Weapons != null)
		{
			foreach(Weapon w in mob.Weapons)
			{
				// damageMod scales every weapon's damage, so 0.5 halves it and the default 1
				// leaves it unchanged.
				w.Damage *= damageMod;
			}
		}
		if (warpToPlayer)
		{
			mob.WarpTo(player.transform.position + player.transform.forward + Random.onUnitSphere * 4);
		}
		GameBehaviour.Instance.AddObject(mob);
		mobs.Add(mob);
		return mob;
	}

	protected void AttackOrbitPlayer(Mob mob)
	{
		if (mob == null || player == null)
			return;
		
		mob.Orbit (player.transform.position);
		mob.Attack(player, Random.insideUnitSphere * player.Stuff.ShipSize * 0.5f);
	}
	#endregion
	
	public MovingMarker GetCurrentMarker()
	{
		return GameBehaviour.Instance.markers[currentMarkerIndex];
	}
	
	protected void Stop()
	{
	}
	protected virtual void FixedUpdate ()
	{
		if (player == null || player.gameObject == null)
		{
			GameBehaviour.Instance.EndGame(false);
			return;
		}
		
		// Once the index passes the last marker the flag is set and steering stops; subclasses
		// poll it to end their scripts.
		if (GameBehaviour.Instance.markers.Length <= currentMarkerIndex)
		{
			endMarkersReached = true;
			return;
		}

		// The arrival radius is the integer value of the player's ShipClass.
		if (!markerReached && Vector3.Distance(player.transform.position, GetCurrentMarker().transform.position) < (int)player.Stuff.ShipClass)
		{
			markerReached = true;
		}
		if (!markerReached && player != null)
		{
			player.MoveTo(GetCurrentMarker().transform.position + Vector3.forward * 0.01f);
		}
		if (OrbitOnMarkers && markerReached && player != null)
		{
			player.Orbit(GetCurrentMarker().transform.position);
		}
	}
	
	private void InitPlayer()
	{
		MissionClass mission = GameInfo.Instance.Mission;
		mobs = new List<Mob>();
		GameObject shipGO = Instantiate(Resources.Load("_Bundle/ShipsBundle/Ships/Prefabs/ship_"+mission.PlayerShipId)) as GameObject;
		shipGO.name = "Player";
		shipGO.layer = 9;
		player = shipGO.AddComponent<ShipMy>();
		player.SetShipRecord(mission.PlayerShipId);
		// The player's DPS is multiplied by 2.6, and armor and shield are set to five times the
		// record's maximums, which also become the new maximums.
		player.ActualDPS *= 2.6f;
		player.Armor = player.Stuff.MaxArmor * 5;
		player.Shield = player.Stuff.MaxShield * 5;
		player.MaxArmor = player.Armor;
		player.MaxShield = player.Shield;
		// An ultimate unlocked in the mission config starts disabled until the script enables it;
		// otherwise it is marked None, not available.
		player.EMPUltimateStatus = mission.Config.UltimateEMP ? UltimateStatusEnum.Disabled : UltimateStatusEnum.None;
		player.ShieldUltimateStatus = mission.Config.UltimateShield ? UltimateStatusEnum.Disabled : UltimateStatusEnum.None;
		GameBehaviour.Instance.PlayerShip = player;
		Controls.instance.target = shipGO;
		Controls.instance.GUIEnabled(true);
		// The ship starts at marker 0, so level scripts begin at index 1.
		player.transform.position = GameBehaviour.Instance.markers[0].transform.position;
		Controls.instance.distance = (int)player.Stuff.ShipClass * 2;
	}
	

	void OnDestroy()
	{
		// Resets the time scale, since a level script can leave it slowed, for example at Level7's
		// 0.2.
		Time.timeScale = 1;
	}
}
