/*
 * Base asset type for effects: every hook except removal plays soundName on the target through
 * AudioManager, and subclasses call base when they want that sound. Two helpers turn a tile, hero
 * or enemy target into a map coordinate and ask the map object for the tiles or characters within
 * radius.
 */
using UnityEngine;
using System.Collections.Generic;

public class Effect : ScriptableObject
{
	public string soundName;
	[Multiline]
	public string effectDescription;
	
	public float radius = 0;
	
	public virtual void OnEffectApplied(GameObject target, GameObject src = null)
	{
		if(soundName != string.Empty)
			AudioManager.TriggerEvent(soundName,target);
	}
	public virtual void OnEffectTick(GameObject target, GameObject src = null)
	{
		if(soundName != string.Empty)
			AudioManager.TriggerEvent(soundName,target);
	}
	public virtual void OnEffectExpiration(GameObject target, GameObject src = null)
	{
		if(soundName != string.Empty)
			AudioManager.TriggerEvent(soundName,target);
	}
	public virtual void OnEffectRemoved(GameObject target, GameObject src = null)
	{
		
	}

	/// <summary>
	/// Shared by both helpers and kept on the asset between calls. A target with any other tag
	/// falls through the switch and reuses the last coordinate found, or (0,0) if none has been
	/// found yet.
	/// </summary>
	MapCoordinate location = new MapCoordinate(0,0);
	protected List<TileInstance> GetTilesWithinRadius(GameObject target)
	{
		switch(target.tag)
		{
		case "Tile":
			location = target.GetComponent<TileInstance>().coordinates;
			break;
		case "Hero":
			location = target.GetComponent<LocatableObject>().location;
			break;
		case "Enemy":
			location = target.GetComponent<LocatableObject>().location;
			break;
		}
		// The map is looked up by tag on every call, and radius comes from this asset.
		return GameObject.FindGameObjectWithTag("Map").GetComponent<MapInstance>().GetTilesWithinRadius(location, radius);
	}


	protected List<BaseCharacterInstance> GetCharactersWithinRadius(GameObject target)
	{
		switch(target.tag)
		{
		case "Tile":
			location = target.GetComponent<TileInstance>().coordinates;
			break;
		case "Hero":
			location = target.GetComponent<LocatableObject>().location;
			break;
		case "Enemy":
			location = target.GetComponent<LocatableObject>().location;
			break;
		}
		return GameObject.FindGameObjectWithTag("Map").GetComponent<MapInstance>().GetCharactersWithinRadius(location, radius);
	}
}
