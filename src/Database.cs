/*
 * Keeps fixed stat tables behind a singleton created on first access: player and enemy ships keyed
 * by integer id, and other objects keyed by ActiveObjectsEnum. Lookups index the dictionaries
 * directly, so a missing key throws KeyNotFoundException. Each ShipRecord derives its damage per
 * second and size from its ship class.
 */
using UnityEngine;
using System.Collections.Generic;

public class Database
{
	static Database instance;
	Dictionary<int, ShipRecord> ships;
	Dictionary<ActiveObjectsEnum, ShipRecord> activeObjects;
	
	public Database()
	{
		// Constructor arguments are id, class, shield, then armor: ship 8 has 100 shield and 700
		// armor.
		ships = new Dictionary<int, ShipRecord> { 
		{0, new ShipRecord(0 , ShipClassEnum.Frigate,      400f,  400f )},
		{1, new ShipRecord(1 , ShipClassEnum.Frigate,      400f,  400f )},  
		{2, new ShipRecord(2 , ShipClassEnum.Cruiser,      1200f, 1200f)},
		{3, new ShipRecord(3 , ShipClassEnum.Cruiser,      1200f, 1200f)},
		{4, new ShipRecord(4 , ShipClassEnum.BattleCruiser,2500f, 2500f)},
		{5, new ShipRecord(5 , ShipClassEnum.BattleCruiser,2500f, 2500f)},
		{6, new ShipRecord(6 , ShipClassEnum.Lincor,	     4000f, 4000f)},
		{7, new ShipRecord(7 , ShipClassEnum.Lincor,       4000f, 4000f)},
		
		{8,  new ShipRecord(8 , ShipClassEnum.Frigate,       100f,   700f )},
		{9,  new ShipRecord(9 , ShipClassEnum.Cruiser,       400f,  2000f )},
		{10, new ShipRecord(10 , ShipClassEnum.BattleCruiser,800f,  4200f )},
		{11, new ShipRecord(11 , ShipClassEnum.Lincor,       800f,  7200f )}
		};
		
		activeObjects = new Dictionary<ActiveObjectsEnum, ShipRecord> 
		{
		{ActiveObjectsEnum.Beacon,  new ShipRecord(0, ShipClassEnum.None ,300f, 15000f )},
		{ActiveObjectsEnum.Turret,  new ShipRecord(1, ShipClassEnum.Structure,300f, 300f )},		
		{ActiveObjectsEnum.WarpGate,new ShipRecord(2, ShipClassEnum.None ,300f, 300f )},
		{ActiveObjectsEnum.Missile, new ShipRecord(3, ShipClassEnum.None ,0f, 300f )},
		{ActiveObjectsEnum.Industrial, new ShipRecord(4, ShipClassEnum.Structure ,1000f, 100000f )}
		};
	}
	
	public static Database Instance
	{
		get{ if(instance== null){instance = new Database();}return instance;}
	}
	
	public ShipRecord GetShipById(int id)
	{
		// Throws KeyNotFoundException for any id outside 0 to 11.
		return ships[id];
	}
	
	public ShipRecord GetObjectByType(ActiveObjectsEnum type)
	{
		return activeObjects[type];
	}
}

public class ShipRecord
{
	public int Id;
	public ShipClassEnum ShipClass;
	public float MaxArmor;
	public float MaxShield;
	public float ActualDPS;
	
	/// <summary>
	/// Shield comes before armor here. Classes other than the four listed keep ActualDPS at 0, e.g.
	/// Structure and None.
	/// </summary>
	public ShipRecord(int id, ShipClassEnum shipclass, float shield, float armor)
	{
		Id = id;
		ShipClass = shipclass;
		MaxArmor = armor;
		MaxShield = shield;
		if(ShipClass == ShipClassEnum.Frigate){ ActualDPS = 40f;}
		if(ShipClass == ShipClassEnum.Cruiser){ ActualDPS = 120f;}
		if(ShipClass == ShipClassEnum.BattleCruiser){ ActualDPS = 250f;}
		if(ShipClass == ShipClassEnum.Lincor){ ActualDPS = 400f;}
	}
	
	/// <summary>
	/// Classes without their own case, such as None and Structure, get size 4.
	/// </summary>
	public float ShipSize
	{
		get{
			if(ShipClass == ShipClassEnum.Frigate){ return 0.5f;}
			if(ShipClass == ShipClassEnum.Cruiser){ return 1.0f;}
			if(ShipClass == ShipClassEnum.BattleCruiser){ return 1.5f;}
			if(ShipClass == ShipClassEnum.Lincor){ return 2.5f;}
			return 4f;
		}
	}
}
