/*
 * Declares shared enums for weapons, ship teams, ship classes, ultimate states and active objects,
 * plus an interface for objects shown as screen icons.
 */
using UnityEngine;

public enum WeaponTypeEnum
{
	None,
	Autocannon,
	Laser,
	Missile,
    Charger
}

public enum ShipTeamEnum 
{
	None,
	Enemy,
	Ally
}

public enum ShipClassEnum
{
	None,
    Frigate,
	Cruiser,
	BattleCruiser,
	Lincor,
	Structure
}

public enum UltimateStatusEnum
{
	None,
	Disabled,
	Ready, 
	Activated, 
	Cooldown
}

public enum ActiveObjectsEnum
{
	None,
	Beacon,
	Missile,
	WarpGate,
	Turret,
	Industrial
}

public interface IIconObject
{
	//[X, Y]
	Vector2 ScreenPos { get; set; }
	bool InScreen { get; set; }
	Transform Trans { get; }
}
