/*
 * Sets up a stationary Mob with one weapon and fixed damage and armor, then each frame pulses its
 * child lens flares in a color that SetColor can change.
 */
using UnityEngine;

public class Turret : Mob
{
	public WeaponTypeEnum WeaponType;
	public float StaticDamage;
	public float StaticArmor;
	public LensFlare[] halo;

	Color lightColor;

#region Start() and Update()
	protected override void Start ()
	{
		halo = transform.GetComponentsInChildren<LensFlare>();
		Stuff = Database.Instance.GetObjectByType (ActiveObjectsEnum.Turret);
		ActualDPS = StaticDamage;
		FitWeapons (new Weapon[] { new Weapon (WeaponType) });
		SelectWeapon (0);
		speed = 0f;
		agility = 0f;
		Armor = StaticArmor;
		MaxArmor = Armor;
		lightColor = Color.green;

		base.Start ();
	}

	protected override void Update ()
	{
		base.Update ();

		var dist = Vector3.Distance (transform.position, Camera.main.transform.position);
		// Falls from 1 toward 0 over each second of level time: at 2.25 s the flare color is
		// scaled by 0.75.
		var val = 1f - Time.timeSinceLevelLoad % 1f;
		var c = lightColor * val;
		foreach(var f in halo)
		{
			f.color = c;
			// Brightness falls inversely with camera distance: 3 at 1 unit, 0.3 at 10 units.
			f.brightness = 3f / dist;
		}
	}

	public void SetColor(Color color)
	{
		lightColor = color;
	}
#endregion

	public override string ToString ()
	{
		return string.Format ("[Turret]");
	}
}
