/*
 * Explodes the map area around the target's coordinate using the effect's radius, damage and
 * prefab, and shakes the camera harder for larger radii. Each tick repeats the whole explosion.
 */
using UnityEngine;

public class ExplosionEffect : Effect {
    
    public int damageAmount;
    public DamageType damageType;
    public GameObject fxExplosionPrefab;

    public override void OnEffectApplied(GameObject target, GameObject src = null)
    {
		base.OnEffectApplied(target,src);
        MapInstance map = GameObject.FindGameObjectWithTag("Map").GetComponent<MapInstance>();
        MapCoordinate location = new MapCoordinate(0,0);

		// Targets with any other tag keep the (0,0) default location.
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
		// A radius of 1 gives rumble strength 1, and a radius of 2 or more gives 2.
		if(radius < 2)
		{
			Debug.Log("Medium Explosion");
            CameraSetup.RumbleScreen(1);
		}
		else
		{
			Debug.Log("Large Explosion");
            CameraSetup.RumbleScreen(2);
		}
        map.ExplodeArea(location, radius, damageAmount, damageType, fxExplosionPrefab);
    }

    public override void OnEffectTick(GameObject target, GameObject src)
    {
        OnEffectApplied(target, src);
    }
}
