/*
 * Enemy ship: a static factory builds a configured enemy from a numbered prefab, and Attack adds a
 * line-of-sight check and a randomized cooldown to the base attack.
 */
using UnityEngine;

public class Mob : Ship
{
	public Transform ApproachTarget;

    //===========================================

    #region static utility

    public static Mob Spawn(Vector3 coords, int shipIndex, WeaponTypeEnum weaponType)
    {
        GameObject mobObject = Instantiate(Resources.Load("_Bundle/ShipsBundle/Ships/Prefabs/ship_" + shipIndex)) as GameObject;
        mobObject.transform.position = coords;
        // The ship faces the world origin, and layer 8 is the layer RocketScript accepts as a
        // target collider.
        mobObject.transform.LookAt(Vector3.zero);
        mobObject.layer = 8;
        Mob m = mobObject.AddComponent<Mob>();
        m.Team = ShipTeamEnum.Enemy;
        // SetShipRecord must come before FitWeapons, which derives weapon damage from ActualDPS.
        m.SetShipRecord(shipIndex);
        if (weaponType != WeaponTypeEnum.None)
        {
            m.FitWeapons(new Weapon(weaponType));
        }
        m.speed = 0.5f;
        m.agility = 1f;
        m.Start();
        return m;
    }
    #endregion

	public override void Attack(Ship target, Vector3 hitdelta)
    {
		RaycastHit hit;
		var targetDirection = target.transform.position - this.transform.position;
		// Mask 1024 is layer 10 alone, so anything on that layer between the two ships cancels the
		// shot.
		var ray = Physics.Raycast(this.transform.position, targetDirection.normalized, out hit, targetDirection.magnitude, 1024);

		if (ray)
		{
			return;
		}


        if (this.isInWarp) return;
        if (this.nextFireTime > Time.timeSinceLevelLoad) return;
        this.FireAnimation(target.transform, target, hitdelta);
        // A 2 s cooldown schedules the next shot anywhere from 2 to 4 s later.
        this.nextFireTime = Time.timeSinceLevelLoad + Random.Range(this.CurrentWeapon.Cooldown, this.CurrentWeapon.Cooldown * 2);
        this.prewCooldownTime = this.CurrentWeapon.Cooldown;

        if (this.CurrentWeapon.Type != WeaponTypeEnum.Missile)
            target.TakeDamage(this.CurrentWeapon.Damage, this.CurrentWeapon.Type, Stuff.ShipClass);
    }
}
