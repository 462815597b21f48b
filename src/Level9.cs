/*
 * Scripts a gate-charging level in which the player fires the third weapon at a warp gate
 * registered as a teamless object. Each time the gate's Value passes the next 0.24 step, a
 * three-mob wave arrives and the normal weapons swap in. Once the wave is cleared the gate weapon
 * returns, and the loop keeps the player orbiting marker 1. When the gate reports Ready, a
 * cinematic flies the player around the gate if needed, through to marker 2, then fades to black
 * and warps to marker 3 before the win.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Level9 : LevelClass
{
	WarpGateScript gate;
	
	public Level9 () : base()
	{
	}

	protected override void Start ()
	{
		base.Start ();
		gate = GameObject.Find("SpaceGatePrefab").GetComponent<WarpGateScript>();
		gate.Team = ShipTeamEnum.None;
		gate.Shield = 0; gate.MaxShield = 0;
		gate.Armor = 0; gate.MaxArmor = 100;
		GameBehaviour.Instance.AddObject(gate);
		player.Weapons[2].Damage = 10;
		player.Weapons[0].Disabled = true;
		player.Weapons[1].Disabled = true;
		player.Weapons[2].Disabled = false;
		player.SelectWeapon(2);
		
		StartCoroutine(GameScript());
	}

	protected override void FixedUpdate ()
	{
		if (player == null || player.gameObject == null)
		{
			Stop();
			GameBehaviour.Instance.EndGame(false);
		}
		// Destroyed mobs are pruned on each physics step, so mobs.Count in GameScript drops to 0
		// once a wave is cleared.
		mobs = mobs.Where(o => o != null).ToList();
		foreach(Mob mob in mobs)
		{
			AttackOrbitPlayer(mob);
		}
	}

	IEnumerator GameScript()
	{
		float wave = 0;
		while (!gate.Ready)
		{
			// wave counts the waves spawned, so the thresholds run 0, 0.24, 0.48 and 0.72: the
			// first wave comes once Value exceeds 0.
			if (gate.Value > 0.24 * wave)
			{
				Controls.instance.LookTarget = null;
				player.Weapons[0].Disabled = false;
				player.Weapons[1].Disabled = false;
				player.Weapons[2].Disabled = true;
				yield return new WaitForSeconds(3);
				player.SelectWeapon(0);
				wave++;
				// The params overload picks one id at random per call: two mobs from {0, 1, 8} and
				// one from {2, 3, 9}.
				AddNewMob(true, 0, 1, 8);
				AddNewMob(true, 0, 1, 8);
				AddNewMob(true, 2, 3, 9);
			}
			// Runs on every pass while no mobs are alive, handing back the gate weapon after a 5 s
			// delay.
			if (mobs.Count == 0)
			{
				yield return new WaitForSeconds(2);
				player.Weapons[0].Disabled = true;
				player.Weapons[1].Disabled = true;
				player.Weapons[2].Disabled = false;
				yield return new WaitForSeconds(3);
				player.SelectWeapon(2);
				Controls.instance.LookTarget = gate.transform;
			}
			player.Orbit(GameBehaviour.Instance.markers[1].transform.position, 20);
			yield return new WaitForSeconds(Time.deltaTime);
		}
		player.Weapons[2].Disabled = true;
		player.speed *= 3;
		Controls.instance.GUIEnabled(false);
		cinematicEffect = true;
		Vector3 directionGateToDest = (GameBehaviour.Instance.markers[2].transform.position - gate.transform.position).normalized;
		Vector3 directionToDest = (gate.transform.position - player.transform.position).normalized;
		// A positive dot means the player-to-gate direction points the same way as
		// gate-to-marker-2, so the player first detours to a point 10 units from the gate,
		// perpendicular to the gate-to-marker-2 line; if the directions are exactly parallel the
		// cross product is zero and that point is the gate itself.
		if (Vector3.Dot(directionGateToDest, directionToDest) > 0)
		{
			Vector3 cross = Vector3.Cross(directionGateToDest, directionToDest).normalized;
			Vector3 midPointDirection = Vector3.Cross(directionGateToDest, cross).normalized;
			Vector3 midPoint = gate.transform.position + midPointDirection*10;
			player.MoveTo(midPoint);
			Debug.DrawLine(midPoint, gate.transform.position, Color.red, 30);
			while (Vector3.Distance(midPoint, player.transform.position) > 1f)
			{
				yield return new WaitForSeconds(Time.deltaTime);
			}
		}
		Vector3 dest = GameBehaviour.Instance.markers[2].transform.position;
		player.MoveTo(dest);
		while (Vector3.Distance(dest, player.transform.position) > 1f)
		{
			yield return new WaitForSeconds(Time.deltaTime);
		}
		
		Controls.instance.LookTarget = null;
		player.agility = 5;
		player.MoveTo(GameBehaviour.Instance.markers[3].transform.position);
		yield return new WaitForSeconds(2);
		// needBlack makes the base Update fade in the full-screen black overlay that OnGUI draws
		// while cinematicEffect is on.
		needBlack = true;
		player.agility = 0.1f;
		player.speed *= 100;
		yield return new WaitForSeconds(1);
		player.WarpTo(GameBehaviour.Instance.markers[3].transform.position);
		yield return new WaitForSeconds(2);
		GameBehaviour.Instance.EndGame (true);
	}
}
