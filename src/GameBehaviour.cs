using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Scene-wide hub for one mission: loads the level, orders its route markers, picks the level logic
/// and tracks objects in play. The last instance to wake is the one Instance points to.
/// </summary>
public class GameBehaviour : MonoBehaviour
{
    public static GameBehaviour Instance;
    private ShipMy myShip;
    public GameObject Ship { get; private set; }
    public GameObject World { get; private set; }

    public ShipMy PlayerShip { get { return myShip; } set { myShip = value; } }

    public MovingMarker[] markers;
    public int markerIndex;

    private void Awake()
    {
        Debug.Log(GameInfo.Instance.Mission);
        Instance = this;

        objectsInGame = new List<MonoBehaviour>();

        // A level already placed in the scene is reused and its LevelConfig is pushed into the
        // mission; otherwise the mission prefab is spawned and its config is not loaded here.
        World = GameObject.Find("prefab_level_" + GameInfo.Instance.Mission.Id);
        if (World == null)
        {
            World = Instantiate(GameInfo.Instance.Mission.Prefab) as GameObject;
        }
        else
        {
            GameInfo.Instance.Mission.LoadConfig(World.GetComponent<LevelConfig>());
        }
        Transform markersT = World.transform.Find("MovingMarkers");
        List<Transform> tr = new List<Transform>();
        foreach (Transform t in markersT)
        {
            tr.Add(t);
        }
        // Marker children must be named as plain integers; any other name makes int.Parse throw.
        // Names "10","2","1" come out as 1, 2, 10, not in text order.
        markers = tr.OrderBy(m => int.Parse(m.name)).Select(m => m.GetComponent<MovingMarker>()).ToArray();

        if (GameInfo.Instance.GameType == GameInfo.GameTypeEnum.Survival)
        {
            CurrentLevelClass = gameObject.AddComponent<GameSurvival>();
        }
        else
        {
            // The level logic class is found by name, so a mission with Id 3 needs a component
            // class called Level3 deriving from LevelClass, or CurrentLevelClass ends up null.
            CurrentLevelClass = gameObject.AddComponent("Level" + GameInfo.Instance.Mission.Id.ToString()) as LevelClass;
        }
    }

    public enum GameStatusEnum
    {
        Play, Win, Fail
    }

    public GameStatusEnum GameStatus;

    List<MonoBehaviour> objectsInGame;
    public LevelClass CurrentLevelClass;
    public void AddObject(MonoBehaviour obj)
    {
        objectsInGame.Add(obj);
    }
    public void AddObject(IEnumerable<MonoBehaviour> objs)
    {
        objectsInGame.AddRange(objs);
    }
    /// <summary>
    /// Returns a fresh array, so callers may add or remove objects while looping over the result.
    /// </summary>
    public TypeToSelect[] GetObjects<TypeToSelect>()
    {
        return objectsInGame
            .Where(o => (o is TypeToSelect))
            .Select(o => (TypeToSelect)(object)o)
            .ToArray();
    }
    public void RemoveObject(MonoBehaviour obj)
    {
        lock (objectsInGame)
        {
            objectsInGame.Remove(obj);
        }
    }
    public void RemoveObject(IEnumerable<MonoBehaviour> objs)
    {
        lock (objectsInGame)
        {
            foreach (var obj in objs)
            {
                objectsInGame.Remove(obj);
            }
        }
    }

    /// <summary>
    /// Objects behind the camera (negative screen z) are dropped, and the rest are sorted by
    /// distance from the screen centre, nearest first.
    /// </summary>
    public TypeToSelect[] GetObjectsInRect<TypeToSelect>(Rect rect)
    {
        return objectsInGame
                .Where(o => o != null && o.transform != null
                    && (o is TypeToSelect))
                .Select(o => new { obj = o, o.transform, pos = Camera.main.WorldToScreenPoint(o.transform.position) })
                .Where(o => o.pos.z >= 0 && rect.Contains(o.pos))
                .OrderBy(o => Vector2.Distance(new Vector2(Screen.width / 2, Screen.height / 2), o.pos))
                .Select(o => (TypeToSelect)(object)o.obj)
                .ToArray();
    }

    private void Update()
    {
#if UNITY_EDITOR
        if (Input.GetKeyUp(KeyCode.F1))
        {
            EndGame(true);
        }
        if (Input.GetKeyUp(KeyCode.F2))
        {
            EndGame(false);
        }
#endif
    }

    public void EndGame(bool isWin)
    {
        if (isWin)
        {
            DalriVex.Center.SGAnalytics.NewProgressionEvent(GameAnalyticsSDK.GA_Progression.GAProgressionStatus.GAProgressionStatusComplete, "mission" + GameInfo.Instance.Mission.Id);

            // Progress only ever grows, so replaying an earlier mission keeps later ones open.
            PlayerPrefsFile.SetInt("progress", Mathf.Max(PlayerPrefsFile.GetInt("progress", 0), GameInfo.Instance.Mission.Id));
            GameStatus = GameStatusEnum.Win;

            int bestShip = PlayerPrefsFile.GetInt("best_ship", 0);
            // best_ship only ever grows.
            if (GameInfo.Instance.Mission.PlayerShipId > bestShip)
            {
                PlayerPrefsFile.SetInt("best_ship", GameInfo.Instance.Mission.PlayerShipId);
            }

            bool ultimateShield = PlayerPrefsFile.GetInt("ult_shield", 0) == 1;
            if (GameInfo.Instance.Mission.Config.UltimateShield && !ultimateShield)
            {
                PlayerPrefsFile.SetInt("ult_shield", 1);
            }
            bool ultimateEMP = PlayerPrefsFile.GetInt("ult_emp", 0) == 1;
            if (GameInfo.Instance.Mission.Config.UltimateEMP && !ultimateEMP)
            {
                PlayerPrefsFile.SetInt("ult_emp", 1);
            }

            // Nothing is written to disk until this Save call; the other Set calls only change
            // memory.
            PlayerPrefsFile.Save();
        }
        else
        {
            GameStatus = GameStatusEnum.Fail;
        }

        Controls.instance.GUIEnabled(false);
    }
}
