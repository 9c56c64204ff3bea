/*
 * Keeps one fog object per map coordinate in fogTiles and decides which tiles are shown, revealed
 * or drawn as edge fog around the hero. GenerateFog or DeserializeFromString fill the dictionary
 * through AddFogInstance. DrawFog positions every tile and hides those far from the hero, and the
 * two scan methods reveal a diamond of tiles around a coordinate. Each reveal also increments the
 * hero's discoveredTiles and totalTiles counters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FogSystem : MonoBehaviour
{
	[HideInInspector]
	public MapInstance mapInstance;
	[HideInInspector]
	public MapRenderer mapRenderer;
	[HideInInspector]
	public Dictionary<MapCoordinate, FogInstance> fogTiles;

	/// <summary>
	/// The dictionary is created in Awake so that it exists before AddFogInstance runs on a newly
	/// instantiated prefab.
	/// </summary>
	public void Awake()
	{
		this.fogTiles = new Dictionary<MapCoordinate, FogInstance>();
	}

	private void OnDestroy()
	{
		this.fogTiles.Clear();
	}

	/// <summary>
	/// Removes only the dictionary entry; the fog object itself stays in the scene.
	/// </summary>
	private void DeleteFog(MapCoordinate fogToDelete)
	{
		this.fogTiles.Remove(fogToDelete);
	}

	public void GenerateFog()
	{
		// Needs at least one map tile, since Min and Max throw on an empty sequence.
		int minX = this.mapInstance.tiles.Min((KeyValuePair<MapCoordinate, TileInstance> kvp) => kvp.Key.x);
		int maxX = this.mapInstance.tiles.Max((KeyValuePair<MapCoordinate, TileInstance> kvp) => kvp.Key.x);
		int minY = this.mapInstance.tiles.Min((KeyValuePair<MapCoordinate, TileInstance> kvp) => kvp.Key.y);
		int maxY = this.mapInstance.tiles.Max((KeyValuePair<MapCoordinate, TileInstance> kvp) => kvp.Key.y);
		GameObject fogTilePrefab = ResourceCache.GetFogTilePrefab();
		// Covers the map's bounding box plus a margin with exclusive upper bounds, so tiles
		// spanning x 0 to 10 give fog for x -9 to 18. New fog starts disabled.
		for (int x = minX - 9; x < maxX + 9; x++)
		{
			for (int y = minY - 9; y < maxY + 9; y++)
			{
				GameObject fogObject = (GameObject)UnityEngine.Object.Instantiate(fogTilePrefab);
				FogInstance fogInstance = fogObject.GetComponent<FogInstance>();
				this.AddFogInstance(new MapCoordinate(x, y), fogInstance);
				fogInstance.SetEnabled(false);
			}
		}
	}

	public void DrawFog()
	{
		HeroInstance hero = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>();
		foreach (FogInstance fogInstance in this.fogTiles.Values)
		{
			fogInstance.transform.position = this.mapRenderer.ConvertToRealPosition(fogInstance.coordinates) + 20f * Vector3.forward;
			// The visible window grows with screen width: 1920 pixels gives 16, so fog shows only
			// within 15 tiles of the hero on each axis, and only while unrevealed.
			int visibleRange = Mathf.CeilToInt(Screen.width / 120f);
			if (Mathf.Abs(fogInstance.coordinates.x - hero.GetComponent<LocatableObject>().location.x) < visibleRange && Mathf.Abs(fogInstance.coordinates.y - hero.GetComponent<LocatableObject>().location.y) < visibleRange)
			{
				fogInstance.SetEnabled(!fogInstance.revealed);
			}
			else
			{
				fogInstance.SetEnabled(false);
			}
		}
		this.InstantScanFog(hero.GetComponent<LocatableObject>().location, hero.viewRange);
	}

	/// <summary>
	/// Joins each tile's serialized form with commas inside brackets; with no tiles the result is
	/// "[]".
	/// </summary>
	public string SerializeToString()
	{
		string text = "[";
		foreach (FogInstance fogInstance in this.fogTiles.Values)
		{
			text = text + fogInstance.SerializeToString() + ",";
		}
		text = text.TrimEnd(',', ' ');
		return text + "]";
	}

	/// <summary>
	/// Instantiates a fresh fog prefab and fills it from the list; a repeated coordinate makes
	/// Dictionary.Add throw.
	/// </summary>
	public static FogSystem DeserializeFromString(string source)
	{
		FogSystem fogSystem = (UnityEngine.Object.Instantiate(ResourceCache.GetFogPrefab()) as GameObject).GetComponent<FogSystem>();
		foreach (string serializedFog in JSONHelper.ConvertStringToList(source))
		{
			FogInstance fogInstance = FogInstance.DeserializeFromString(serializedFog);
			fogSystem.AddFogInstance(fogInstance.coordinates, fogInstance);
		}
		return fogSystem;
	}

	public void AddFogInstance(MapCoordinate coords, FogInstance fogInstance)
	{
		this.fogTiles.Add(coords, fogInstance);
		fogInstance.coordinates = coords;
		fogInstance.transform.parent = base.transform;
	}

	public FogInstance GetFogTile(MapCoordinate coords)
	{
		if (this.fogTiles.ContainsKey(coords))
		{
			return this.fogTiles[coords];
		}
		return null;
	}

	public bool IsFogAtCoordinate(MapCoordinate coords)
	{
		FogInstance fogTile = this.GetFogTile(coords);
		// A missing fog tile counts as clear.
		return !(fogTile == null) && !fogTile.revealed;
	}

	public bool IsTotallyFoggedAtCoordinate(MapCoordinate coords)
	{
		FogInstance fogTile = this.GetFogTile(coords);
		// A tile is totally fogged only if a fog tile exists, is not half fog and is active in the
		// hierarchy.
		return !(fogTile == null) && !fogTile.halfFog && fogTile.gameObject.activeInHierarchy;
	}

	/// <summary>
	/// Rows i run from -range to range with half width range + 1 - |i|, forming a diamond. Border
	/// cells get edge fog, except the two tips at i = 0, |j| = range + 1, and inner cells are
	/// revealed. For range 2 this reveals 3 cells in row 0 and 3 in each of rows ±1, and rows ±2
	/// are all edge. The scan is skipped on the hub map.
	/// </summary>
	public void ScanFog(MapCoordinate coords, int range)
	{
		HeroInstance hero = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>();
		if (hero.HUBMap)
		{
			return;
		}
		FogInstance fogInstance = null;
		for (int i = -range; i < range + 1; i++)
		{
			int rowHalfWidth = range + 1 - Mathf.Abs(i);
			for (int j = -rowHalfWidth; j < rowHalfWidth + 1; j++)
			{
				if (Mathf.Abs(j) == rowHalfWidth || Mathf.Abs(i) == range || Mathf.Abs(j) == range)
				{
					if (i != 0 || Mathf.Abs(j) != range + 1)
					{
						fogInstance = this.GetFogTile(new MapCoordinate(coords.x + j, i + coords.y));
						if (fogInstance != null && !fogInstance.revealed)
						{
							fogInstance.EdgeFog();
						}
					}
				}
				else
				{
					fogInstance = this.GetFogTile(new MapCoordinate(coords.x + j, i + coords.y));
					if (fogInstance != null && !fogInstance.revealed)
					{
						hero.discoveredTiles++;
						hero.totalTiles++;
						fogInstance.revealed = true;
						LocatableObject heroLocatable = hero.GetComponent<LocatableObject>();
						// The fade direction comes from the hero's last step. Horizontal movement
						// takes precedence, with right as 1 and left as 3; otherwise up is 0, and
						// down or no movement is 2.
						MapCoordinate movement = new MapCoordinate(heroLocatable.location.x - heroLocatable.prevLocation.x, heroLocatable.location.y - heroLocatable.prevLocation.y);
						int direction = 0;
						if (movement.x == 0)
						{
							if (movement.y > 0)
							{
								direction = 0;
							}
							else
							{
								direction = 2;
							}
						}
						else if (movement.x > 0)
						{
							direction = 1;
						}
						else
						{
							direction = 3;
						}
						fogInstance.FadeFogAway(direction);
					}
				}
			}
		}
	}

	/// <summary>
	/// Uses the same diamond as ScanFog, but applies edges and reveals at once without fades, and
	/// also runs on the hub map.
	/// </summary>
	public void InstantScanFog(MapCoordinate coords, int range)
	{
		HeroInstance hero = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>();
		FogInstance fogInstance = null;
		for (int i = -range; i < range + 1; i++)
		{
			int rowHalfWidth = range + 1 - Mathf.Abs(i);
			for (int j = -rowHalfWidth; j < rowHalfWidth + 1; j++)
			{
				if (Mathf.Abs(j) == rowHalfWidth || Mathf.Abs(i) == range || Mathf.Abs(j) == range)
				{
					if (i != 0 || Mathf.Abs(j) != range + 1)
					{
						fogInstance = this.GetFogTile(new MapCoordinate(coords.x + j, i + coords.y));
						if (fogInstance != null && !fogInstance.revealed)
						{
							fogInstance.EdgeFogInstant();
						}
					}
				}
				else
				{
					fogInstance = this.GetFogTile(new MapCoordinate(coords.x + j, i + coords.y));
					if (fogInstance != null && !fogInstance.revealed)
					{
						hero.discoveredTiles++;
						hero.totalTiles++;
						fogInstance.revealed = true;
						fogInstance.SetEnabled(false);
					}
				}
			}
		}
	}
}
