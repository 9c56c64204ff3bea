/*
 * Spawns ground effects over an area around a map tile, keeps each one it places in groundEffects,
 * and advances them each turn. AddGroundEffect picks the tiles in the area. DrawGroundEffect
 * creates the prefab at the centre tile, parents it to the target tile and starts its outward
 * blast. The tile holds the new effect in either its blight slot or its groundEffect slot.
 * DestroyGroundEffect undoes that bookkeeping, and Tick forwards a tick to each effect, which may
 * call DestroyGroundEffect in turn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GroundEffectManager : MonoBehaviour
{
	public bool isProcessingTick = false;

	/// <summary>
	/// This holds only the most recently spawned instance, because each DrawGroundEffect call
	/// overwrites it.
	/// </summary>
	private GameObject groundEffectSpawner;
	[HideInInspector] public List<GroundEffect> groundEffects;
	
	/// <summary>
	/// AddGroundEffect sets this before calling DrawGroundEffect, which uses it as the launch point
	/// for every effect it spawns.
	/// </summary>
	private Vector3 startLocation;
	private int tickCounter = 0;
	
	public void AddGroundEffect(GameObject source, GameObject groundEffectsPrefab, MapCoordinate location, float radius, bool checkPlaceable=true)
	{
		MapInstance mapInstance = GameObject.FindGameObjectWithTag("Map").GetComponent<MapInstance>();
		TileInstance tileInstance = mapInstance.GetTile(location);
		// The centre tile's position, offset by -2 on z, is where each effect starts its blast.
		startLocation = tileInstance.transform.position + new Vector3(0, 0, -2);

		// A whole-number radius covers the tiles within that Euclidean distance of the centre; any
		// other radius covers the full square from -floor(radius) to floor(radius), so 1.5 gives a
		// 3 by 3 block.
		if (radius % 1 == 0)
		{
			for (int x = -Mathf.FloorToInt(radius); x < Mathf.FloorToInt(radius) + 1; x++)
			{
				for (int y = -Mathf.FloorToInt(radius); y < Mathf.FloorToInt(radius) + 1; y++)
				{
					if (Vector2.Distance(new Vector2(x, y), new Vector2(0, 0)) <= radius)
					{
						MapCoordinate coord = new MapCoordinate(location.x + x, location.y + y);

						if (radius % 2 != 0)
						{
							// For odd radii above 1, this drops the four diagonal tiles where |x|
							// = |y| = radius - 1. Radius 3 admits (2,2) at distance 2.83, but this
							// test removes it. Radius 1 keeps every tile that passes the distance
							// test, since radius - 1 is 0.
							if (Mathf.Abs(x) != Mathf.Abs(y) || Mathf.Abs(x) != radius - 1 || radius - 1 == 0)
							{
								DrawGroundEffect(source, groundEffectsPrefab, coord, radius, checkPlaceable);
							}
						}
						else
						{
							DrawGroundEffect(source, groundEffectsPrefab, coord, radius, checkPlaceable);
						}
					}
				}
			}
		}
		else
		{
			for (int x = -Mathf.FloorToInt(radius); x < Mathf.FloorToInt(radius) + 1; x++)
			{
				for (int y = -Mathf.FloorToInt(radius); y < Mathf.FloorToInt(radius) + 1; y++)
				{
					MapCoordinate coord = new MapCoordinate(location.x + x, location.y + y);
					
					DrawGroundEffect(source, groundEffectsPrefab, coord, radius, checkPlaceable);
				}
			}
		}
	}
	
	
	private void DrawGroundEffect(GameObject source, GameObject groundEffectsPrefab, MapCoordinate location, float radius, bool checkPlaceable=true)
	{
		MapInstance mapInstance = GameObject.FindGameObjectWithTag("Map").GetComponent<MapInstance>();
		TileInstance tileInstance = null;
		
		// Get the Tile to spawn on
		tileInstance = mapInstance.GetTile(location);

		if (tileInstance != null)
		{
			// We are not a legal position for the effect
			if ((tileInstance.GetMovementMask(checkPlaceable) & groundEffectsPrefab.GetComponent<GroundEffect>().movementMask) == 0)
			{
				Debug.Log("Initial tile is not legal");
				return;
			}

			// Blights sit in their own slot, so only a non-Blight effect already in the
			// groundEffect slot is replaced.
			if (tileInstance.groundEffect != null && tileInstance.groundEffect.GetType() != typeof(Blight))
			{
				// We must be putting this on a tile with some BS already on it, so clear off the previous garbage
				groundEffects.Remove(tileInstance.groundEffect);
				Destroy(tileInstance.groundEffect.transform.gameObject);
				tileInstance.groundEffect = null;
			}
			
			
			// The effect spawns at the centre tile and small, which matches the first frame of its
			// blast toward endLocation.
			groundEffectSpawner = (GameObject)Instantiate(groundEffectsPrefab, startLocation, Quaternion.identity);
			groundEffectSpawner.GetComponent<GroundEffect>().endLocation = tileInstance.transform.position + new Vector3(0, 0, -2);
			groundEffectSpawner.GetComponent<GroundEffect>().startLocation = startLocation;
			groundEffectSpawner.GetComponent<GroundEffect>().source = source;
			// Parenting the effect to the tile lets DestroyGroundEffect find the TileInstance
			// whose slot it must clear.
			groundEffectSpawner.transform.parent = tileInstance.transform;
			groundEffectSpawner.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
			
			// This is set here as well as in Start, so the count is ready even before Start runs.
			groundEffectSpawner.GetComponent<GroundEffect>().currentTurnsLeft = groundEffectSpawner.GetComponent<GroundEffect>().maxDuration;
			
			if (groundEffectSpawner.GetComponent<GroundEffect>().GetType() == typeof(Blight))
			{
				if (tileInstance.blight != null)
				{
					// A blight already here gives way to the new one, as another ground effect does above
					groundEffects.Remove(tileInstance.blight);
					Destroy(tileInstance.blight.gameObject);
				}
				tileInstance.blight = groundEffectSpawner.GetComponent<Blight>();
				groundEffects.Add(tileInstance.blight);
			}
			else
			{
				tileInstance.groundEffect = groundEffectSpawner.GetComponent<GroundEffect>();
				groundEffects.Add(tileInstance.groundEffect);
			}
			
			// The blast starts only after placement, so startLocation and endLocation are already
			// set.
			groundEffectSpawner.SendMessage("BlastOutward", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void DestroyGroundEffect(GroundEffect groundEffect)
	{
		groundEffects.Remove(groundEffect);
		// Destroy takes effect at the end of the frame, so the transform and its parent can still
		// be read below.
		Destroy(groundEffect.transform.gameObject);
		if (groundEffect.GetType() == typeof(Blight))
			groundEffect.transform.parent.GetComponent<TileInstance>().blight = null;
		else
			groundEffect.transform.parent.GetComponent<TileInstance>().groundEffect = null;
	}
	
	public IEnumerator Tick()
	{
		isProcessingTick = true;

		groundEffects.TrimExcess();

		// Iterate backwards because ground effects to delete when processing ticks
		for (int i = groundEffects.Count - 1; i >= 0; i--)
		{
			// Destroyed Unity objects compare equal to null, so stale entries are skipped rather
			// than messaged.
			if (groundEffects[i] != null)
			{
				// SendMessage runs GroundEffect.Tick at once; a removal by DestroyGroundEffect
				// shifts only later indices, which were already visited.
				groundEffects[i].SendMessage("Tick", SendMessageOptions.DontRequireReceiver);
			}
		}

		tickCounter++;

		isProcessingTick = false;

		// All the work happens in the first step, so the coroutine ends without waiting a frame.
		yield break;
	}
}
