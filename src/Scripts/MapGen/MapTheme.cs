using UnityEngine;
using System.Collections.Generic;

// A level theme (asset under Map/Themes): its rooms and biomes, what is placed on and off the critical path, and its data log entry.
public class MapTheme : ScriptableObject
{
	public string refID;
	public Environment environment;

	public RoomTypeData roomTypeData;
	public List<RoomBiome> roomBiomes;

	public PlaceableObjectInstance teleporter;
	public bool teleportToHub;

	public LockPlaceable glyphDoor;
	public ItemPlaceable[] glyphKeys;
	/// <summary>
	/// Keep minimumLocks no greater than maximumLocks.
	/// </summary>
	public int minimumLocks;
	public int maximumLocks;

	/// <summary>
	/// The critical and non-critical paths each get their own item, event and enemy lists.
	/// </summary>
	public PlaceablesList criticalPathItems;
	public PlaceablesList criticalPathEvents;
	public EnemiesList criticalPathEnemies;
	public PlaceablesList nonCriticalPathItems;
	public PlaceablesList nonCriticalPathEvents;
	public EnemiesList nonCriticalPathEnemies;

	public bool isShippable;
	public int dataLogRating;
	public string dataLogSpriteName;
}
