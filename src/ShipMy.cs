/*
 * Drives the player's own ship on top of the Ship base class. Each frame it aims, fires while the
 * Jump button is held, updates the armor and shield HUD bars, and keeps the shield and EMP effects
 * unrotated. PlayerFire and Update share the alignPoint and hitObject fields: firing sets them
 * from a locked target or from camera and ship raycasts, and Update resets them when nothing is
 * being fired at. Two abilities run as coroutines that move a status from Activated to Cooldown to
 * Ready. While the shield ability is Activated, the ship takes no damage and cannot fire. Start
 * must run before Update, because the bars and the shield instance are looked up or created there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Xml.Serialization;

public class ShipMy : Ship
{
    /// <summary>
    /// Set in Awake, so the most recently awoken ShipMy is the one other code reaches through this
    /// field.
    /// </summary>
    public static ShipMy instance;

    /// <summary>
    /// Transform that PlayerFire aims at. Update clears it whenever the base `fired` flag is false,
    /// and while it is null Update points alignPoint 99 units ahead of the camera.
    /// </summary>
    Transform hitObject;

    RadialProgress armorBar;
    RadialProgress shieldBar;

    /// <summary>
    /// Has one entry per fitted weapon. FitWeapons sets entry 0 to 1 and every other entry to 0.
    /// </summary>
    public float[] WeaponIconScale;

    /// <summary>
    /// Written by ShieldLight and EmpAction. If another caller sets Ready during Cooldown, that
    /// coroutine's cooldown loop ends early.
    /// </summary>
    public UltimateStatusEnum ShieldUltimateStatus = UltimateStatusEnum.Ready;
    public UltimateStatusEnum EMPUltimateStatus = UltimateStatusEnum.Ready;

    GameObject shieldPrefab, empPrefab;

    Transform empTransform;
    /// <summary>
    /// Fraction of the cooldown still left, counting down from 1 toward 0. For example, 45 s into a
    /// 90 s cooldown it reads 0.5. It is reset to 0 only when the cooldown is ended early.
    /// </summary>
    public float ShieldUltimateCooldown = 0;
    public float EMPUltimateCooldown = 0;
    /// <summary>
    /// Length in seconds of the cooldown phase that follows each ability's active phase.
    /// </summary>
    float ultEmpCooldown = 90f;
    float ultShieldCooldown = 90f;

    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }

    GameObject empShock;

    protected override void Start()
    {
        base.Start();
        speed = 0.3f;
        agility = 1f;

        // Effect prefab spawned on each mob that the EMP sphere damages.
        empShock = Resources.Load("_Bundle/ShipsBundle/ultimateEMP/UberBombDamagePrefab", typeof(GameObject)) as GameObject;

        armorBar = GameObject.Find("armorBar").GetComponent<RadialProgress>();
        shieldBar = GameObject.Find("shieldBar").GetComponent<RadialProgress>();

        shieldPrefab = Resources.Load("_Bundle/ShipsBundle/ultimateShield/PowerShieldPrefab", typeof(GameObject)) as GameObject;
        // The shieldPrefab field is replaced by its scene instance. The instance is parented at
        // the ship's centre, scaled by ShipSize, faded to 0 and hidden until ShieldLight shows it.
        shieldPrefab = Instantiate(shieldPrefab) as GameObject;
        shieldPrefab.transform.parent = transform;
        shieldPrefab.transform.localPosition = Vector3.zero;
        shieldPrefab.transform.localScale = Vector3.one * Stuff.ShipSize;
        shieldPrefab.renderer.material.SetFloat("_fade_float", 0f);
        shieldPrefab.SetActive(false);

        empPrefab = Resources.Load("_Bundle/ShipsBundle/ultimateEMP/EMPBombPrefab", typeof(GameObject)) as GameObject;
    }

    protected override void Update()
    {
        // This runs before base.Update, so the base class sees the default camera-forward aim
        // point whenever no object is targeted.
        if (hitObject == null)
            alignPoint = Camera.main.transform.position + Camera.main.transform.forward * 99;
        base.Update();
        if (Input.GetButton("Jump") && !CurrentWeapon.Disabled)
        {
            PlayerFire();
        }
        if (!fired)
            hitObject = null;

        // HUD bars take a ratio. For example, 250 armor out of 1000 shows 0.25.
        armorBar.SetNewValue(Armor / MaxArmor);
        shieldBar.SetNewValue(Shield / MaxShield);

        // The shield and EMP spheres are children of the ship, so they are reset to world rotation
        // every frame and do not turn with it.
        shieldPrefab.transform.rotation = Quaternion.identity;
        if(empTransform != null)
            empTransform.rotation = Quaternion.identity;
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
    }

    public override void SelectWeapon(int index)
    {
        base.SelectWeapon(index);
        // Passing true also includes inactive children. Every mesh renderer is switched back on
        // except the ones on objects named "flash" or "light".
        foreach (var item in gameObject.GetComponentsInChildren<MeshRenderer>(true))
        {
            if (item.gameObject.name != "flash" && item.gameObject.name != "light")
                item.enabled = true;
        }
    }

    public override void FitWeapons(params Weapon[] weap)
    {
        base.FitWeapons(weap);
        WeaponIconScale = new float[weap.Length];
        CurrentWeaponIndex = 0;
        for (int i = 0; i < WeaponIconScale.Length; i++)
        {
            WeaponIconScale[i] = 0f;
        }
        WeaponIconScale[0] = 1f;
    }

    /// <summary>
    /// Fraction of the last weapon cooldown still remaining. For example, with a 2 s cooldown and
    /// 0.5 s left, it gives 0.25. The result is clamped to 0..1.
    /// </summary>
    public float WeaponCooldown
    {
        get
        {
            return Mathf.Clamp01((nextFireTime - Time.timeSinceLevelLoad) / prewCooldownTime);
        }
    }

    /// <summary>
    /// Seconds until the next shot, never negative and capped at 60.
    /// </summary>
    public float WeaponCooldownTime
    {
        get
        {
            return Mathf.Clamp(nextFireTime - Time.timeSinceLevelLoad, 0, 60);
        }
    }

    public bool IsInWarp
    {
        get { return isInWarp; }
    }

    public void PlayerFire()
    {
        // Firing is refused if the base `fired` flag is set, during the shield ability, or outside
        // the Play game status.
        if (fired)
            return;
        if (ShieldUltimateStatus == UltimateStatusEnum.Activated)
            return;

        if (GameBehaviour.Instance.GameStatus != GameBehaviour.GameStatusEnum.Play)
            return;

        if (CurrentWeapon.Type == WeaponTypeEnum.Missile)
        {
            // Missiles need a locked target and attack it with a zero offset. No raycast is done
            // and no cooldown is set here.
            if (Controls.instance.currentTarget == null)
                return;

            Attack(Controls.instance.currentTarget, Vector3.zero);
        }
        else
        {
            if (Controls.instance.currentTarget != null)
            {
                hitObject = Controls.instance.currentTarget.transform;
            }
            else
            {
                hitObject = null;
            }

            if (hitObject != null)
            {
                var hitinfo = new RaycastHit();

                Vector3 traceToTarget = hitObject.transform.position - transform.position;
                // Line-of-sight check against layer 10 only. If something on that layer is between
                // the ship and the target, the shot aims at that obstruction and Attack is not
                // called. Control then falls through to FireAnimation.
                if (Physics.Raycast(transform.position, traceToTarget.normalized, out hitinfo, traceToTarget.magnitude, 1 << 10))
                {
                    alignPoint = hitinfo.point;
                    hitObject = hitinfo.transform;
                }
                else
                {
                    alignPoint = hitObject.position;
                    Ship target = hitObject.GetComponent<Ship>();
                    if (target != null)
                    {
                        // alignPoint was just set to the target's position, so this offset is
                        // always Vector3.zero.
                        Attack(target, alignPoint - hitObject.position);
                        return;
                    }
                }
            }
            else
            {
                var hitinfo = new RaycastHit();

                var pos = Camera.main.transform.position + Camera.main.transform.forward * 99;

                // With no locked target, a ray is cast from the camera up to 99 units against
                // layer 8. A Ship hit this way is attacked with the offset from its origin to the
                // hit point.
                if (Physics.Raycast(Camera.main.transform.position, (pos - Camera.main.transform.position).normalized, out hitinfo, 99f, 1 << 8))
                {
                    var shipNear = hitinfo.transform.GetComponent<Ship>();
                    if (shipNear != null)
                    {
                        alignPoint = hitinfo.point;
                        hitObject = hitinfo.transform;
                        Attack(shipNear, alignPoint - hitObject.position);
                        return;
                    }
                }

                pos = Camera.main.transform.position + Camera.main.transform.forward * 99;
                // Otherwise the ship aims at the point 99 units ahead of the camera, or at the
                // first layer-10 object on the way to it.
                if (Physics.Raycast(transform.position, (pos - transform.position).normalized, out hitinfo, 99, 1 << 10))
                {
                    alignPoint = hitinfo.point;
                    hitObject = hitinfo.transform;
                }
                else
                {

                    alignPoint = pos;
                    Debug.DrawLine(pos, transform.position, Color.red, 30);
                }
            }

            // Charger weapons stop once aiming is done. This method neither plays their fire
            // animation nor sets their cooldown.
            if (CurrentWeapon.Type == WeaponTypeEnum.Charger)
                return;

            FireAnimation(alignPoint);

            nextFireTime = Time.timeSinceLevelLoad + CurrentWeapon.Cooldown;
            // The full cooldown is stored so that WeaponCooldown can express the remaining time as
            // a fraction.
            prewCooldownTime = CurrentWeapon.Cooldown;
        }
    }

    /// <summary>
    /// Aims like PlayerFire but takes the target from a square at the screen centre. Its local
    /// hitObject hides the field. It returns the line-of-sight obstruction, the found ship, or else
    /// the layer-10 hit ahead of the camera. When none of these is found it returns null, with
    /// alignPoint at the camera-forward point.
    /// </summary>
    Transform TrueRayAlign()
    {
        Transform hitObject = GetShipInCenter(Screen.height/20f);
        if (hitObject != null)
        {
            var hitinfo = new RaycastHit();
            Vector3 traceToTarget = hitObject.transform.position - transform.position;
            if (Physics.Raycast(transform.position, traceToTarget.normalized, out hitinfo, traceToTarget.magnitude, 1 << 10))
            {
                alignPoint = hitinfo.point;
                return hitinfo.transform;
            }
            else
            {
                alignPoint = hitObject.position;
                return hitObject;
            }
        }

        var hitinfoNew = new RaycastHit();
        var pos = Camera.main.transform.position + Camera.main.transform.forward * 99;

        if (Physics.Raycast(transform.position, (pos - transform.position).normalized, out hitinfoNew, 99, 1 << 10))
        {
            alignPoint = hitinfoNew.point;
            hitObject = hitinfoNew.transform;
        }
        else
            alignPoint = pos;
        return hitObject;
    }

    Transform GetShipInCenter(float radius)
    {
        // The square is 2 × radius on each side, centred on the screen. For example, with a
        // 1080-pixel-high screen the radius is 54, giving a 108 × 108 px square.
        Rect bounds = new Rect(Screen.width / 2 - radius, Screen.height / 2 - radius, radius * 2, radius * 2);
        var objectsInRect = GameBehaviour.Instance.GetObjectsInRect<Ship>(bounds);
        // Takes the first ship in whatever order GetObjectsInRect returns them.
        var ship = objectsInRect.FirstOrDefault();
        return ship != null ? ship.transform : null;
    }

    public override void TakeDamage(float damage, WeaponTypeEnum type, ShipClassEnum damagerClass)
    {
        // Damage is ignored entirely while the shield ability is Activated.
        if (ShieldUltimateStatus == UltimateStatusEnum.Activated)
            return;

        base.TakeDamage(damage, type, damagerClass);
    }

    public void ShieldUltimateActivate()
    {
        // Restarting by name means activating again at any stage, cooldown included, begins the
        // whole sequence from Activated.
        StopCoroutine("ShieldLight");
        StartCoroutine("ShieldLight");
    }

    public void EMPUltimateActivate()
    {
        StopCoroutine("EmpAction");
        // The sphere from an interrupted run is destroyed so that it is not left behind on the
        // ship.
        if (empTransform != null)
            Destroy(empTransform.gameObject);
        StartCoroutine("EmpAction");
    }
    /// <summary>
    /// Maps val from 0..1 to the shader's `_active` value 0..2 and the texture tiling 1..3. For
    /// example, val 0.5 gives `_active` 1 and tiling 2.
    /// </summary>
    void SetSizeForEMP(Renderer rend, float val)
    {
        rend.material.SetFloat("_active", val * 2);
        rend.material.mainTextureScale = new Vector2(1 + val*2, 1 + val*2);

    }
    IEnumerator EmpAction()
    {
        EMPUltimateStatus = UltimateStatusEnum.Activated;

        var emp = Instantiate(empPrefab) as GameObject;
        empTransform = emp.transform;
        empTransform.localScale = Vector3.one;
        empTransform.parent = transform;
        empTransform.localPosition = Vector3.zero;
        var sphereRenderer = empTransform.FindChild("uberbomb_sphere").renderer;

        SetSizeForEMP(sphereRenderer, 0f);

        // Grow phase: over 0.5 s, diff ramps from 0 to 1.
        float duration = 0.5f;
        float endTime = Time.timeSinceLevelLoad + duration;
        while(Time.timeSinceLevelLoad < endTime)
        {
            float diff = 1 - (endTime - Time.timeSinceLevelLoad) / duration;
            SetSizeForEMP(sphereRenderer, diff);
            // Waiting one frame's deltaTime makes each pass take roughly one frame.
            yield return new WaitForSeconds(Time.deltaTime);
        }

        duration = 5f;
        endTime = Time.timeSinceLevelLoad + duration;
        Vector3 resultSize = Vector3.one * 100f;
        SetSizeForEMP(sphereRenderer, 1f);

        // The mobs are listed once, nearest first, when the expansion phase starts. Mobs spawned
        // later are never hit.
        var ships = GameBehaviour.Instance.GetObjects<Mob>().OrderBy(o => Vector3.Distance(o.transform.position, transform.position)).ToList();
        while (Time.timeSinceLevelLoad < endTime)
        {
            // diff falls from 1 to 0, so perc rises from 0 to about sin(1)³ ≈ 0.6. Each frame the
            // scale moves that fraction of the remaining way toward 100, so the sphere accelerates
            // outward while `_active` fades.
            float diff = (endTime - Time.timeSinceLevelLoad) / duration;
            float perc = Mathf.Sin(1 - diff);
            perc = perc * perc * perc;
            empTransform.localScale = Vector3.Lerp(empTransform.localScale, resultSize, perc);
            sphereRenderer.material.SetFloat("_active", diff);

            foreach (var m in ships)
            {
                try
                {
                    if (m == null)
                        continue;

                    var distance = Vector3.Distance(m.transform.position, transform.position);
                    var scale = empTransform.localScale;
                    // The sphere's x scale is used as its reach. A mob counts as hit once its
                    // distance from the ship is below that value.
                    if (distance < scale.x)
                    {
                        // Damage is 500 times the integer value of the ship's class. For example,
                        // a class value of 3 gives 1500.
                        float damage = 500 * (int)Stuff.ShipClass;

                        m.TakeDamage(damage, WeaponTypeEnum.Autocannon, Stuff.ShipClass);
                        // Removing the mob means each one is hit only once. The break is needed
                        // because the list has just been changed mid-foreach. As a result, at most
                        // one mob is hit per frame.
                        ships.Remove(m);

                        var shock = Instantiate(empShock) as GameObject;
                        shock.transform.parent = m.transform;
                        shock.transform.localPosition = Vector3.zero;

                        break;
                    }
                }
                catch (Exception e)
                {
                    // A failure on one mob is logged, and the loop moves on to the next mob.
                    Debug.LogWarning("error in EMP deal damage. " + e.Message);
                }
            }

            yield return new WaitForSeconds(Time.deltaTime);
        }

        // Cleared before the object is destroyed, so Update stops rotating it.
        empTransform = null;

        Destroy(emp);

        // Cooldown phase: EMPUltimateCooldown counts from 1 toward 0 over ultEmpCooldown seconds.
        EMPUltimateStatus = UltimateStatusEnum.Cooldown;
        duration = ultEmpCooldown;
        endTime = Time.timeSinceLevelLoad + duration;
        while (Time.timeSinceLevelLoad < endTime)
        {
            if (EMPUltimateStatus == UltimateStatusEnum.Ready)
            {
                EMPUltimateCooldown = 0;
                break;
            }
            else
            {
                EMPUltimateCooldown = (endTime - Time.timeSinceLevelLoad) / duration;
                yield return new WaitForSeconds(Time.deltaTime);
            }
        }
        EMPUltimateStatus = UltimateStatusEnum.Ready;
    }

    IEnumerator ShieldLight()
    {
        // Runs a 0.5 s fade-in, then 5 s of active shield regeneration, then a 0.5 s fade-out, and
        // finally the cooldown.
        ShieldUltimateStatus = UltimateStatusEnum.Activated;

        shieldPrefab.SetActive(true);

        float duration = 0.5f;
        float endTime = Time.timeSinceLevelLoad + duration;
        while (Time.timeSinceLevelLoad < endTime)
        {
            float diff = 1 - (endTime - Time.timeSinceLevelLoad) / duration;
            shieldPrefab.renderer.material.SetFloat("_fade_float", diff);
            yield return new WaitForSeconds(Time.deltaTime);
        }

        duration = 5f;
        endTime = Time.timeSinceLevelLoad + duration;
        shieldPrefab.renderer.material.SetFloat("_fade_float", 1f);
        while (Time.timeSinceLevelLoad < endTime)
        {
            // Each 0.1 s tick adds 0.3 / 5 = 6% of MaxShield. Over roughly 50 ticks, that is far
            // more than a full refill, so the cap applies.
            Shield += MaxShield * (0.3f / duration);
            if (Shield > MaxShield)
                Shield = MaxShield;

            yield return new WaitForSeconds(0.1f);
        }

        duration = 0.5f;
        endTime = Time.timeSinceLevelLoad + duration;
        while (Time.timeSinceLevelLoad < endTime)
        {
            float diff = (endTime - Time.timeSinceLevelLoad) / duration;
            shieldPrefab.renderer.material.SetFloat("_fade_float", diff);
            yield return new WaitForSeconds(Time.deltaTime);
        }
        // Set exactly to 0 after the fade, because the last frame of the loop can leave a small
        // leftover value.
        shieldPrefab.renderer.material.SetFloat("_fade_float", 0f);
        shieldPrefab.SetActive(false);


        // Same cooldown pattern as EmpAction, driving ShieldUltimateCooldown from 1 toward 0.
        ShieldUltimateStatus = UltimateStatusEnum.Cooldown;
        duration = ultShieldCooldown;
        endTime = Time.timeSinceLevelLoad + duration;
        while (Time.timeSinceLevelLoad < endTime)
        {
            if (ShieldUltimateStatus == UltimateStatusEnum.Ready)
            {
                ShieldUltimateCooldown = 0;
                break;
            }
            else
            {
                ShieldUltimateCooldown = (endTime - Time.timeSinceLevelLoad) / duration;
                yield return new WaitForSeconds(Time.deltaTime);
            }
        }
        ShieldUltimateStatus = UltimateStatusEnum.Ready;
    }
}
