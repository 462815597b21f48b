/*
 * Drives a warp gate's fog and lighting shaders from a charge level that only Charger-type damage
 * raises. Start caches the materials and the particle child, then shows zero charge. TakeDamage
 * adds the damage to Armor, caps it at MaxArmor, and passes Armor/MaxArmor to SetValue.
 */
using UnityEngine;

public class WarpGateScript : Ship
{	
	Material[] fog;
	private Transform particles;
	protected override void Start()
	{
		Stuff = Database.Instance.GetObjectByType (ActiveObjectsEnum.WarpGate);
		fog = new Material[] {
			transform.FindChild("fog0").renderer.material,
			transform.FindChild("fog1").renderer.material,
			transform.FindChild("fog2").renderer.material,
			transform.FindChild("fog3").renderer.material,
			transform.FindChild("activate_lighting").renderer.material,
		};

		particles = transform.FindChild("Particle_twirl");

		SetValue(0f);

		base.Start ();
	}

	public void SetValue(float val)
	{
		float v = Mathf.Clamp01(val);
		foreach(var f in fog)
		{
			f.SetFloat("_active", v);
		}

		// The particles show only once the charge passes 0.95. This test uses the unclamped input,
		// not the clamped shader value.
		particles.gameObject.SetActive(val > 0.95f);
	}

	public bool Ready{ get{ return Armor == MaxArmor; } }
	public float Value{ get{ return Mathf.Clamp01 (Armor / MaxArmor); } }

	public override void TakeDamage(float damage, WeaponTypeEnum type, ShipClassEnum damagerClass)
	{
		if (type != WeaponTypeEnum.Charger) {
			return;
		}
		Armor += damage;
		if (Armor > MaxArmor) Armor = MaxArmor;
		SetValue (Value);
	}
}
