/*
 * Runs the ship selection screen. Start begins async loads of the ship prefabs behind placeholders
 * spaced 10 units apart along negative x. Update swaps each loaded prefab in, spins the selected
 * ship and eases the camera toward it. Selection changes through arrow buttons or horizontal
 * swipes from TouchHelper, whose handlers are attached in Start and removed in OnDestroy. Combat
 * shows an ad, then builds a survival mission for the selected ship and loads the game scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class ShipSelect : MonoBehaviour
{


    public const int SHIPS_COUNT = 8;
    private ShipLoadObject[] ships;
	public  static int selectedShip = 0;
    private Vector3 cameraPos;
    private float dragSlide;
    private GUIStyle left_button, right_button;

    private GUISkin skin;

    private string temp;
    public static ShipSelect Instance;
    private List<GameObject> lockObjects;
    public void UnlockShip(int id)
    {
        lockObjects[id].SetActive(false);
    }
    void Start()
    {
        TouchHelper.Instance.OnDragEvent += HandleTouchHelperInstanceOnDrag;
        TouchHelper.Instance.OnTouchUpEvent += HandleTouchHelperInstanceOnTouchUp;
        TouchHelper.Instance.OnTouchDownEvent += OnTouchDown;
        lockObjects = new List<GameObject>();
        ships = new ShipLoadObject[SHIPS_COUNT];
        for (var i = 0; i < SHIPS_COUNT; i++)
        {
            // Ships 0-1 get shipClass 3, ships 2-3 get 2, ships 4-5 get 1 and ships 6-7 get 0. The
            // scale 0.5·2^shipClass gives 2, 1 and 0.5 for classes 2, 1 and 0, and class 3 is set
            // to 2 instead of 4.
            int shipClass = 3 - GetShipClass(i);
            float sci = 0.5f * (float)Math.Pow(2, shipClass);
            if (shipClass == 3)
                sci = 2;
            // The ShipLoadObject placeholder holds the position and scale until Update replaces it
            // with the loaded prefab.
            ships[i] = new ShipLoadObject(
                Resources.LoadAsync("_Bundle/ShipsBundle/Ships/Prefabs/ship_" + i, typeof(GameObject))
            );
            ships[i].Instance.transform.localPosition = new Vector3(i * -10, 0, 0);
            ships[i].Instance.transform.localScale = new Vector3(sci, sci, sci);
        }

            selectedShip = Mathf.Clamp(PlayerPrefsFile.GetInt("lastSelectedShip", 0), 0, SHIPS_COUNT);
		
		// The camera starts on the restored ship without easing.
		cameraPos = GetCameraPos(selectedShip);
		transform.position = cameraPos;
		
		
		skin = Resources.Load("Skin") as GUISkin;

		left_button = new GUIStyle("button");
		left_button.normal.background = Resources.Load("Textures/GUI/ship_select/left") as Texture2D;
		left_button.hover.background = left_button.normal.background;
		left_button.active.background = Resources.Load("Textures/GUI/ship_select/left_active") as Texture2D;

		right_button = new GUIStyle("button");
		right_button.normal.background = Resources.Load("Textures/GUI/ship_select/right") as Texture2D;
		right_button.hover.background = right_button.normal.background;
		right_button.active.background = Resources.Load("Textures/GUI/ship_select/right_active") as Texture2D;

        RenderSettings.skybox = Resources.Load("_Bundle/SkyboxBundle/Prefabs/skybox_0") as Material;
		Instance = this;
    }

    void OnDestroy()
    {
        TouchHelper.Instance.OnDragEvent -= HandleTouchHelperInstanceOnDrag;
        TouchHelper.Instance.OnTouchUpEvent -= HandleTouchHelperInstanceOnTouchUp;
        TouchHelper.Instance.OnTouchDownEvent -= OnTouchDown;
    }
    private Vector2 startPos;
    /// <summary>
    /// Each touch starts a fresh swipe, measured from its position.
    /// </summary>
    private void OnTouchDown(Vector2 pos,int id)
    {

        startPos = pos;
        dragSlide = 0;

    }

    void HandleTouchHelperInstanceOnTouchUp(UnityEngine.Vector2 arg1, int arg2)
    {
        // guiEnabled is cleared once a scene load starts, so touches stop changing the selection.
        if (!guiEnabled)
            return;
        dragSlide = 0;
    }

    /// <summary>
    /// dragSlide is the horizontal travel as a fraction of screen width. Each 20% step changes the
    /// ship and restarts the measurement from the current point. Example: on a 1000-pixel-wide
    /// screen, dragging from x 600 to 350 gives -0.25 and selects the next ship. Dragging left
    /// moves to higher indices, which sit further along negative x.
    /// </summary>
    void HandleTouchHelperInstanceOnDrag(Vector2 pos, int arg2)
    {
        if (!guiEnabled)
            return;
        dragSlide = (pos.x - startPos.x) / Screen.width;

        if (dragSlide < -0.2f)
        {
            NextShip();
            dragSlide += 0.2f;
            startPos = pos;
        }
        if (dragSlide > 0.2f)
        {
            PrevShip();
            dragSlide -= 0.2f;
            startPos = pos;
        }
    }

    void NextShip()
    {
        if (selectedShip >= SHIPS_COUNT - 1)
            return;
        selectedShip += 1;
        cameraPos = GetCameraPos(selectedShip);

    }

    void PrevShip()
    {
        if (selectedShip <= 0)
            return;
        selectedShip -= 1;
        cameraPos = GetCameraPos(selectedShip);

    }

    int GetShipClass(int shipIndex)
    {
        return shipIndex / 2;
    }

    /// <summary>
    /// Matches the x of ship i's placeholder, raised by 0.5 and offset by 2.5 along z.
    /// </summary>
    Vector3 GetCameraPos(int shipIndex)
    {
        return new Vector3(shipIndex * -10, 0.5f, 2.5f);
    }

    private bool guiEnabled = true;

    void OnGUI()
    {
        GUI.skin = skin;
        OptionsBehaviour.CheckFonts();

        // While a plugin result is pending, only the progress bar is drawn.
        if (PluginManagerClass.Instance.isWaitResult)
        {
            LoadSceneManager.ForceShowProgressbar();
            return;
        }
        GUI.enabled = guiEnabled;
        GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
        GUILayout.BeginHorizontal();

        // Each arrow is disabled at its end of the list, and guiEnabled is restored after each
        // one.
        if (selectedShip == 0)
            GUI.enabled = false;

        if (GUICustom.Button("", left_button, GUILayout.Height(Screen.height * 0.5f),
            GUILayout.Width(Screen.height * 0.2f)))
        {
            PrevShip();
        }

        GUI.enabled = guiEnabled;
        GUILayout.BeginVertical();

        GUILayout.Label(L._("ship_select"), "LabelCenter");

        GUILayout.Space(Screen.height * 0.4f);
        GUILayout.Label(L._(string.Format("ship_{0}_title", selectedShip)), "LabelCenter");


        GUILayout.EndVertical();
        if (selectedShip == SHIPS_COUNT - 1)
            GUI.enabled = false;

        if (GUICustom.Button("", right_button, GUILayout.Height(Screen.height * 0.5f),
            GUILayout.Width(Screen.height * 0.2f)))
        {
            NextShip();
        }
        GUI.enabled = guiEnabled;
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Space(Screen.width * 0.1f);
        var bb = (int)(Screen.height * 0.05f);
        var style = new GUIStyle("box");
        style.padding = new RectOffset(bb, bb, bb, bb);
        GUILayout.BeginVertical(style, GUILayout.Height(Screen.height * 0.3f));
        var h = style.CalcHeight(new GUIContent(L._(string.Format("ship_{0}_description", selectedShip))), Screen.width * 0.8f);
        // The scroll offset loops every 20 s: (t·0.05 mod 1 − 0.1)·h runs from −0.1h to just under
        // 0.9h, then jumps back. Example: h = 500 and t = 10 give (0.5 − 0.1)·500 = 200.
        var sc = ((Time.timeSinceLevelLoad * 0.05f % 1f - 0.1f) * h);
        GUILayout.BeginScrollView(new Vector2(0, sc), false, false, GUIStyle.none, GUIStyle.none, GUIStyle.none);
        GUILayout.Label(L._(string.Format("ship_{0}_description", selectedShip)));
        GUILayout.EndScrollView();
        
        GUILayout.EndVertical();
        GUILayout.Space(Screen.width * 0.1f);
        GUILayout.EndHorizontal();

        GUILayout.FlexibleSpace();

        // The bottom buttons are 20% of screen width and 10% of its height, but at least 30 pixels
        // tall.
        float h1 = Screen.height * 0.1f;
        if (h1 < 30) h1 = 30f;
        float w1 = Screen.width * 0.2f;

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();

        if (GUICustom.Button(L._("back"), GUILayout.Height(h1), GUILayout.Width(w1)))
        {
            Back();
        }

        GUILayout.Space(w1);

        GUI.enabled = guiEnabled;

        if (GUICustom.Button(L._("combat"), GUILayout.Height(h1), GUILayout.Width(w1)))
        {
            Battle();
        }
        GUI.enabled = true;
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.FlexibleSpace();

        GUILayout.EndArea();
    }

    /// <summary>
    /// guiEnabled is cleared before the asynchronous load, so input is blocked while the scene
    /// loads.
    /// </summary>
    void Back()
    {
        guiEnabled = false;
        Application.LoadLevelAsync("main");
    }

    /// <summary>
    /// The mission is built and the game scene loaded only inside the ad callback, so nothing
    /// starts until ShowAd invokes it.
    /// </summary>
    void Battle()
    {
        guiEnabled = false;
        GameGUI.ShowAd(() =>
        {
            GameInfo.Instance = new GameInfo(GameInfo.GameTypeEnum.Survival, GetMissionSurvival());
            Application.LoadLevelAsync("game");
        });

    }

    /// <summary>
    /// Adds a LevelConfig to the loaded survival level prefab. It is filled with the selected ship,
    /// the two ultimate flags (each true when saved as 1) and a fixed weapon list, then read by the
    /// mission, which also takes the prefab.
    /// </summary>
    MissionClass GetMissionSurvival()
    {
        GameObject prefab = (Resources.Load("_Bundle/LevelsBundle/Levels/prefab_level_survival", typeof(GameObject)) as GameObject);

        var ml = new MissionClass();
        var config = prefab.AddComponent<LevelConfig>();
        config.PlayerShipId = selectedShip;
        config.UltimateEMP = PlayerPrefsFile.GetInt("ult_emp", 0) == 1;
        config.UltimateShield = PlayerPrefsFile.GetInt("ult_shield", 0) == 1;
        config.Weapons = new[] { 1, 2, 3 };
        ml.LoadConfig(config);

        ml.Prefab = prefab;

        return ml;
    }

    void Update()
    {
        // A placeholder is replaced once its request finishes. The instantiated asset takes over
        // its position and scale, the placeholder is destroyed, and Loaded stops the swap from
        // repeating.
        foreach (var loadObj in ships)
        {
            if (!loadObj.Loaded)
                if (loadObj.Request.isDone)
                {

                    var loadedPref = Instantiate(loadObj.Request.asset) as GameObject;
                    loadedPref.transform.localPosition = loadObj.Instance.transform.localPosition;
                    loadedPref.transform.localScale = loadObj.Instance.transform.localScale;
                    Destroy(loadObj.Instance);
                    loadObj.Instance = loadedPref;
                    loadObj.Loaded = true;
                }
        }

        var euler = ships[selectedShip].Instance.transform.localEulerAngles;
        // Adds Time.deltaTime degrees each frame, about one degree per second around y.
        ships[selectedShip].Instance.transform.localEulerAngles = new Vector3(euler.x, euler.y + Time.deltaTime, euler.z);

        // Slerp by deltaTime·5 closes a share of the remaining gap each frame. During a swipe,
        // dragSlide shifts the target along x.
        transform.position = Vector3.Slerp(transform.position, cameraPos + new Vector3(dragSlide, 0, 0), Time.deltaTime * 5f);

        if (Input.GetKeyDown(KeyCode.Escape))
            if (!PluginManagerClass.Instance.isWaitResult)
            {
                MusicManager.Instance.PlayClick();
                Application.LoadLevel("main");
            }
    }
    /// <summary>
    /// Pairs a pending load with the object shown for that ship. Instance starts as an empty
    /// GameObject and becomes the prefab copy once the load completes.
    /// </summary>
    public class ShipLoadObject
    {
        public ResourceRequest Request;
        public GameObject Instance;
        public bool Loaded;

        public ShipLoadObject(ResourceRequest req)
        {
            Instance = new GameObject();
            Request = req;
        }
    }

}
