/*
 * Puts out matching ground effects on tiles within the effect's radius of the target, with smoke
 * on each tile.
 */
using UnityEngine;
using System.Collections.Generic;

public class Extinguish : Effect 
{
	public GroundEffect groundEffectType;
	public GameObject smokeFX;
	
	public override void OnEffectApplied(GameObject target, GameObject src)
	{
		base.OnEffectApplied(target, src);
		List<TileInstance> tiles = GetTilesWithinRadius(target);
		foreach (TileInstance tile in tiles)
		{
			if (tile != null)
			{
				// Blight is cleared only when the configured type is Blight; other ground effects
				// are cleared only on an exact runtime type match. Smoke spawns on the tile either
				// way.
				if (tile.blight != null && groundEffectType.GetType() == typeof(Blight))
				{
					tile.blight.Extinguish();
				}
				else if (tile.groundEffect != null && groundEffectType.GetType() == tile.groundEffect.GetType())
				{
					tile.groundEffect.Extinguish();
				}
				
				//Add smoke
				GameObject mapObject = GameObject.FindGameObjectWithTag(Tags.map);
				Object.Instantiate(smokeFX, mapObject.GetComponent<MapRenderer>().ConvertToRealPosition(tile.coordinates), Quaternion.identity);
			}
		}
	}
}
