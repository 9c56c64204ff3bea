/*
 * Moves a character range tiles along one grid axis and resolves what it lands on. OnEffectApplied
 * caches the map, renderer and locatable in fields and writes the destination into coords;
 * OnTeleportSuccess reads those fields, so it must run after them in the same application. Water
 * or off-map makes the target fall. An enemy on the destination dies, and a non-walkable obstacle
 * there runs its DeathTeleport routine; in both cases the target takes teleportFailDamage. Any
 * other unwalkable tile cancels the move.
 */
using UnityEngine;

public class Teleport : Effect 
{
	public GameObject teleportParticles;
	private Vector3 particleOffset = new Vector3(-40.0f, 60.0f, -80.0f);
	private MapInstance map;
	private MapRenderer mapRenderer;
	private BaseAnimManager anim;
	private LocatableObject locObj;
	private MapCoordinate coords;
	public string levelToLoad = "loadscreen";
	public int range = 3;
	public int teleportFailDamage = 3;
	public bool useHeroFacing = false;
	
	public override void OnEffectApplied(GameObject target, GameObject src = null)
	{
		base.OnEffectApplied(target, src);
		// Targets without a LocatableObject have no grid position to move from.
		if(target == null || target.GetComponent<LocatableObject>() == null) return;
		map = GameObject.FindGameObjectWithTag("Map").GetComponent<MapInstance>();
		mapRenderer = map.GetComponent<MapRenderer>();
		anim = target.GetComponent<BaseAnimManager>();
		locObj = target.GetComponent<LocatableObject>();
		coords = locObj.location;
		
		if(anim == null || locObj == null)
		{
			Debug.Log(this.name + " is missing components. Returning");
			return;
		}
		
		// Any non-hero target must carry an EnemyInstance here, since its immunity flag is read
		// directly.
		if(target.tag != Tags.hero && target.GetComponent<EnemyInstance>().immuneToTeleport)
		{
			Debug.Log(this.name + " is Immune to Teleport. Returning");
			return;
		}
		else if (target.tag == Tags.hero && target.GetComponent<HeroInstance>().immuneToTeleport)
		{
			Debug.Log(this.name + " is Immune to Teleport. Returning");
			return;
		}
		
		// With useHeroFacing, an enemy is pushed away from the hero: the sign of each screen-space
		// delta chooses the grid axis and direction. If either component is zero, coords stays on
		// the target's own tile.
		if (useHeroFacing && target.tag != Tags.hero)
		{
			GameObject hero = GameObject.FindGameObjectWithTag(Tags.hero);
			LocatableObject heroLocatable = hero.GetComponent<LocatableObject>();
			Vector3 heroPos = mapRenderer.ConvertToRealPosition(heroLocatable.location) - 0.5f * Vector3.forward;
			Vector3 currPos = mapRenderer.ConvertToRealPosition(locObj.location) - 0.5f * Vector3.forward;
			Vector3 delta = currPos - heroPos;
			
			if (delta.x > 0 && delta.y > 0)
			{
				coords = new MapCoordinate(locObj.location.x, locObj.location.y + range);
			}
			else if (delta.x > 0 && delta.y < 0)
			{
				coords = new MapCoordinate(locObj.location.x + range, locObj.location.y);
			}
			else if (delta.x < 0 && delta.y > 0)
			{
				coords = new MapCoordinate(locObj.location.x - range, locObj.location.y);
			}
			else if (delta.x < 0 && delta.y < 0)
			{
				coords = new MapCoordinate(locObj.location.x, locObj.location.y - range);
			}
		}
		else
		{
			// E.g. range 3 facing FrontRight from (5, 5) gives (8, 5); a facing outside these four
			// leaves coords at the current location.
			switch(anim.facing)
			{
				case Facing.BackRight:
					coords = new MapCoordinate(locObj.location.x, locObj.location.y + range);
					break;
				case Facing.FrontRight:
					coords = new MapCoordinate(locObj.location.x + range, locObj.location.y);
					break;
				case Facing.BackLeft:
					coords = new MapCoordinate(locObj.location.x - range, locObj.location.y);
					break;
				case Facing.FrontLeft:
					coords = new MapCoordinate(locObj.location.x, locObj.location.y - range);
					break;
			};
		}
		TileInstance destination = map.GetTile(coords);
		
		// A null tile means the destination is off the map; the target is still moved there before
		// it falls or dies.
		if(destination == null || destination.terrainData.refID == "Water")
		{
			OnTeleportSuccess(target, destination);
			if(target.tag == Tags.hero)
				target.GetComponent<HeroInstance>().StartCoroutine("Fall",SendMessageOptions.DontRequireReceiver);
			else
				target.SendMessage("Die", DeathType.Fall, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			EnemyInstance enemy = map.GetEnemy(coords, false);
			
			if(enemy != null)
			{
				// An immune enemy blocks the teleport entirely and leaves the target in place.
				if(enemy.immuneToTeleport) 
				{
					Debug.Log("Teleport Invalid");
					return;
				}
				else
				{
					OnTeleportSuccess(target, destination);
					enemy.Die(DeathType.Teleport);
					// The occupant is killed, and the teleported target takes teleportFailDamage
					// run through CombatManager.CalculateDamage.
					target.SendMessage("TakeDamage", CombatManager.CalculateDamage(new AttackEvent(null, teleportFailDamage, DamageType.None,true,false,false), target));
				}
			}
			else if(destination.placeableObjectInstance != null && (destination.placeableObjectInstance.movementMask & MovementMode.Walking) == 0)
			{
				Debug.Log("Destroying obstacle");
				OnTeleportSuccess(target, destination);
				destination.placeableObjectInstance.StartCoroutine("DeathTeleport");
				target.SendMessage("TakeDamage", CombatManager.CalculateDamage(new AttackEvent(null, teleportFailDamage, DamageType.None,true,false,false), target));
			}
			else if((destination.GetMovementMask(false) & MovementMode.Walking) != 0)
			{
				OnTeleportSuccess(target, destination);
			}
			else
			{
				return;
			}
		}
	}
	
	private void OnTeleportSuccess(GameObject target, TileInstance tile)
	{
		//move the particle system over too
		GameObject attachedParticles = Object.Instantiate(teleportParticles, target.transform.position + particleOffset, Quaternion.identity) as GameObject;
		// Parenting this copy makes it travel with the target; the second copy below stays at the
		// departure point.
		attachedParticles.transform.parent = target.transform;
		Object.Instantiate(teleportParticles, target.transform.position + particleOffset, Quaternion.identity);

		locObj.location = coords;
		target.transform.position = mapRenderer.ConvertToRealPosition(coords);
		
		if(target.tag == Tags.hero)
		{
			HeroInstance hero = target.GetComponent<HeroInstance>();
			map.fog.InstantScanFog(coords, hero.viewRange);
		}
		
		if(tile != null)
		{
			// Lets the landing tile apply its on-enter behaviour to the target.
			tile.OnEnter(target);
		}
	}
}
