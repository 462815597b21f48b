/*
 * Runs a guided level. Start builds a small bot at each MobSpawn marker but registers only the
 * first with the game. GameScript moves the player along the markers and holds at each spawn
 * marker until the current bot is destroyed, then registers the next one. After the end marker it
 * waits 2 s and calls EndGame(true).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Level1 : LevelClass
{
    private List<Ship> bots;
    private int currentBot = 0;
    private Ship prevBot;


	public Level1()
	{

	}


	protected override void Start()
    {
        base.Start();
		OrbitOnMarkers = true;

        var botPrefab =
            (Resources.Load("_Bundle/LevelsBundle/Models/Celestials/Prefabs/RepairDronePrefab") as
             GameObject);

        bots = new List<Ship>();

        foreach (MovingMarker item in GameBehaviour.Instance.markers)
        {
            if (item.type != MovingMarker.MarkerType.MobSpawn)
                continue;
            var goBot = Instantiate(botPrefab) as GameObject;
            goBot.transform.localScale = Vector3.one * 0.3f;
            Destroy(goBot.transform.FindChild("sparks").gameObject);
            Destroy(goBot.transform.FindChild("spark1").gameObject);
            SetLayerRecursively(goBot, 8);
            // onUnitSphere times 2 puts each bot exactly 2 units from its marker, in a random
            // direction.
            goBot.transform.position = item.transform.position + UnityEngine.Random.onUnitSphere * 2;
            var cont = goBot.AddComponent<Ship>();
            cont.Team = ShipTeamEnum.None;
            cont.Stuff = new ShipRecord(0,
                 ShipClassEnum.None, 0, 100);
            cont.MaxShield = cont.Stuff.MaxShield;
            cont.Armor = cont.Stuff.MaxArmor;
            cont.MaxArmor = cont.Armor;
            cont.LerpArmor = cont.Armor;

            bots.Add(cont);
        }


        // This needs at least one MobSpawn marker. Afterwards currentBot points at the next bot to
        // reveal.
        prevBot = bots[currentBot++];
        GameBehaviour.Instance.AddObject(prevBot);
        currentMarkerIndex = 1;
        StartCoroutine(GameScript());
    }

    void SetLayerRecursively(GameObject go, int layerNumber)
    {
        foreach (Transform trans in go.GetComponentsInChildren<Transform>(true))
        {
            trans.gameObject.layer = layerNumber;
        }
    }

    IEnumerator GameScript()
    {
        yield return new WaitForSeconds(1f);
        while (!endMarkersReached)
        {
			// Set again on every 0.2 s tick, which undoes the 0.3 slowdown once the bot is gone.
			player.speed = 2f;
            if (markerReached)
            {
                if (GetCurrentMarker().type == MovingMarker.MarkerType.MobSpawn)
                {
                    var lockTime = Time.timeSinceLevelLoad + 15f;
                    // Destroyed Unity objects compare equal to null, so the player is slowed until
                    // the bot dies; after 15 s of this, the camera target is forced onto the bot.
                    while (prevBot != null)
                    {
						player.speed = 0.3f;
						if (Time.timeSinceLevelLoad > lockTime)
						{
							Controls.instance.LookTarget = prevBot.transform;
						}

						yield return new WaitForSeconds(0.2f);
                    }
                    // Past the last bot, the indexer throws and the exception is ignored. prevBot
                    // then keeps the destroyed bot, so later spawn markers pass without waiting.
                    try
                    {
                        prevBot = bots[currentBot++];
                        GameBehaviour.Instance.AddObject(prevBot);
                    }
                    catch (Exception)
                    {

                    }
                }
                currentMarkerIndex += 1;
                markerReached = false;
            }
            yield return new WaitForSeconds(0.2f);
        }
        yield return new WaitForSeconds(2);
        GameBehaviour.Instance.EndGame(true);
    }

	
}
