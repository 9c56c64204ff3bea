/*
 * Burns a tile: it tints the ground for a few ticks, then turns to embers, spreads to one or two
 * flammable neighbours and leaves ash. After that it is removed through GroundEffectManager. Tick
 * does nothing until Start has set init and the random spread and extinguish thresholds.
 * Placeables caught by the fire are left to run their own DeathFire coroutine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Fire : GroundEffect
{
	private MapInstance map;

	public TileInstance tile;

	private tk2dSprite groundSprite;

	private int fireSpreadTurns = 3;

	private int fireExtinguishTurns = 10;

	public TerrainData ashTerrain;

	public TerrainData ashCrumbleTerrain;

	[HideInInspector]
	public bool allowSpreading;

	private bool init;

	private void Start()
	{
		base.transform.localPosition = new Vector3(0f, 0f, -2f);
		this.map = GameObject.FindGameObjectWithTag("Map").GetComponent<MapInstance>();
		this.tile = base.transform.parent.GetComponent<TileInstance>();
		this.groundSprite = this.tile.transform.Find("Ground").GetComponent<tk2dSprite>();
		// A fire on water, on a blighted tile or on a teleporter destroys itself; on any other
		// tile it burns the placeable already there.
		if (this.tile.terrainData.refID.Contains("Water"))
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		if (this.tile.blight != null)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		if (this.tile.placeableObjectInstance != null)
		{
			if (this.tile.placeableObjectInstance.tag == "Teleporter")
			{
				UnityEngine.Object.Destroy(base.gameObject);
			}
			else
			{
				this.DestroyPlaceable(this.tile.placeableObjectInstance);
			}
		}
		base.GetComponent<tk2dSprite>().SetSprite("GroundEffect_Fire1");
		base.GetComponent<tk2dSpriteAnimator>().enabled = true;
		base.GetComponent<tk2dSpriteAnimator>().Play();
		this.allowSpreading = true;
		this.currentTurnsLeft = this.maxDuration;
		// Random.Range on ints excludes the upper bound, so spreading comes after 1 to 3 ticks and
		// removal after 5 to 9.
		this.fireSpreadTurns = UnityEngine.Random.Range(1, 4);
		this.fireExtinguishTurns = UnityEngine.Random.Range(5, 10);
		this.init = true;
	}

	public override void Tick()
	{
		if (!this.init)
		{
			return;
		}
		this.isProcessingTick = true;
		this.hasBeenEntered = false;
		this.currentTurnsLeft--;
		// Elapsed ticks are maxDuration minus currentTurnsLeft. With fireSpreadTurns 2, ticks 1
		// and 2 tint the ground at factors 0.5 and 1.0, and tick 3 takes the ember branch. The
		// removal branch is reached only after spreading is off and elapsed exceeds
		// fireExtinguishTurns.
		if (this.maxDuration - this.currentTurnsLeft <= this.fireSpreadTurns && this.allowSpreading)
		{
			this.groundSprite.color = Color.Lerp(Color.white, new Color(0.8f, 0.8f, 0.8f), (float)(this.maxDuration - this.currentTurnsLeft) / (float)this.fireSpreadTurns);
		}
		else if (this.maxDuration - this.currentTurnsLeft > this.fireSpreadTurns && this.allowSpreading)
		{
			base.GetComponent<tk2dSprite>().SetSprite("GroundEffect_Ember");
			base.GetComponent<tk2dSpriteAnimator>().enabled = false;
			// Spread runs before allowSpreading is cleared, because DestroyPlaceable returns early
			// once it is false.
			this.Spread();
			this.allowSpreading = false;
			// Crumble tiles are hidden entirely instead of turning to ash.
			if (this.tile.terrainData.refID.Contains("crumble"))
			{
				this.tile.gameObject.SetActive(false);
			}
			else
			{
				this.TurnTileToAsh();
			}
		}
		else if (this.maxDuration - this.currentTurnsLeft > this.fireExtinguishTurns)
		{
			this.isProcessingTick = false;
			GameObject.FindGameObjectWithTag("Map").GetComponent<GroundEffectManager>().DestroyGroundEffect(this);
			return;
		}
		this.isProcessingTick = false;
	}

	public override void Extinguish()
	{
		base.Extinguish();
		this.TurnTileToAsh();
	}

	private void TurnTileToAsh()
	{
		// Converts the tile only once; Range(1, 3) picks ash sprite 1 or 2.
		if (this.tile.terrainData != this.ashTerrain)
		{
			this.groundSprite.SetSprite("Tile_Ashes" + UnityEngine.Random.Range(1, 3));
			this.groundSprite.color = Color.white;
			this.tile.terrainData = this.ashTerrain;
		}
	}

	private void Spread()
	{
		List<TileInstance> neighbouringTiles = this.map.GetNeighbouringTiles(this.tile.coordinates);
		GroundEffectManager groundEffectManager = this.map.gameObject.GetComponent<GroundEffectManager>();
		// Lights one or two neighbours, taken in map order from those with no ground effect, no
		// blight, no teleporter and flammable terrain.
		int spreadCount = UnityEngine.Random.Range(1, 3);
		neighbouringTiles = neighbouringTiles.FindAll((TileInstance n) => n.groundEffect == null && n.blight == null && (n.placeableObjectInstance == null || n.placeableObjectInstance.tag != "Teleporter") && n.terrainData.isFlammable);
		for (int i = 0; i < spreadCount; i++)
		{
			if (i >= neighbouringTiles.Count)
			{
				break;
			}
			groundEffectManager.AddGroundEffect(this.source, base.gameObject, neighbouringTiles[i].coordinates, 0f, false);
			this.DestroyPlaceable(neighbouringTiles[i].placeableObjectInstance);
		}
	}

	/// <summary>
	/// Only items, events, shops, locks and mushroom obstacles burn. Each is activated and runs its
	/// DeathFire coroutine, while other placeables are left untouched.
	/// </summary>
	private void DestroyPlaceable(PlaceableObjectInstance placeable)
	{
		if (!this.allowSpreading)
		{
			return;
		}
		if (placeable != null)
		{
			if (placeable.GetComponent<ItemPlaceable>() || placeable.GetComponent<EventSpawner>() || placeable.GetComponent<ShopSpawner>() || placeable.GetComponent<LockPlaceable>())
			{
				placeable.gameObject.SetActive(true);
				placeable.StartCoroutine("DeathFire");
			}
			else
			{
				Obstacle obstacle = placeable.GetComponent<Obstacle>();
				if (obstacle != null && obstacle.type == ObstacleType.Mushroom)
				{
					placeable.gameObject.SetActive(true);
					placeable.StartCoroutine("DeathFire");
				}
			}
		}
	}
}
