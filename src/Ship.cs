/*
 * Base ship behavior: a regenerating shield over armor, gun placeholders found among the children,
 * weapon fire with cooldowns, smoothed movement toward a destination, and death. Awake finds the
 * placeholders and loads sounds; SetShipRecord fills the stats, and FitWeapons then derives weapon
 * damage from ActualDPS. Attack throttles by cooldown and calls FireAnimation, which plays a
 * sound, aligns the guns and either launches a rocket per placeholder or places a spark on the
 * target. Non-missile damage goes straight to TakeDamage, which drains shield, then armor, and
 * calls Die at zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Ship : MonoBehaviour
{
    public ShipRecord Stuff;
    public ShipTeamEnum Team;

    public int CurrentWeaponIndex;

    public float ActualDPS;

    /// <summary>
    /// Vector3.zero means no aim point, and AlignGuns then turns the guns to the main camera's
    /// rotation.
    /// </summary>
    public Vector3 alignPoint;

    public Transform FireTarget;


    public float Armor;
    public float Shield;

    public float MaxArmor;
    public float MaxShield;

    /// <summary>
    /// Display copies of Armor and Shield, which chase the real values at rate 3 per second in
    /// Update.
    /// </summary>
    public float LerpArmor;
    public float LerpShield;

    public float speed = 1f;
    public float agility = 1f;
    
    

	public Vector3 ActualMovingDirection;
	protected List<GunPlaceholder> placeholders;
    protected bool fired;
    protected float nextFireTime = 0;
    protected float prewCooldownTime = 0;
	/// <summary>
	/// Vector3.zero means no destination, and Update skips movement while it holds that value.
	/// </summary>
	protected Vector3 desiredPosition;
	public event System.Action<Ship> OnDestroyShip;

    private float fireStart;
    private Quaternion desiredRotation;
    private Vector3 movingDirection = Vector3.zero;
	protected bool isInWarp;
    /// <summary>
    /// Transform of the latest spark. While it exists, FixedUpdate copies its position into
    /// alignPoint, so the guns follow the hit as the target moves.
    /// </summary>
    private Transform hitPoint;
    protected GameObject explosion;

    

    public Vector2 ScreenPos { get; set; }

    public bool InScreen { get; set; }

    public Weapon CurrentWeapon
    {
        get
        {
            // weapons stays unset until FitWeapons runs, so reading this property earlier throws.
            return this.weapons[this.CurrentWeaponIndex];
        }
    }

    public Weapon[] Weapons
    {
        get
        {
            return this.weapons;
        }
    }

    protected virtual void Awake()
    {
        this.InitWeapons();
        // Subclasses such as IndustrialShip overwrite this prefab after calling base.Awake.
        this.explosion = Resources.Load("_Bundle/LevelsBundle/Models/Explosions/ExplosionShipPrefab", typeof(GameObject)) as GameObject;

        this.gameObject.AddComponent<AudioSource>();
        this.audio.volume = 0.3f;
        this.weaponSounds = new Dictionary<WeaponTypeEnum, AudioClip[]>();
        // Sound folders 1 to 3 map to weapon type values 1 to 3, and FireAnimation logs an error
        // for any other type.
        for (var i = 1; i < 4; i++)
        {
            var sounds = Resources.LoadAll("Sounds/weapons/" + i).Select(o => o as AudioClip).ToArray();
            this.weaponSounds.Add((WeaponTypeEnum) i, sounds);

        }

        this.rocketPrefab = Resources.Load("_Bundle/ShipsBundle/Guns/Rocket/Rocket", typeof(GameObject)) as GameObject;
    }

    public void SetShipRecord(int shipIndex)
    {
        this.Stuff = Database.Instance.GetShipById(shipIndex);


        this.MaxArmor = this.Stuff.MaxArmor;
        this.Armor = this.MaxArmor;

        this.MaxShield = this.Stuff.MaxShield;
        this.Shield = this.MaxShield;

        this.ActualDPS = this.Stuff.ActualDPS;

        // Current, maximum and display values start equal, so the health bars start full without
        // animating.
        this.LerpArmor = this.Armor;
        this.LerpShield = this.Shield;
    }

	public void WarpTo(Vector3 pos) {
		this.StartCoroutine(this.WarpCoroutine(pos));
	}

	IEnumerator WarpCoroutine(Vector3 pos) {
		this.isInWarp = true;
		// Faces the destination first. Each frame then covers about 10·deltaTime of the remaining
		// gap, slowing as it nears and stopping within 0.5 units. Meanwhile isInWarp blocks Update
		// and Attack.
		this.transform.rotation = Quaternion.LookRotation((pos - transform.position).normalized, Vector3.up);
		while (Vector3.Distance(this.transform.position, pos) > 0.5f) {
			this.transform.position = Vector3.Lerp(this.transform.position, pos, Time.deltaTime*10);
			yield return new WaitForSeconds(Time.deltaTime);
		}
		this.isInWarp = false;
	}

    protected virtual void Start()
    {
		this.ActualMovingDirection = Vector3.forward;
    }

    public void DamageMod(float mod)
    {
        // Clamped so it can only lower damage, and the effect compounds: two calls with 0.5 leave
        // 0.25. Rockets in flight hold the same Weapon objects and read Damage when they hit.
        mod = Mathf.Clamp01(mod);
        foreach (var weapon in weapons)
        {
            weapon.Damage *= mod;
        }
    }

	public virtual void FitWeapons(params Weapon[] weap)
	{
		var gunsCount = placeholders.Count;
		this.CurrentWeaponIndex = 0;
		this.weapons = weap;
		foreach (var weapon in this.weapons)
		{
			// Damage per shot is DPS times cooldown, so the sustained rate equals ActualDPS: 20
			// DPS with a 2 s cooldown gives 40. Missiles fire one rocket per placeholder, so with
			// 4 placeholders each rocket carries 10.
			weapon.Damage = this.ActualDPS*weapon.Cooldown;
			if (weapon.Type == WeaponTypeEnum.Missile)
			{
				weapon.Damage /= gunsCount;
			}
		}
		this.LoadWeapons(this.CurrentWeapon.Type);
	}
    public virtual void SelectWeapon(int index)
    {
        if (weapons.Length - 1 < index || index < 0)
        {
            Debug.LogError(string.Format("Trying to set wrong weapon index. weapon count: {1}, index to set: {0}", index, weapons.Length));
            return;
        }

        this.CurrentWeaponIndex = index;
        this.LoadWeapons(this.CurrentWeapon.Type);
    }

    protected virtual void Update() 
    {
        if (this.isInWarp) return;
        // The gun animation stops after 70% of the cooldown, for example after 0.7 s of a 1 s
        // cooldown, and this check runs even outside Play status.
        if (this.fired && Time.timeSinceLevelLoad - fireStart > this.CurrentWeapon.Cooldown*0.7f)
        {
            StopFire();
        }

        if (GameBehaviour.Instance.GameStatus != GameBehaviour.GameStatusEnum.Play)
            return;

        ShieldRegen();

        LerpShield = Mathf.Lerp(LerpShield, Shield, Time.deltaTime * 3);
        LerpArmor = Mathf.Lerp(LerpArmor, Armor, Time.deltaTime * 3);

        if (this.desiredPosition == Vector3.zero) return;
        float distance = Vector3.Distance(this.desiredPosition, transform.position);
        if (distance > 0.1f)
        {
            movingDirection = (desiredPosition - transform.position).normalized;

            // At 20 units or more the factor is 1, and below 10 units it bottoms out at 0.5; 5
            // units gives 0.25, which clamps to 0.5.
            var distFactor = Mathf.Clamp(distance/20f, 0.5f, 1f);

            ActualMovingDirection = Vector3.Lerp(ActualMovingDirection, movingDirection, Time.deltaTime * this.agility).normalized;

            // lookTo is one unit ahead, so the lerp moves about 4·speed·distFactor units per
            // second; a Mob with speed 0.5 at full factor covers 2 units per second. Agility
            // scales both the heading blend and the rotation slerp.
            var lookTo = transform.position + ActualMovingDirection;
			this.transform.rotation = Quaternion.Slerp(this.transform.rotation, Quaternion.LookRotation(ActualMovingDirection, Vector3.up), Time.deltaTime * 10f * this.agility);
			this.transform.position = Vector3.Lerp(this.transform.position, lookTo, Time.deltaTime * 4f * this.speed * distFactor);
        }
    }

    private void ShieldRegen()
    {
        // Regains 1% of MaxShield per second, so an empty shield refills from zero in 100 s,
        // whatever its size.
        Shield += (MaxShield * 0.01f * Time.deltaTime);
        if (Shield > MaxShield)
            Shield = MaxShield;
    }

    protected virtual void FixedUpdate()
    {
        if (this.hitPoint != null)
        {
            this.alignPoint = hitPoint.position;
        }
        AlignGuns(this.alignPoint);
    }

    #region Weapon

    private Weapon[] weapons;
	private void InitWeapons()
	{
		this.placeholders = new List<GunPlaceholder>();
		foreach (Transform child in transform)
		{
			// Only direct children whose names begin with GunPlaceholder count, and the length
			// check keeps Substring from throwing on shorter names.
			if (child.name.Length < 14 || child.name.Substring(0, 14) != "GunPlaceholder")
				continue;

			this.placeholders.Add(child.GetComponent<GunPlaceholder>());
		}
	}





	protected void LoadWeapons(WeaponTypeEnum weaponType)
	{
		foreach (GunPlaceholder ph in this.placeholders)
		{
			ph.LoadGun(weaponType);
		}
	}

	public virtual void Attack(Ship target, Vector3 hitdelta)
    {
        if (this.isInWarp) return;
        if (nextFireTime > Time.timeSinceLevelLoad) return;
        FireAnimation(target.transform, target, hitdelta);
        nextFireTime = Time.timeSinceLevelLoad + CurrentWeapon.Cooldown;

        this.prewCooldownTime = CurrentWeapon.Cooldown;

        // Non-missile damage lands at once, while missile damage is applied by each RocketScript
        // when it hits.
        if (CurrentWeapon.Type != WeaponTypeEnum.Missile)
            target.TakeDamage(CurrentWeapon.Damage, CurrentWeapon.Type, Stuff.ShipClass);
    }

	public virtual void Attack(Transform target, Vector3 hitdelta)
	{
        if (this.isInWarp) return;
        if (nextFireTime > Time.timeSinceLevelLoad) return;
		// Firing at a bare transform gives effects and rockets but no direct damage, and rockets
		// with no Ship target deal nothing when they hit.
		FireAnimation(target, null, hitdelta);
        nextFireTime = Time.timeSinceLevelLoad + CurrentWeapon.Cooldown;

        this.prewCooldownTime = CurrentWeapon.Cooldown;
	}

	public virtual void Die()
	{
		// Listeners are told before teardown, and Destroy takes effect at the end of the frame.
		if (this.OnDestroyShip != null)
			this.OnDestroyShip(this);

        Shield = 0;
        Armor = 0;
        GameObject explosion = Instantiate(this.explosion) as GameObject;
        explosion.transform.position = this.transform.position;
        Destroy(this.gameObject);
        Destroy(explosion, 5f);
    }
    public virtual void TakeDamage(float damage, WeaponTypeEnum type, ShipClassEnum damagerClass)
    {
        // Charger damage is ignored completely, and so is any hit on a ship that has already died.
        if (type == WeaponTypeEnum.Charger || Armor <= 0)
            return;


        // laser vs same class / other class
        if (type == WeaponTypeEnum.Laser)
        {
            if (damagerClass == Stuff.ShipClass)
                damage = damage * 1f;
            else
                damage = damage * 0.75f;
        }

        // cannon vs same / light / heavy
        if (type == WeaponTypeEnum.Autocannon)
        {
            // Classes are compared by enum value. For example, a 40-point autocannon hit from a
            // lower-valued class does 20, from the same class 30, and from a higher-valued class
            // 40.
            if (damagerClass == Stuff.ShipClass)
                damage = damage * 0.75f;
            if (damagerClass < Stuff.ShipClass)
                damage = damage * 0.5f;
            if (damagerClass > Stuff.ShipClass)
                damage = damage * 1f;
        }
        // rockets
        if (type == WeaponTypeEnum.Missile)
        {

            // Missiles double against Structure targets, unless the launcher is itself a
            // Structure, in which case the damage stays unchanged whatever the target.
            if (damagerClass != ShipClassEnum.Structure)
                if (Stuff.ShipClass == ShipClassEnum.Structure)
                    damage = damage * 2;
                else
                {
                    if (damagerClass == Stuff.ShipClass)
                        damage = damage * 0.5f;
                    if (damagerClass < Stuff.ShipClass)
                        damage = damage*1.5f;
                    if (damagerClass > Stuff.ShipClass)
                        damage = damage * 0.5f;
                }
        }







		
        // The shield absorbs first and the overflow comes off armor: shield 30 and damage 50 leave
        // shield 0 and armor lowered by 20.
        Shield = Shield - damage;
        if (Shield < 0)
        {
            Armor = Armor + Shield;
            Shield = 0;
        }
        if (Armor <= 0)
            this.Die();
    }

	protected void FireAnimation(Transform target, Ship targetShip, Vector3 hitdelta)
	{
	    this.FireTarget = target;
        FireAnimation(target.position + hitdelta);
        // Each placeholder launches one rocket along its up axis, at ten times the placeholder's
        // scale.
        if (this.CurrentWeapon.Type == WeaponTypeEnum.Missile)
        {
            foreach (var gun in placeholders)
            {
                GameObject rocketObject = Instantiate(rocketPrefab) as GameObject;
                rocketObject.transform.position = gun.transform.position;
                rocketObject.transform.forward = gun.transform.up;
                rocketObject.transform.localScale = gun.transform.localScale * 10;

                RocketScript rocket = rocketObject.AddComponent<RocketScript>();
                rocket.Speed = 5;
                rocket.Target = targetShip;
                rocket.TargetTransform = target;
                rocket.WeaponLauncher = this.CurrentWeapon;
                rocket.LauncherClass = this.Stuff.ShipClass;
            }
        }
        else
        {
            // Spark prefabs are named by the integer value of the weapon type.
            GameObject sparkPref = Resources.Load("_Bundle/ShipsBundle/Guns/PrefabsSparks/spark_" + (int) CurrentWeapon.Type) as GameObject;

            if (sparkPref == null)
            {
                Debug.LogError("Spark not found: " + this.CurrentWeapon.Type);
                return;
            }

            GameObject spark = Instantiate(sparkPref) as GameObject;

            // Parenting keeps the spark on the target as it moves, and the spark lasts one
            // cooldown.
            spark.transform.parent = target;
            spark.transform.position = target.position + hitdelta;

            this.hitPoint = spark.transform;

            Destroy(spark, CurrentWeapon.Cooldown);
        }
	}
	private Dictionary<WeaponTypeEnum, AudioClip[]> weaponSounds;
	protected void FireAnimation(Vector3 point)
    {
        if (Options.Instance.Effects)
        {
            if (this.weaponSounds.ContainsKey(this.CurrentWeapon.Type))
            {
                var soundIndex = Random.Range(0, this.weaponSounds[this.CurrentWeapon.Type].Length);
                this.audio.PlayOneShot(this.weaponSounds[this.CurrentWeapon.Type][soundIndex]);
            }
            else
                Debug.LogError("Missing sound for " + this.CurrentWeapon.Type);
        }
        AlignGuns(point);
        this.fired = true;
        this.fireStart = Time.timeSinceLevelLoad;

        foreach (GunPlaceholder ph in this.placeholders)
        {
            ph.AnimateShot(true);
        }
    }
    #endregion

	#region Movement

	public virtual void MoveTo(Vector3 point)
    {
        this.desiredPosition = point;
    }

	public void Orbit(Vector3 point)
	{
		// The radius is the ship class value times 3, so a class value of 2 gives 6.
		this.Orbit(point, (int)Stuff.ShipClass * 3);
	}

	public void Orbit(Vector3 point, float radius)
	{
		this.MoveTo(this.transform.position + Vector3Extensions.Orbit(this.transform.position, point, this.transform.forward, radius)*100);
	}
    #endregion

    private void StopFire()
    {
        this.fired = false;
        this.FireTarget = null;
        foreach (GunPlaceholder ph in this.placeholders)
        {
            ph.AnimateShot(false);
        }
    }

	#region utility

    private GameObject rocketPrefab;

	protected void AlignGuns(Vector3 point)
    {
        foreach (GunPlaceholder ph in this.placeholders)
        {
            if (point == Vector3.zero)
            {
                ph.AlignGunQuaternion(Camera.main.transform.rotation, 999);
            }
            else
            {
                ph.AlignGunPoint(point);
            }
        }
    }

    

	#endregion

    void OnDestroy()
    {
        // Unregisters the ship on every destruction, including the one that Die schedules.
        GameBehaviour.Instance.RemoveObject(this);
    }

}
