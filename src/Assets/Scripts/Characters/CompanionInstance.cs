/*
 * Holds the saved state of a companion enemy that follows the hero, and turns that state into and
 * out of a flat key-value string. DeserializeFromString rebuilds the record and loads its prefab
 * by name from the companion resource folder. SpawnCompanion then instantiates that prefab next to
 * the hero, stores the live object in instance and reports the join as an analytics event.
 * SerializeToString reads current health from that live object, so health is only written once
 * SpawnCompanion has run.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31;

using System;

/*
 * This will allow a companion enemy to follow the player through the dungeon.
 */
 [System.Serializable]
public class CompanionInstance
{
	//Nice and general folder.
	public const string COMPANION_PATH = "Enemies/Companions/";
	
	public GameObject prefab;
	public GameObject instance;
	
	public string name;
	public string enemyName;
	public int health;
	public int distanceTravelledTogether;
	public int distanceFound;//depth on map when found
	
	public CompanionInstance()
	{
		// Starts at 1, so a record whose string lacks distanceFound still reads as depth 1.
		distanceFound = 1;
	}
	
	public string SerializeToString()
	{
		string serString = "{";
        serString += "name : " + this.name + ", ";
		serString += "enemyName : " + this.enemyName + ", ";
		// Without a spawned instance the currentHealth key is left out, and a later
		// DeserializeFromString leaves health at 0.
		if(this.instance)
			serString += "currentHealth : " + this.instance.GetComponent<EnemyInstance>().Health.ToString() + ", ";
		serString += "distanceFound : " + this.distanceFound.ToString() + ", ";
		serString += "distanceTravelledTogether : " + this.distanceTravelledTogether.ToString();
        serString += "}";
		return serString;
	}
	
	public static CompanionInstance DeserializeFromString(string serializedItem)
	{
		CompanionInstance companion = new CompanionInstance();

		Dictionary<string, string> entries = JSONHelper.ConvertStringToDict(serializedItem);

		if(entries.ContainsKey("name"))
		{
			// Unity appends "(Clone)" to the names of instantiated objects; stripping it lets the
			// Resources.Load below find the prefab, e.g. "X(Clone)" loads Enemies/Companions/X.
			companion.name = entries["name"].Replace("(Clone)", string.Empty);
		}

		if(entries.ContainsKey("enemyName"))
		{
			companion.enemyName = entries["enemyName"];
		}
		
		companion.prefab = Resources.Load(COMPANION_PATH + companion.name) as GameObject;
		
		Debug.Log("Companion name: " + companion.name);
		
		if(entries.ContainsKey("currentHealth"))
		{
			companion.health = Convert.ToInt32(entries["currentHealth"]);
			Debug.Log("HEALTH: " + companion.health);
		}

		if(entries.ContainsKey("distanceFound"))
			companion.distanceFound = Convert.ToInt32(entries["distanceFound"]);
		if(entries.ContainsKey("distanceTravelledTogether"))
			companion.distanceTravelledTogether = Convert.ToInt32(entries["distanceTravelledTogether"]);
		
		return companion;
	}
	
	public void SpawnCompanion()
	{
		MapInstance map = GameObject.FindGameObjectWithTag("Map").GetComponent<MapInstance>();
		// Collects the empty tiles next to the hero; tiles[0] below needs at least one of them.
		List<TileInstance> tiles = map.GetNeighbouringEmptyTiles(GameObject.FindGameObjectWithTag(Tags.hero).GetComponent<LocatableObject>().location, 1);
		GameObject companion = UnityEngine.Object.Instantiate(prefab) as GameObject;
		
		//Set enemyHandler
		GameObject.FindGameObjectWithTag(Tags.sceneLoader).GetComponent<SceneLoader>().EnemyHandler.follower = companion.GetComponent<EnemyInstance>();
		
		companion.GetComponent<LocatableObject>().location = tiles[0].coordinates;
		instance = companion;
		
		// Analytics payload; every value is sent as a string.
		Dictionary<string, string> eventParams = new Dictionary<string, string>();
		eventParams.Add("RefID", companion.GetComponent<EnemyInstance>().refID);
		eventParams.Add("GlobalVarsVersion", SceneLoader.version.ToString());
		eventParams.Add("HeroLevel", GameObject.FindGameObjectWithTag(Tags.hero).GetComponent<HeroInstance>().level.ToString());
		eventParams.Add("LevelDepth", GameObject.FindGameObjectWithTag(Tags.hero).GetComponent<HeroInstance>().levelDepth.ToString());
		FlurryReporter.LogEvent("Companion Joined",eventParams,false);
	}
}
