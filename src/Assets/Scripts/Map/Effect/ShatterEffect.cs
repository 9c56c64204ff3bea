/*
 * Finds the target's map position and shatters the area around it, shaking the screen harder for
 * larger radii.
 */
using UnityEngine;

public class ShatterEffect : Effect
{
	public int damageAmount;
	public GameObject fxExplosionPrefab;
	private MapCoordinate location;
	public DamageType damageType;
	
    public override void OnEffectApplied(GameObject target, GameObject src = null)
    {
        base.OnEffectApplied(target, src);
		MapInstance map = GameObject.FindGameObjectWithTag(Tags.map).GetComponent<MapInstance>();
		// Targets that are not a tile, hero or enemy shatter around (0, 0).
		location = new MapCoordinate(0, 0);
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
			default:
				break;
		}
		
		// radius comes from Effect; e.g. 1.5 gives rumble 1, while 2.0 or more gives rumble 2.
		if (radius < 2.0f)
		{
			Debug.Log ("Medium Explosion");
			CameraSetup.RumbleScreen(1);	
		}
		else
		{
			Debug.Log ("Large Explosion");
			CameraSetup.RumbleScreen(2);
		}
		
		map.ShatterArea(location, radius, damageAmount, damageType, fxExplosionPrefab);
    }
}
