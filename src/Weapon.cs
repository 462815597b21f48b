/*
 * Fills in display data for one weapon type: cooldown in seconds, an icon from Resources and a
 * localized name.
 */
using System;
using UnityEngine;
public class Weapon
{
    public WeaponTypeEnum Type;
    public string Name;
    /// <summary>
    /// Damage is never set in this constructor and stays 0; Disabled starts false.
    /// </summary>
    public float Damage;
    public float Cooldown;
    public Texture2D Icon;
    public bool Disabled;

    public Weapon(WeaponTypeEnum type)
    {
        Type = type;
        if (Type == WeaponTypeEnum.Laser)
        {
            Cooldown = 3;
            Icon = Resources.Load("Textures/Items/laser_gun") as Texture2D;
            Name = L._("laser");
        }
        else if (Type == WeaponTypeEnum.Autocannon)
        {
            Cooldown = 1;
            Icon = Resources.Load("Textures/Items/autocannon") as Texture2D;
            Name = L._("autocannon");
        }
        else if (Type == WeaponTypeEnum.Missile)
        {
            Cooldown = 2;
            Icon = Resources.Load("Textures/Items/rocketlauncher") as Texture2D;
            Name = L._("missile");
        }
        else if (Type == WeaponTypeEnum.Charger)
        {
            Cooldown = 5;
            Icon = Resources.Load("Textures/Items/shields_d") as Texture2D;
            Name = L._("power_gun");
        }
        else
        {
            // None or any other value only logs an error and leaves Name, Icon and Cooldown unset.
            Debug.LogError("Wrong WeaponType: " + Type);
        }
    }
}
