/*
 * Scripts a level in which the player is flown between markers while a coroutine stages the fight.
 * Start locks the weapons, records both turrets' positions and starts GameScript. FixedUpdate
 * moves the player to the current marker and orbits it once reached, and Update makes every mob
 * attack and slides each turret toward its target position. GameScript raises the first turret and
 * repeatedly slows time until the player activates the shield ultimate. It then runs two ten-mob
 * waves at markers 2 and 3, repeats the turret sequence with the second turret and ends the game
 * as won.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Level7 : LevelClass
{
	Turret turret1, turret2;
	Vector3 Turret1Pos, Turret2Pos;

	public Level7 () : base()
	{
	}

	protected override void Start ()
	{
		base.Start ();
		// All three weapons start disabled with the third selected; GameScript enables them phase
		// by phase.
		player.Weapons[0].Disabled = true;
		player.Weapons[1].Disabled = true;
		player.Weapons[2].Disabled = true;
		player.SelectWeapon(2);
		player.ShieldUltimateStatus = UltimateStatusEnum.Disabled;
		mobs = new List<Mob>();
		turret1 = GameObject.Find("Turret1").GetComponent<Turret>();
		turret2 = GameObject.Find("Turret2").GetComponent<Turret>();
		
		Turret1Pos = turret1.transform.position;
		Turret2Pos = turret2.transform.position;
		StartCoroutine(GameScript());
	}

	/// <summary>
	/// Replaces the base marker logic without calling it: arrival uses a fixed 1-unit radius and,
	/// once arrived, the player orbits the marker with argument 5.
	/// </summary>
	protected override void FixedUpdate ()
	{
		if (player == null || player.gameObject == null)
		{
			Stop();
			GameBehaviour.Instance.EndGame(false);
			return;
		}

		if (!markerReached && Vector3.Distance(player.transform.position, GameBehaviour.Instance.markers[currentMarkerIndex].transform.position) < 1)
		{
			markerReached = true;
		}
		if (markerReached)
		{
			player.Orbit(GameBehaviour.Instance.markers[currentMarkerIndex].transform.position, 5);
		}
		else
		{
			player.MoveTo(GameBehaviour.Instance.markers[currentMarkerIndex].transform.position);
		}
	}
	protected override void Update ()
	{
		base.Update ();
		foreach(Mob mob in mobs)
		{
			AttackOrbitPlayer(mob);
		}
		if (turret1 != null)
		{
			// Lerp clamps its factor at 1, so once deltaTime reaches 0.02 the turret snaps to its
			// target; shorter frames move it only part of the way.
			turret1.transform.position = Vector3.Lerp(turret1.transform.position, Turret1Pos, Time.deltaTime * 50);
		}
		if (turret2 != null)
		{
			turret2.transform.position = Vector3.Lerp(turret2.transform.position, Turret2Pos, Time.deltaTime * 50);
		}
	}
	
	IEnumerator GameScript()
	{
		currentMarkerIndex = 1;
		yield return new WaitForSeconds(1);	

		while (!markerReached)
		{
			yield return new WaitForSeconds(Time.deltaTime);
		}
		GameBehaviour.Instance.AddObject(turret1);
		// Each step sets the target 0.4 units along the turret's up axis from where it is now, so
		// over 50 fixed steps Update lifts the turret out gradually.
		for (int i = 0; i < 50; i++)
		{
			Turret1Pos = turret1.transform.position + turret1.transform.up * 0.4f;
			yield return new WaitForSeconds(Time.fixedDeltaTime);
		}

		// Repeats until the turret is destroyed, since a destroyed Unity object compares equal to
		// null.
		while (turret1 != null)
		{ 
			Controls.instance.LookTarget = turret1.transform;
			yield return new WaitForSeconds(1);
			
			// Time runs at a fifth of normal speed while the shield ultimate is offered; the
			// deadline uses realtimeSinceStartup, so the 10 s limit is not stretched by the
			// slowdown.
			Time.timeScale = 0.2f;
			turret1.Attack(player, Vector3.zero);
			player.ShieldUltimateStatus = UltimateStatusEnum.Ready;
			Controls.instance.BlinkUlt(true);
			bool notShieldedYet = true;
			float realEndTime = Time.realtimeSinceStartup + 10f;
			while (notShieldedYet)
			{
				if (player.ShieldUltimateStatus == UltimateStatusEnum.Activated || realEndTime < Time.realtimeSinceStartup)
				{
					Time.timeScale = 1;
					notShieldedYet = false;
					Controls.instance.BlinkUlt(false);
				}
				yield return new WaitForSeconds(0.01f);
			}
			
			// The third weapon stays usable for 10 s, then a 5 s pause precedes the next turret
			// attack.
			player.Weapons[2].Disabled = false;
			yield return new WaitForSeconds(10);
			player.Weapons[2].Disabled = true;
			yield return new WaitForSeconds(5);
		}
		Controls.instance.LookTarget = null;
		
		player.ShieldUltimateStatus = UltimateStatusEnum.Disabled;
		currentMarkerIndex = 2;
		markerReached = false;
		player.SelectWeapon(1);
		player.Weapons[0].Disabled = false;
		player.Weapons[1].Disabled = false;
		// Spawns ten id-8 mobs warped to the player; the gaps shrink from 12 s (i = 0) to 3 s (i =
		// 9).
		for (int i = 0; i < 10; i++)
		{
			AddNewMob(8, true);
			yield return new WaitForSeconds(10-i + 2);
		}
	
		// Waits until marker 2 is reached and no spawned mob is still alive.
		while (!markerReached || mobs.Any(o => o != null))
		{
			yield return new WaitForSeconds(Time.deltaTime);
		}
		currentMarkerIndex = 3;
		markerReached = false;
		yield return new WaitForSeconds(3);

		player.SelectWeapon(0);
		for (int i = 0; i < 10; i++)
		{
			AddNewMob(9, true);
			// Gaps run from 13 s (i = 0) down to 4 s (i = 9).
			yield return new WaitForSeconds(10-i + 3);
		}
		
		while (!markerReached || mobs.Any(o => o != null))
		{
			yield return new WaitForSeconds(Time.deltaTime);
		}
		GameBehaviour.Instance.AddObject(turret2);
		
		for (int i = 0; i < 50; i++)
		{
			Turret2Pos = turret2.transform.position + turret2.transform.up * 0.4f;
			yield return new WaitForSeconds(Time.fixedDeltaTime);
		}
		
		// The regular weapons are locked again and the third reselected before the second turret
		// phase.
		player.Weapons[0].Disabled = true;
		player.Weapons[1].Disabled = true;
		player.SelectWeapon(2);
		
		while (turret2 != null)
		{ 
			Controls.instance.LookTarget = turret2.transform;
			yield return new WaitForSeconds(1);
			
			Time.timeScale = 0.2f;
			turret2.Attack(player, Vector3.zero);
			player.ShieldUltimateStatus = UltimateStatusEnum.Ready;
			Controls.instance.BlinkUlt(true);
			bool notShieldedYet = true;
			float realEndTime = Time.realtimeSinceStartup + 10f;
			while (notShieldedYet)
			{
				if (player.ShieldUltimateStatus == UltimateStatusEnum.Activated || realEndTime < Time.realtimeSinceStartup)
				{
					Time.timeScale = 1;
					notShieldedYet = false;
					Controls.instance.BlinkUlt(false);
				}
				yield return new WaitForSeconds(0.01f);
			}
			
			player.Weapons[2].Disabled = false;
			yield return new WaitForSeconds(10);
			player.Weapons[2].Disabled = true;
			yield return new WaitForSeconds(5);
		}
		Controls.instance.LookTarget = null;
		yield return new WaitForSeconds(1);
		GameBehaviour.Instance.EndGame(true);
	}
}
