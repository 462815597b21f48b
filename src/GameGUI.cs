/*
 * Draws the in-battle interface with Unity's immediate-mode GUI. Each ship gets a marker with
 * shield and armor bars, a team icon and a class badge compared with the player's ship. There is
 * also a pause menu, and once the game leaves the Play status, a win or fail screen with share and
 * navigation buttons. Each frame Update runs before OnGUI, collects the ships, projects them into
 * GUI coordinates and stores ScreenPos and InScreen on each ship for OnGUI to read. Pause state
 * lives in ShowPause, Time.timeScale and the Controls GUI flag, which PauseSwitch changes
 * together.
 */
using System;
using System.Linq;
using UnityEngine;

public class GameGUI : MonoBehaviour
{
	
	/// <summary>
	/// Rebuilt every Update from the game's ship list; OnGUI draws one marker per non-null entry.
	/// </summary>
	private Ship[] ingameObjects;
	private Texture2D winPic;
	private Texture2D failPic;
	
	private Texture2D shipIconEnemy;
	private Texture2D shipIconAlly;
	private Texture2D shipIconNone;
	
	private Texture2D armorTexture;
	private Texture2D shieldTexture;
	private Texture2D lerpTexture;
	
	/// <summary>
	/// The badge is picked by comparing a ship's class with the player's class: same, lower or
	/// higher.
	/// </summary>
	private Texture2D classSame;
	private Texture2D classLow;
	private Texture2D classHight;
	
	private GUISkin skin;
	
	/// <summary>
	/// True while the pause menu is open; set only through PauseSwitch so it stays in step with
	/// time scale and the controls GUI.
	/// </summary>
	private bool ShowPause = false;
	
	private void Start()
	{
		skin = Resources.Load("Skin") as GUISkin;
		
		shipIconEnemy = Resources.Load("Textures/GUI/game/target_enemy", typeof (Texture2D)) as Texture2D;
		shipIconAlly = Resources.Load("Textures/GUI/game/target_friendly", typeof (Texture2D)) as Texture2D;
		shipIconNone = Resources.Load("Textures/GUI/game/target_neitral", typeof (Texture2D)) as Texture2D;
		
		armorTexture = Resources.Load("Textures/GUI/game/progressbar_hp", typeof (Texture2D)) as Texture2D;
		shieldTexture = Resources.Load("Textures/GUI/game/progressbar_shields", typeof (Texture2D)) as Texture2D;
		lerpTexture = Resources.Load("Textures/GUI/game/lerp", typeof (Texture2D)) as Texture2D;
		
		winPic = Resources.Load("Textures/GUI/end_game/win", typeof (Texture2D)) as Texture2D;
		failPic = Resources.Load("Textures/GUI/end_game/loose", typeof (Texture2D)) as Texture2D;
		
		classLow = Resources.Load("Textures/GUI/game/ship_class_1", typeof (Texture2D)) as Texture2D;
		classSame = Resources.Load("Textures/GUI/game/ship_class_2", typeof (Texture2D)) as Texture2D;
		classHight = Resources.Load("Textures/GUI/game/ship_class_3", typeof (Texture2D)) as Texture2D;
	}

	/// <summary>
	/// Called from OnGUI whenever the status is not Play. A win shows share buttons carrying the
	/// mission name. A loss shows them only in survival mode, carrying the survival score. Both end
	/// with a bottom row of Back plus Next (win) or Replay (loss).
	/// </summary>
	private void DrawWindow() 
	{
		bool isWin = GameBehaviour.Instance.GameStatus == GameBehaviour.GameStatusEnum.Win;
		if (isWin) 
		{
			GUI.DrawTexture(new Rect(0.0f, 0.0f, Screen.width, Screen.height), winPic, ScaleMode.ScaleAndCrop);
			GUI.Label(new Rect(0, Screen.height * .48f, Screen.width, Screen.height * .05f), L._("win"), "H1.Center");	
			
			// Share buttons are squares a tenth of the screen height, stacked in a left column and
			// centred vertically by the flexible spaces; at 1080 px each is 108 px with 32.4 px
			// gaps.
			float offset = Screen.height * .1f;
			GUILayoutOption[] buttonOptions = {GUILayout.Height(offset), GUILayout.Width(offset)};
			
			GUILayout.BeginArea (new Rect(offset * .3f, 0, offset, Screen.height));		
				
				GUILayout.FlexibleSpace();
				
				if (GUILayout.Button(string.Empty, "vkButton", buttonOptions))
				{
					Application.OpenURL(Options.Instance.WinTextVk(GameInfo.Instance.Mission.Name, 0));
				}
				
				GUILayout.Space(offset * 0.3f);			
				
				if (GUILayout.Button(string.Empty, "fbButton", buttonOptions))
				{
					Application.OpenURL(Options.Instance.WinTextFacebook(GameInfo.Instance.Mission.Name, 0));
				}
				
				GUILayout.Space(offset * 0.3f);
				
				if (GUILayout.Button(string.Empty, "twButton", buttonOptions))
				{
					Application.OpenURL(Options.Instance.WinTextTwitter(GameInfo.Instance.Mission.Name, 0));
				}
				
				GUILayout.FlexibleSpace();			
				
			GUILayout.EndArea();
		}
		else 
		{
			GUI.DrawTexture(new Rect(0.0f, 0.0f, Screen.width, Screen.height), failPic, ScaleMode.ScaleAndCrop);
			GUI.Label(new Rect(0, Screen.height * .26f, Screen.width, Screen.height * .05f), L._("fail"), "H1.Center");	
			
			if (GameInfo.Instance.GameType == GameInfo.GameTypeEnum.Survival)
			{
				GameSurvival gameSurvival = GameBehaviour.Instance.CurrentLevelClass as GameSurvival;
				
				float offset = Screen.height * .1f;
				GUILayoutOption[] buttonOptions = {GUILayout.Height(offset), GUILayout.Width(offset)};
				
				GUILayout.BeginArea (new Rect(offset * .3f, 0, offset, Screen.height));		
				
					GUILayout.FlexibleSpace();
				
					if (GUILayout.Button(string.Empty, "vkButton", buttonOptions))
					{
						Application.OpenURL(Options.Instance.SurvivalTextVk(gameSurvival.score, 0));
					}
				
					GUILayout.Space(offset * 0.3f);			
				
					if (GUILayout.Button(string.Empty, "fbButton", buttonOptions))
					{
						Application.OpenURL(Options.Instance.SurvivalTextFacebook(gameSurvival.score, 0));
					}
				
					GUILayout.Space(offset * 0.3f);
				
					if (GUILayout.Button(string.Empty, "twButton", buttonOptions))
					{
						Application.OpenURL(Options.Instance.SurvivalTextTwitter(gameSurvival.score, 0));
					}
				
					GUILayout.FlexibleSpace();
				
				GUILayout.EndArea();
			}
		}		

		// The bottom row is 0.9 of the screen height wide and centred, with each button 45% of
		// that; at 1080 px the row is 972 px and each button 437.4 px.
		float wOffset = Screen.height * .9f;
		GUILayout.BeginArea(new Rect(Screen.width / 2 - wOffset / 2, 0, wOffset, Screen.height));		
			GUILayout.FlexibleSpace();
			GUILayout.BeginHorizontal();
				GUILayoutOption[] options = { GUILayout.Width(wOffset * .45f), GUILayout.Height( wOffset* .12f)};
				if (GUICustom.Button(L._("back"), options)) 
				{
					LoadSceneManager.LoadScene("main");
				}
				GUILayout.FlexibleSpace();
	        		if (isWin) {
	            			if (GUICustom.Button(L._("next"), options)) {
						// Records the mission just won in Campaign.PrewMission before the campaign
						// scene loads.
						Campaign.PrewMission = GameInfo.Instance.Mission;
						LoadSceneManager.LoadScene("campaign");
				}
				} else {
					if (GUICustom.Button("Replay", options)) {
						LoadSceneManager.LoadScene("game");
				}
				}
				
			GUILayout.EndHorizontal();
			GUILayout.Space(Screen.height * .05f);
		GUILayout.EndArea();
	}
	
	
	/// <summary>
	/// Shows a promo if one is ready, else a video ad if one is ready, and runs callback from that
	/// display's completion handler; with neither ready, callback runs at once.
	/// </summary>
	public static void ShowAd(Action callback)
    {
        if (DalriVex.Center.SGPromo.IsPromoReady)
        {
            DalriVex.Center.SGPromo.ShowPromo((result) =>
            {
                Debug.Log("Promo status: " + result.ToString());
                callback();
            });
        }
        else if (DalriVex.Center.SGAds.IsVideoReady(false))
        {
            DalriVex.Center.SGAds.ShowVideo(
                false,
                (result) =>
                {
                    callback();
                });
        }
        else
        {
            callback();
        }
    }
	
	/// <summary>
	/// Restores time scale 1 and the controls GUI when this component is destroyed, e.g. after
	/// Leave loads another scene while time is frozen at 0.
	/// </summary>
	private void OnDestroy()
	{
		PauseSwitch(false);
	}
	
	/// <summary>
	/// Pausing sets timeScale to 0 and hides the controls GUI; unpausing restores timeScale 1 and
	/// the controls GUI.
	/// </summary>
	private void PauseSwitch(bool value)
	{
		if(value)
		{
			Time.timeScale = 0;
		}
		else
		{
			Time.timeScale = 1;
		}
		
		Controls.instance.GUIEnabled(!value);
		
		ShowPause = value;
	}
	
	private void OnGUI()
	{
        // Nothing is drawn while the promo banner is showing.
        if (DalriVex.Center.SGPromo.IsShowingBanner)
            return;

		GUI.skin = skin;
		OptionsBehaviour.CheckFonts();
		
		// Any status other than Play means the game has ended, and only the end window is drawn.
		if (GameBehaviour.Instance.GameStatus != GameBehaviour.GameStatusEnum.Play)
		{
			DrawWindow();
			LoadSceneManager.DrawProgressbar();
			return;
		}
		
		// Reached when paused or hidden with F12: markers are skipped. The pause window is still
		// drawn here because pausing itself disables the controls GUI.
		if(!Controls.instance.IsGuiEnabled)
		{
			if(ShowPause)
			{
				DrawPauseWindow();
			}
				
			return;
		}
		
		// Base marker size is 15% of the screen height, e.g. 162 px at 1080.
		float ps = Screen.height * .15f;
		Vector2 scrCent = new Vector2(Screen.width / 2, (Screen.height) / 2);
		
		ShipClassEnum playerClass = GameBehaviour.Instance.PlayerShip.Stuff.ShipClass;
		

        // The is-check also drops null entries from the list.
        foreach (Ship ship in ingameObjects.Where(o => o is Ship).Select(o => o as Ship))
		{
			float distance = Vector2.Distance(ship.ScreenPos, scrCent);
			float scrCentYHalf = (Screen.height) / 2f;
			// Markers shrink linearly with distance from the screen centre, measured in half
			// screen heights and clamped to 0.5..1. At 1080 px a ship 135 px from centre gets 1 -
			// 135/540 = 0.75, a 121 px panel and 12 px bars; any ship 270 px or farther gets 0.5.
			float scale = Mathf.Clamp(1 - distance / scrCentYHalf, 0.5f, 1);
			if (ship.Team == ShipTeamEnum.Ally)
			{
				// Allied markers are always full size.
				scale = 1;
			}
			
			int shipPanelSize = (int)(ps * scale);
			int lineHeight =  (int)(ps * 0.1f * scale);
			
			// The panel is centred horizontally on the ship; y sits one bar height above the
			// panel's top edge, where the bars go.
			int x = (int)(ship.ScreenPos.x - shipPanelSize /2);
			int y = (int)(ship.ScreenPos.y - shipPanelSize /2 - lineHeight);
		
			// Ships with shields get two bars, shield above armor, each half a bar from y;
			// otherwise a single armor bar sits at y. The third argument is the recently lost
			// share, taken from the Lerp values.
			if (ship.MaxShield != 0)			
			{		
				DrawObjectBar(new Rect(x, y  - lineHeight/2, shipPanelSize, lineHeight), ship.Shield/ship.MaxShield, (ship.LerpShield - ship.Shield)/ship.MaxShield, shieldTexture);
				DrawObjectBar(new Rect(x, y + lineHeight/2, shipPanelSize, lineHeight), ship.Armor/ship.MaxArmor, (ship.LerpArmor - ship.Armor)/ship.MaxArmor, armorTexture);
			}
			else
			{
				DrawObjectBar(new Rect(x, y, shipPanelSize, lineHeight), ship.Armor/ship.MaxArmor, (ship.LerpArmor - ship.Armor)/ship.MaxArmor, armorTexture);				
			}
			
			if (ship.Team == ShipTeamEnum.Enemy) 
			{	
				// Icon height is panel/1.61 and its top sits half that height above ScreenPos.y,
				// so the icon is centred vertically on the ship.
				GUI.DrawTexture(new Rect(x, ship.ScreenPos.y - shipPanelSize/3.22f, shipPanelSize, shipPanelSize/1.61f), shipIconEnemy);
			} 
			else if (ship.Team == ShipTeamEnum.Ally) 
			{
				GUI.DrawTexture(new Rect(x, ship.ScreenPos.y - shipPanelSize/3.22f, shipPanelSize, shipPanelSize/1.61f), shipIconAlly);
			}
			else
			{
				GUI.DrawTexture(new Rect(x, ship.ScreenPos.y - shipPanelSize/3.22f, shipPanelSize, shipPanelSize/1.61f), shipIconNone);
			}
			
			// The class badge sits above the marker, and enum order decides lower or higher; ships
			// of class None get no badge.
			if (ship.Stuff.ShipClass != ShipClassEnum.None)
			{
				Rect classRect = new Rect(x, ship.ScreenPos.y - shipPanelSize * .9f, shipPanelSize, shipPanelSize * .25f);
				
				if(ship.Stuff.ShipClass == playerClass)
				{
					GUI.DrawTexture(classRect, classSame);
				}
				else if(ship.Stuff.ShipClass < playerClass)
				{
					GUI.DrawTexture(classRect, classLow);
				}
				else if(ship.Stuff.ShipClass > playerClass)
				{
					GUI.DrawTexture(classRect, classHight);
				}
			}
		}
		
		// The on-screen menu button appears only when the MenuButton option is off; Escape pauses
		// either way.
		if(!Options.Instance.MenuButton)
		{
			float bOffset = Screen.height * .2f;
			if(GUI.Button(new Rect(0f, Screen.height * .03f, bOffset, bOffset), string.Empty, "menuButton"))
			{
				PauseSwitch(true);
			}
		}
		
		
		if(ShowPause)
		{
			DrawPauseWindow();
		}
		
		LoadSceneManager.DrawProgressbar();
	}
	
	/// <summary>
	/// Draws a centred panel, 40% of the screen width, with effect and music toggles bound straight
	/// to Options fields, a Leave button that exits the mission and a Back button that saves
	/// options and unpauses.
	/// </summary>
	private void DrawPauseWindow()
	{
		float bHeight = Screen.height * .1f;
		float window = Screen.width * .4f;
		int margin = (int)(bHeight * .5f);
		
		GUILayoutOption[] baseOptions = { GUILayout.Height(bHeight), GUILayout.ExpandWidth(true)};
		
		GUIStyle bigStyle = new GUIStyle("box");
		bigStyle.padding = new RectOffset(margin, margin, margin, margin);
		
		GUILayout.BeginArea(new Rect(Screen.width / 2 - window * .5f, 0, window, Screen.height));
		
		GUILayout.FlexibleSpace();
		GUILayout.BeginVertical(bigStyle);
		
        Options.Instance.Effects = GUILayout.Toggle(Options.Instance.Effects, L._("seffects"), GUI.skin.button, baseOptions);
        Options.Instance.Music = GUILayout.Toggle(Options.Instance.Music, L._("music"), GUI.skin.button, baseOptions);

		GUILayout.Space(10);
		
		if (GUICustom.Button(L._("leave"), baseOptions)) 
		{
			ExitMission();
		}
		
		GUILayout.Space(10);
		
		if (GUICustom.Button(L._("back"), baseOptions)) 
		{
			Options.Instance.Save();			
			PauseSwitch(false);
		}
		
		GUILayout.EndVertical();
		GUILayout.FlexibleSpace();
		GUILayout.EndArea();	
		
		// This invisible full-screen button comes after the panel, so the panel's controls take
		// their clicks first; a click anywhere else saves options and closes the pause.
		if(GUI.Button(new Rect(0f, 0f, Screen.width, Screen.height), string.Empty, GUIStyle.none))
		{
			Options.Instance.Save();
			PauseSwitch(false);
		}
	}
	
	/// <summary>
	/// Draws the background, then the texture clipped by a group to val (clamped 0..1) of the
	/// width, so it is cut rather than squashed, then the lerp texture after the fill. With width
	/// 120, armor 60 of 100 and lerp armor 80: w = 72 and wl = 24, drawn from x + 72.
	/// </summary>
	private void DrawObjectBar(Rect pos, float val, float lerpVal, Texture2D texture)
	{
		val = Mathf.Clamp01(val);
		
		int w = (int)(pos.width * val);
		int wl = (int)(pos.width * lerpVal);
		
		GUI.Label(pos, string.Empty, "objectBarBG");
		
		GUI.BeginGroup(new Rect(pos.x, pos.y, w, pos.height));
		GUI.DrawTexture(new Rect(0, 0, pos.width, pos.height), texture);
		GUI.EndGroup();
		
		GUI.DrawTexture(new Rect(pos.x + w, pos.y, wl, pos.height), lerpTexture);
	}
	
	/// <summary>
	/// Also handles hotkeys: F12 hides the controls GUI, F11 shows it, and Escape toggles pause.
	/// </summary>
	private void Update()
	{
        ingameObjects = GameBehaviour.Instance.GetObjects<Ship>().ToArray();
		
		foreach(Ship io in ingameObjects)
		{
			if(io == null)
				continue;
			
			bool inScreen;
            var s = NormalizeScreenCoords(Camera.main.WorldToScreenPoint(io.transform.position), out inScreen);
			
			// WorldToScreenPoint counts y from the bottom and GUI counts from the top, so y is
			// flipped.
			io.ScreenPos = new Vector2(s.x, Screen.height - s.y);
			io.InScreen = inScreen;
		}
		
		if(Input.GetKeyDown(KeyCode.F12))
		{
			Controls.instance.GUIEnabled(false);
		}
		
		if(Input.GetKeyDown(KeyCode.F11))
		{
			Controls.instance.GUIEnabled(true);
		}
		
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			PauseSwitch(!ShowPause);
		}
	}
	
	/// <summary>
	/// Survival games return to ship selection; all others return to the campaign scene.
	/// </summary>
	private void ExitMission()
	{
		MusicManager.Instance.PlayClick();
		
		if(GameBehaviour.Instance.CurrentLevelClass is GameSurvival)
			LoadSceneManager.LoadScene("ship_select");
		else
			LoadSceneManager.LoadScene("campaign");
	}
	
    /// <summary>
    /// Keeps a screen point 8 px inside the edges and reports whether it was on screen. Points
    /// behind the camera are moved to the opposite edge on each axis; on 1920x1080, x = 1500, y =
    /// 300 becomes x = 8, y = 1072. A coordinate exactly at the centre stays.
    /// </summary>
    private Vector3 NormalizeScreenCoords(Vector3 coords, out bool inScreen)
    {
        var result = coords;
        inScreen = true;
        //screenPos for objects on back of camera has negative Z
        if (coords.z < 0)
		{
            inScreen = false;
            
			if(coords.x > Screen.width / 2f)
				result.x = 8;
			if(coords.y > Screen.height / 2f)
				result.y = 8;
			if(coords.x < Screen.width / 2f)
				result.x = Screen.width - 8;
			if(coords.y < Screen.height / 2f)
				result.y = Screen.height - 8;
		}
        else
        {
            if (result.x > Screen.width)
			{
                result.x = Screen.width - 8;
                inScreen = false;
            }

            if (result.y > Screen.height)
			{
                result.y = Screen.height - 8;
                inScreen = false;
            }

            if (result.y < 0)
			{
                result.y = 8;
                inScreen = false;
            }

            if (result.x < 0)
			{
                result.x = 8;
                inScreen = false;
            }
        }

        return result;
    }
}
