/*
 * Runs an escort level. An ally transport with 13000 shield and armor travels from near the origin
 * to marker 1 while scene turrets and three timed waves of warped-in mobs attack it. Update keeps
 * the player orbiting the transport and sends each undamaged mob at it, switching damaged ones
 * onto the player. Losing the player calls EndGame(false); once every mob and turret is gone,
 * EndGame(true) is called.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class Level6 : LevelClass {

	private IndustrialShip transport;
	private Vector3 transportPos;

	protected override void Start () {
		
		base.Start ();

		GameObject trps = (GameObject)Instantiate(Resources.Load("_Bundle/ShipsBundle/Ships/Prefabs/ship_7"));
		trps.layer = 8;

		trps.transform.position = Vector3.forward * 5.0f;
		transport = trps.AddComponent<IndustrialShip>();
		transport.Stuff = Database.Instance.GetObjectByType(ActiveObjectsEnum.Industrial);
		transport.MoveTo(GameBehaviour.Instance.markers[1].transform.position);
		transport.speed = 0.2f;

		transport.Shield = 13000.0f;
		transport.Armor = 13000.0f;
		transport.MaxShield = transport.Shield;
		transport.MaxArmor = transport.Armor;

		transport.LerpShield = transport.Shield;
		transport.LerpArmor = transport.Armor;

		transport.Team = ShipTeamEnum.Ally;

		GameBehaviour.Instance.AddObject(transport);
		
		// GameScript begins with a two-second wait, so the mobs list assigned below is in place
		// before any ship is added.
		StartCoroutine(GameScript());

		mobs = new System.Collections.Generic.List<Mob>();

		foreach (Transform t in GameObject.Find("Turrets").transform) {
			Turret turret = t.GetComponent<Turret>();
			mobs.Add(turret);
			GameBehaviour.Instance.AddObject(turret);
		}
	}

	protected override void FixedUpdate() {
		if (player == null || player.gameObject == null) {
			Stop();
			GameBehaviour.Instance.EndGame(false);
		}
	}

	protected override void Update ()
	{
		base.Update ();

		// Once the transport is destroyed, neither the player nor the mobs are steered by this
		// method any more.
		if (transport == null) {
			return;
		}

		player.Orbit (transport.transform.position, 6.0f);
		
		foreach (Mob m in mobs) {
			if (m == null) {
				continue;
			}
			if (m.Shield < m.MaxShield || m.Armor < m.MaxArmor) {
				AttackOrbitPlayer (m);
			} else {
				m.Attack(transport, Random.insideUnitSphere * 0.5f);
				m.Orbit (transport.transform.position, 6.0f);
			}
		}
		// Cached each frame so that ships spawned after the transport is destroyed still warp to
		// its last position.
		transportPos = transport.transform.position;
	}

	private void AddSpecShip1() { 
		Mob mob = AddNewMob(false, new int[]{0,1, 8});
		mob.WarpTo(transportPos);
		mobs.Add(mob);
	}

	private void AddSpecShip2() {
		Mob mob = AddNewMob(false, new int[]{2,3, 9});
		mob.WarpTo(transportPos);
		mobs.Add(mob);
	}

	private IEnumerator GameScript() {

		yield return new WaitForSeconds(2.0f);

		// Each wave adds five ships two seconds apart and then pauses 30 seconds, so one wave
		// takes 38 seconds.
		for (int i=0; i<3; i++) {
			AddSpecShip1();
			yield return new WaitForSeconds(2.0f);
			AddSpecShip1();
			yield return new WaitForSeconds(2.0f);
			AddSpecShip1();
			yield return new WaitForSeconds(2.0f);
			AddSpecShip2();
			yield return new WaitForSeconds(2.0f);
			AddSpecShip2();
			yield return new WaitForSeconds(30.0f);
		}

		// Turrets were added to mobs in Start, so they must all be destroyed as well before the
		// win.
		while (mobs.Any (m => m != null)) {
			yield return new WaitForSeconds(1.0f);
		}
		yield return new WaitForSeconds(2.0f);

		GameBehaviour.Instance.EndGame(true);
	}

}
