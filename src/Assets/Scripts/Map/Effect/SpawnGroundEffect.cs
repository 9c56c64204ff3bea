/*
 * Places the configured ground effect prefab at the target's map coordinate through the map's
 * GroundEffectManager, passing the source and this effect's radius.
 */
using UnityEngine;

public class SpawnGroundEffect : Effect 
{
	public GameObject groundEffectPrefab;
	
    public override void OnEffectApplied(GameObject target, GameObject src = null)
    {
        base.OnEffectApplied(target, src);
		GroundEffectManager groundEffectManager = GameObject.FindGameObjectWithTag("Map").GetComponent<GroundEffectManager>();
		// A target tagged other than tile, hero or enemy keeps this (0, 0) coordinate.
		MapCoordinate location = new MapCoordinate(0, 0);
		switch (target.tag)
		{
			case Tags.tile:
				location = target.GetComponent<TileInstance>().coordinates;
				break;
			case Tags.hero:
				location = target.GetComponent<LocatableObject>().location;
				break;
			case Tags.enemy:
				location = target.GetComponent<LocatableObject>().location;
				break;
		}
		
		if(groundEffectPrefab == null)
		{
			Debug.Log("No effects prefab");
		}
		
		groundEffectManager.AddGroundEffect(src, groundEffectPrefab, location, radius, true);
    }
}
