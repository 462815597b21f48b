/*
 * Runs the campaign menu scene: it builds sixteen missions in four chapters and shows them as a
 * chapter list, with missions unlocked up to one past the saved progress. Picking a mission starts
 * an asynchronous load of its level prefab, then shows a briefing page and an equipment page.
 * drawMission is the page index shared by OnGUI, DrawMission and Update, where Escape steps back
 * one page. The equipment page's Next button only sets go; Go, run from FixedUpdate, shows an ad
 * and then starts the game scene with a new GameInfo for currentLevel.
 */
using UnityEngine;
using System.Collections.Generic;
using DalriVex.Center;

public class Campaign : MonoBehaviour
{
	/// <summary>
	/// When this is non-null at Start, the screen opens on the briefing of the mission after it;
	/// Start then clears it, so it takes effect once.
	/// </summary>
	public static MissionClass PrewMission;
	/// <summary>
	/// Page index: 0 is the chapter list, 1 the briefing and 2 the equipment page.
	/// </summary>
	int drawMission;
	GUISkin skin;
	MissionClass currentLevel;
	Vector2 missionScrollPos;
	List<ChapterClass> Chapters;
	/// <summary>
	/// Read from the stored "progress" key; mission buttons are enabled for Id up to progress + 1.
	/// </summary>
	int progress;
	Texture2D ultShieldTexture, ultEMPTexture;
	/// <summary>
	/// DrawMission waits on this request and takes the level prefab from its asset.
	/// </summary>
	ResourceRequest loadMissionRequest;
	
	/// <summary>
	/// Cleared once the game scene load starts, which disables every later control on this screen.
	/// </summary>
	bool guiEnabled = true;
	/// <summary>
	/// Set by the equipment page's Next button and consumed by Go on the next FixedUpdate.
	/// </summary>
	bool go = false;
	/// <summary>
	/// The position returned by BeginScrollView is not stored, so this value is passed in unchanged
	/// every frame.
	/// </summary>
	Vector2 scroll = new Vector2(9999,9999);
	/// <summary>
	/// Measured during Repaint and used by later calls to place the title image; until the first
	/// Repaint it is all zeros.
	/// </summary>
	Rect ImageRect;

	void Start()
	{
		ultShieldTexture = Resources.Load("Textures/GUI/uber_shields") as Texture2D;
		ultEMPTexture = Resources.Load("Textures/GUI/uber_bomb") as Texture2D;
		skin = Resources.Load ("Skin") as GUISkin;
		progress = PlayerPrefsFile.GetInt("progress", 0);
		Chapters = new List<ChapterClass> { new ChapterClass(), new ChapterClass(), new ChapterClass(), new ChapterClass() };
		// Ids run 1 to 16, and (i - 1) / 4 groups them four per chapter: i = 4 gives chapter 0, i
		// = 5 gives 1, i = 16 gives 3.
		for(int i = 1; i < 17; i ++)
		{
			int chapter = (i - 1) / 4 ;
			MissionClass mission = new MissionClass();
			mission.Id = i;
			mission.ChapterId = chapter;
			mission.Name = L._("mission_title_" + i);
			Chapters[chapter].Missions.Add(mission);
		}
		if(PrewMission != null)
		{
			// After mission 16 no mission 17 exists, so the lookup returns null and the screen
			// stays on the chapter list.
			currentLevel = GetMissionById(PrewMission.Id + 1);
			if (currentLevel == null) {
				Debug.Log ("gameover");
				return;
			}
			loadMissionRequest = Resources.LoadAsync<GameObject>("_Bundle/LevelsBundle/Levels/" + string.Format("prefab_level_{0}", currentLevel.Id));
				
			// With Prefab null, DrawMission fills it from this new request.
			currentLevel.Prefab = null;
				
			// Goes straight to the briefing; PrewMission is cleared so a later visit to this scene
			// opens on the chapter list.
			drawMission = 1;
			PrewMission = null;
		}
	}

	/// <summary>
	/// Searches every chapter in order and returns null when no mission has the id.
	/// </summary>
	MissionClass GetMissionById(int id)
	{
		foreach(ChapterClass chapter in Chapters)
		{
			foreach(MissionClass mission in chapter.Missions)
			{
				if(mission.Id == id)
				{
					return mission;
				}
			}
		}
		return null;
	}

	void FixedUpdate()
	{
		Go();
	}

	void Update()
	{
		// Ignored while the plugin manager waits for a result; otherwise it goes back one page, or
		// leaves for "main" from the chapter list.
		if (Input.GetKeyDown(KeyCode.Escape) && !PluginManagerClass.Instance.isWaitResult)
        {
			MusicManager.Instance.PlayClick();
            if (drawMission > 0)
            {
                drawMission--;
            }
            else
            {
                Application.LoadLevel("main");
            }
        }
	}

	void OnGUI()
	{
		// While the promo banner is showing, this screen draws nothing.
		if (DalriVex.Center.SGPromo.IsShowingBanner) {
			return;
		}

		GUI.skin = skin;
		OptionsBehaviour.CheckFonts();
		
		if (PluginManagerClass.Instance.isWaitResult)
		{
			LoadSceneManager.ForceShowProgressbar();
			return;
		}
		
		GUI.enabled = guiEnabled;
		
		// The briefing and equipment pages replace the chapter list completely.
		if (drawMission > 0)
		{
			DrawMission();
			return;
		}
		
		float height = Screen.height * 0.1f;
		float width = Screen.width * 0.4f;
		
		GUILayout.BeginArea(new Rect(Screen.width / 2 - width / 2, 0, width, Screen.height));
		GUILayout.BeginVertical();

		// SCROLLVIEW
		GUILayout.BeginScrollView(scroll);
		GUILayout.FlexibleSpace();
		
		for (int i = 0;i < Chapters.Count; i++ )
		{
			// Chapters act as an accordion: clicking an open chapter closes it, and clicking a
			// closed one closes all others first.
			if (GUILayout.Button(L._("chapter", i + 1), skin.box, GUILayout.Height(height), GUILayout.Width(width)))
			{
				if (Chapters[i].Opened)
				{
					Chapters[i].Opened = false;
				}
				else
				{
					Chapters.ForEach(o => o.Opened = false);
					Chapters[i].Opened = true;
				}
			}
			
			if (Chapters[i].Opened)
			{
				foreach(MissionClass mission in Chapters[i].Missions)
				{
					// Locks missions beyond the next one, e.g. progress 3 enables missions 1 to 4;
					// GUI.enabled is reset after each button.
					GUI.enabled = mission.Id <= progress + 1;
					string title = string.Format("{0}. {1}", mission.Id, mission.Name);
					if (GUICustom.Button(title, GUILayout.Height(height), GUILayout.Width(width)))
					{						
						// Selecting a mission starts the prefab load and opens the briefing.
						// Prefab is not cleared here, so if it is already set from earlier,
						// DrawMission keeps that prefab.
						loadMissionRequest = Resources.LoadAsync<GameObject>("_Bundle/LevelsBundle/Levels/" + 
						                                             string.Format("prefab_level_{0}", mission.Id));
						currentLevel = mission;
						drawMission = 1;
					}
					GUI.enabled = true;
				}
				GUILayout.Space(height * 0.3f);
			}
		}
		// Restores the screen-wide enabled state before the Back button.
		GUI.enabled = guiEnabled;
		GUILayout.FlexibleSpace();
		// END SCROLLVIEW
		
		GUILayout.EndScrollView();
		if (GUICustom.Button(L._("back"), GUILayout.Height(height), GUILayout.Width(width)))
		{
			LoadSceneManager.LoadScene("main");
		}
		
		

		GUILayout.EndVertical();
		GUILayout.EndArea();
		

		// While a level prefab is still loading, the progress bar is forced on.
		if(loadMissionRequest != null && !loadMissionRequest.isDone)
		{
			LoadSceneManager.ForceShowProgressbar();
		}
		else
			LoadSceneManager.DrawProgressbar();
	}
	
	/// <summary>
	/// Clears go before showing the ad, so each click schedules the callback once; the callback
	/// stores a campaign GameInfo for currentLevel, disables this GUI and loads "game".
	/// </summary>
	void Go()
	{
		if (!go)
		{
			return;
		}	
		go = false;
		GameGUI.ShowAd(()=>
		{
			GameInfo gi = new GameInfo(GameInfo.GameTypeEnum.Campaign, currentLevel);
			GameInfo.Instance = gi;
			guiEnabled = false;
			LoadSceneManager.LoadScene("game");
		});
	}

	/// <summary>
	/// Reached only with drawMission above 0, which is always set together with loadMissionRequest,
	/// so the request is never null here.
	/// </summary>
	void DrawMission()
	{
		if(!loadMissionRequest.isDone)
		{
			LoadSceneManager.ForceShowProgressbar();
			return;
		}
		// Runs on the first call after loading finishes: it keeps the prefab and reads its
		// LevelConfig; later calls skip this.
		if(currentLevel.Prefab == null)
		{
			currentLevel.Prefab = loadMissionRequest.asset as GameObject;
			currentLevel.LoadConfig(currentLevel.Prefab.GetComponent<LevelConfig>());
		}
			
		float height = Screen.height * 0.25f;
		float elementHeight = Screen.height * 0.115f;
 		float elementWidth = Screen.width * 0.3f;
		
		float elementHeight2 = Screen.height * 0.44f;
		float elementWidth2 = Screen.width * 0.45f;
		
		// Padding unit of 1% of screen height, e.g. 7 pixels on a 720-pixel screen.
		int w = (int)(Screen.height * 0.01f);
		
		// These styles are rebuilt on every OnGUI call.
		GUIStyle smallText = new GUIStyle("label");
		smallText.padding = new RectOffset(w, w, w, w);
		GUIStyle smallRedLabel = new GUIStyle(smallText); 
		smallRedLabel.normal.textColor = Color.red;
		GUIStyle smallYellowLabel = new GUIStyle(smallText); 
		smallYellowLabel.normal.textColor = Color.yellow;
		
		GUIStyle middleBox = new GUIStyle("box");
		middleBox.stretchHeight = true; 
		
		GUIStyle middleRedLabel = new GUIStyle("LabelCenter");
		middleRedLabel.padding = new RectOffset(0, 0, w * 3, w);
		
		GUILayoutOption[] buttonParams = new GUILayoutOption[]{GUILayout.Height(elementHeight), GUILayout.Width(elementWidth)};
		
		GUILayout.BeginArea(new Rect(w, w, Screen.width - w * 2, Screen.height - w * 2));
		GUILayout.BeginHorizontal();
			GUILayout.Box(currentLevel.CommanderImage, "box2", GUILayout.Height(height), GUILayout.Width(height));
			GUILayout.BeginVertical("box2", GUILayout.Height(height));
				// Drawn at the rect from the previous Repaint, so it lines up with the box
				// measured below.
				GUI.DrawTexture(ImageRect, currentLevel.TitleImage, ScaleMode.ScaleAndCrop);
				GUILayout.Label(L._("mission_id", currentLevel.Id), smallRedLabel);
				GUILayout.Label(currentLevel.Name, smallText);
			GUILayout.EndVertical();
			// Only Repaint has final layout rects; the box rect is inset by 12 pixels on each side
			// and 7 at top and bottom.
			if (Event.current.type == EventType.Repaint)
			{
				ImageRect = GUILayoutUtility.GetLastRect ();
				ImageRect.x += 12;
				ImageRect.y += 7;
				ImageRect.width -= 24;
				ImageRect.height -= 14;
			}
		GUILayout.EndHorizontal();
		
		GUILayout.BeginVertical("box2");
		if (drawMission == 1)
		{
			GUILayout.BeginScrollView(Vector2.zero);
			GUILayout.Label(L._("briefing"), smallRedLabel);
			string text = L._("mission_text_" + currentLevel.Id);
			float contentHeight = smallText.CalcHeight(new GUIContent(text), Screen.width * 0.8f);
			// Auto-scroll: timeSinceLevelLoad * 0.05 % 1 repeats every 20 seconds, and the 0.1
			// offset starts just above the text. At 10 seconds, 0.5 - 0.1 = 0.4 scrolls to 40% of
			// contentHeight, which is measured at 80% of screen width.
			float scrollPos = (Time.timeSinceLevelLoad * 0.05f % 1f - 0.1f) * contentHeight;
			GUILayout.BeginScrollView(new Vector2(0, scrollPos), false, false, GUIStyle.none, GUIStyle.none, GUIStyle.none);
			GUILayout.Label(text, smallText);
			GUILayout.EndScrollView();
			GUILayout.Label(L._("mission_objectives"), smallRedLabel);
			GUILayout.Label(L._("mission_obj_" + currentLevel.Id), smallYellowLabel);
			GUILayout.EndScrollView();
			GUILayout.FlexibleSpace();
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			// Back returns to the chapter list; Next moves to the equipment page.
			if (GUILayout.Button(L._("back"), buttonParams))
			{
				drawMission--;
			}
			GUILayout.FlexibleSpace();
			
			if (GUILayout.Button(L._("next"), buttonParams))
			{
				drawMission++;
			}
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
		}
		
		if (drawMission == 2)
		{
			GUILayout.Label(L._("equip"), smallRedLabel);
			
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
				GUILayout.BeginVertical(middleBox, GUILayout.Width(elementWidth2));
					GUILayout.Label(L._("ship"), middleRedLabel);
					GUILayout.Label(currentLevel.ShipImage, "LabelCenter", GUILayout.Height(elementHeight2 * 0.8f), GUILayout.Width(elementWidth2 * 0.8f));
					GUILayout.Label(L._("ship_name_" + currentLevel.PlayerShipId), middleRedLabel);
				GUILayout.EndVertical();
				
				GUILayout.FlexibleSpace();
				
				GUILayout.BeginVertical(middleBox, GUILayout.Width(elementWidth2));
					GUILayout.Label(L._("weapons"), middleRedLabel);
						GUILayout.BeginHorizontal();
						GUILayout.FlexibleSpace();
							// Icon side is the smaller of a quarter of the box height and a
							// quarter of its width.
							float smallHeight = Mathf.Min(elementHeight2 * 0.25f, elementWidth2 * 0.25f);
							foreach(Weapon weapon in currentLevel.Weapons)
							{	
								GUILayout.BeginVertical();
								GUILayout.BeginHorizontal();
								GUILayout.FlexibleSpace();
								Rect rect = GUILayoutUtility.GetAspectRect(1f, GUIStyle.none, GUILayout.Height(smallHeight), GUILayout.Width(smallHeight));
								
								GUI.DrawTexture(rect, weapon.Icon);
								GUILayout.FlexibleSpace();
								GUILayout.EndHorizontal();
								GUILayout.Label(weapon.Name, "LabelCenter");
								GUILayout.EndVertical();
								GUILayout.FlexibleSpace();
							}
						GUILayout.EndHorizontal();
					GUILayout.FlexibleSpace();
					// The modules row is shown only when the level config enables at least one
					// ultimate.
					if (currentLevel.Config.UltimateEMP || currentLevel.Config.UltimateShield)
					{
						GUILayout.Label(L._("modules"), middleRedLabel);
						GUILayout.BeginHorizontal();
						GUILayout.FlexibleSpace();
						if (currentLevel.Config.UltimateShield)
						{
							GUILayout.BeginVertical(GUILayout.Width(elementWidth2 * 0.2f));
							GUILayout.BeginHorizontal();
							GUILayout.FlexibleSpace();
							Rect rect = GUILayoutUtility.GetAspectRect(1f, GUIStyle.none, GUILayout.Height(smallHeight), GUILayout.Width(smallHeight));
							GUI.DrawTexture(rect, ultShieldTexture);
							GUILayout.FlexibleSpace();
							GUILayout.EndHorizontal();
							GUILayout.Label(L._("ultimate_shield"), "LabelCenter");
							GUILayout.EndVertical();
							GUILayout.FlexibleSpace();
						}
						
						if (currentLevel.Config.UltimateEMP)
						{
							GUILayout.BeginVertical(GUILayout.Width(elementWidth2 * 0.2f));
							GUILayout.BeginHorizontal();
							GUILayout.FlexibleSpace();
							Rect rect = GUILayoutUtility.GetAspectRect(1f, GUIStyle.none, GUILayout.Height(smallHeight), GUILayout.Width(smallHeight));
							GUI.DrawTexture(rect, ultEMPTexture);
							GUILayout.FlexibleSpace();
							GUILayout.EndHorizontal();
							GUILayout.Label(L._("ultimate_emp"), "LabelCenter");
							GUILayout.EndVertical();
							GUILayout.FlexibleSpace();
						}
						GUILayout.EndHorizontal();
					}
					GUILayout.Space(w * 3);
				GUILayout.EndVertical();
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			if (GUILayout.Button(L._("back"), buttonParams))
			{
				drawMission--;
			}
			GUILayout.FlexibleSpace();
			// Only sets go; Go starts the game on the next FixedUpdate.
			if (GUILayout.Button(L._("next"), buttonParams))
			{
				go = true;
			}
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
		}
		GUILayout.Space(elementHeight * 0.3f);
		GUILayout.EndVertical();
		GUILayout.EndArea();

		LoadSceneManager.DrawProgressbar();
	}
}
