/*
 * Manages one gun slot on a ship. LoadGun swaps in a weapon prefab from Resources. The Align
 * methods turn a target point, rotation or direction into the yaw and pitch handed to the Gun
 * component. Points and rotations go through AlignGunDirection. It sets the flare length, turns
 * the vector into this slot's local space, and parks the gun when the target is too far below.
 * LoadGun must run first, because it sets parent_ship, which AlignGunDirection reads. AnimateShot
 * stores shooting, and the Gun receives it on the next aim.
 */
using UnityEngine;

public class GunPlaceholder : MonoBehaviour
{
    public bool Movable = true;
    GameObject parent_ship;

    GameObject gun;
    Gun gunscript;

    internal bool parked;
    internal bool shooting;

    public void LoadGun(WeaponTypeEnum weapon)
    {
        parent_ship = transform.parent.gameObject;
        if (gun != null)
        {
            Destroy(gun);
            gun = null;
            gunscript = null;
        }
        if (weapon == WeaponTypeEnum.None)
        {
            return;
        }
        int id = (int)weapon;

        // The enum's numeric value picks the prefab, so weapon 3 loads weapon_3.
        GameObject damn_prefab = Resources.Load("_Bundle/ShipsBundle/Guns/Prefabs/weapon_" + id) as GameObject;
        this.gun = Instantiate(damn_prefab) as GameObject;
        // The gun takes the slot name from its 15th character on, so a slot name shorter than 14
        // characters makes Substring throw.
        this.gun.name = "Gun" + this.gameObject.name.Substring(14);
        this.gun.transform.parent = transform;
        this.gun.transform.localPosition = Vector3.zero;
        this.gun.transform.localRotation = Quaternion.identity;
        this.gun.transform.localScale = Vector3.one;

        this.gunscript = this.gun.GetComponent<Gun>();

        // Aims once with a zero-length vector so the new gun gets a pose and flare length from
        // AlignGunDirection.
        this.AlignGunQuaternion(Quaternion.identity, 0.0f);
        shooting = false;
    }

    public void AnimateShot(bool active)
    {
        if (this.gunscript == null)
        {
            return;
        }
        this.shooting = active;
    }

    public void AlignGunPoint(Vector3 point)
    {
        if (gun == null)
        {
            return;
        }
        // This subtracts the ship's position, not the slot's; AlignGunDirection then removes the
        // slot's offset.
        var local_position = point - this.transform.parent.position;
        this.AlignGunDirection(local_position);
    }

    public void AlignGunQuaternion(Quaternion rotation, float falloff)
    {
        if (gun == null)
        {
            return;
        }
        // falloff sets the length of the aim vector, and with it the flare length.
        Vector3 global = rotation * Vector3.forward * falloff;
        this.AlignGunDirection(global);
    }

    public void AlignGunDirection(Vector3 global_direction)
    {
        if (gun == null)
        {
            return;
        }
        if (gunscript == null)
        {
            return;
        }

        // Removes the slot's offset on the ship, rotated by the ship's local rotation, so the
        // vector runs from the slot toward the target.
        global_direction -= parent_ship.transform.localRotation * transform.localPosition;

        // The flare length is the distance in units of this slot's z scale: 20 units with a z
        // scale of 2 gives 10.
        this.gunscript.FlareScale(global_direction.magnitude / transform.localScale.z);

        Vector3 local_direction = transform.InverseTransformDirection(global_direction);

        local_direction.Normalize();

        float Y = Trigonometry.GetAngleByCoords(local_direction.x, local_direction.z);
        Y = Trigonometry.FormatAngleNegative(-Y + 90);

        // After normalizing, y is the sine of the elevation, in -1..1.
        float X = local_direction.y;

        // A target lower than about -11.5 degrees (sine under -0.2) parks the gun at zero yaw and
        // pitch and keeps its flash off.
        if (X < -0.2f)
        {
            Y = 0;
            X = 0;
            this.parked = true;
        }
        else
        {
            this.parked = false;
        }

        // Pitch is the negative elevation in degrees, so a target above the slot gives a negative
        // x rotation.
        var euler = new Vector3(Trigonometry.FromRadToDeg(-Mathf.Asin(X)), Y, 0);
        // A fixed gun fires whether parked or not and keeps its pose.
        if (gunscript.dont_rotate)
        {
            gunscript.shooting = this.shooting;
        }
        else
        {
            gunscript.shooting = this.shooting && !this.parked;
            gunscript.SetNewRotation(euler);
        }
    }
}
