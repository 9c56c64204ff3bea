/*
 * Keeps a scene's enemies in a list, created in Awake, plus a separate follower slot that
 * serialization skips. The list is written to a brace-wrapped string and rebuilt into a freshly
 * instantiated handler prefab, and lookups return the first living enemy or the follower at a map
 * coordinate.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyHandler : MonoBehaviour 
{
	public EnemyInstance follower;
	public List<EnemyInstance> enemies;
	
	public void Awake()
	{
		enemies = new List<EnemyInstance>();
	}
	
	public string SerializeToString()
	{
		string jsonString = "{";
		
		jsonString += "enemies : [";
		for(int i = 0; i < enemies.Count; ++i)
		{
			jsonString += enemies[i].SerializeToString() + ", ";
		}
		// Strips the separator after the last enemy; with no enemies nothing follows the bracket,
		// giving {enemies : []}.
		jsonString = jsonString.TrimEnd(new char[]{',', ' '});
		jsonString += "]";
		
		jsonString += "}";
		
		return jsonString;
	}
	
	public static EnemyHandler DeserializeFromString(string serializedEnemies) 
	{
		GameObject handlerObject = Instantiate(ResourceCache.GetEnemyHandlerPrefab()) as GameObject;
		EnemyHandler handler = handlerObject.GetComponent<EnemyHandler>();
		
		Dictionary<string,string> content = JSONHelper.ConvertStringToDict(serializedEnemies);
		List<string> stringList = JSONHelper.ConvertStringToList(content["enemies"]);
		
		foreach(string str in stringList)
		{
			handler.enemies.Add(EnemyInstance.DeserializeFromString(str));
		}
		
		return handler;
	}

	public void AddEnemy(EnemyInstance enemy)
	{
		// Duplicate references are ignored.
		if(false == enemies.Contains(enemy))
		{
			enemies.Add(enemy);
		}
	}

	public EnemyInstance GetEnemy(MapCoordinate coords, bool isPlayer)
	{
		// When isPlayer is true, followers are skipped; both searches skip null and dead entries.
		if(true == isPlayer)
		{
			return enemies.Find(enemy => enemy != null && !enemy.isFollower && enemy.GetComponent<LocatableObject>().location == coords && !(enemy.aiState == EnemyAIState.Dead));
		}
		
		return enemies.Find(enemy => enemy != null && enemy.GetComponent<LocatableObject>().location == coords && !(enemy.aiState == EnemyAIState.Dead));
	}
	
	public EnemyInstance GetFollower(MapCoordinate coords)
	{
		if(null != follower && follower.GetComponent<LocatableObject>().location == coords)
		{
			return follower;
		}
		
		return null;
	}
}
