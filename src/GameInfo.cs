/*
 * Holds the selected game type and mission behind a static slot, which stays null until some
 * caller assigns it.
 */
using UnityEngine;

public class GameInfo {
	public enum GameTypeEnum 
	{
		Campaign=0,
		Survival=1
	}

	private static GameInfo instance;

	public static GameInfo Instance {
		get {
			return instance;
		}
		set {
			instance = value;
		}
	}

	/// <summary>
	/// Defaults to Campaign, the enum's zero value, when built with the empty constructor.
	/// </summary>
	public GameTypeEnum GameType {get;set;}
	public MissionClass Mission {get;set;}

	public GameInfo () {
	
	}

	public GameInfo (GameTypeEnum gameType, MissionClass mission) : this () {
		GameType = gameType;
		this.Mission = mission;

	}
}
