/*
 * Spawns purple target markers on the tiles within an item's range of the hero, and removes them
 * again. Markers are parented to this object, so RemoveTargetOverlay clears them by destroying
 * every child. AddTargetOverlay calls it first, so only one set is ever shown.
 */
using UnityEngine;
using System.Collections.Generic;


// This class is responsible for spawning and target overlays around heroes and highgrounds
public class UITargetSystem : MonoBehaviour 
{
	public GameObject targetPrefab = null;
	
	public GameObject hero = null;
	
	private GameObject targetSpawner = null;
	
	// adds target overlays based on the range
	public void AddTargetOverlay(ItemData item)
	{
		float range = item.maxRange;
		MapInstance map = GameObject.FindGameObjectWithTag("Map").GetComponent<MapInstance>();
		MapCoordinate heroLoc = hero.GetComponent<LocatableObject>().location;
		MapCoordinate tileLoc;
		
        TileInstance tile = null;
		
		RemoveTargetOverlay();
		
		// Scans the square from -floor(range) to +floor(range) and keeps the Manhattan diamond
		// inside it; range 2 scans 25 tiles and keeps at most 13.
		for(int i = -Mathf.FloorToInt(range); i < Mathf.FloorToInt(range) +1 ; i++)
		{
			for(int j = -Mathf.FloorToInt(range); j < Mathf.FloorToInt(range) +1 ; j++)
			{
				tileLoc = new MapCoordinate(heroLoc.x+i,heroLoc.y+j);
				tile = map.GetTile (tileLoc);

				if(tile == null)
				{	
					continue;
				}

				if(heroLoc.CalculateManhattanDistanceBetweenCoordinates(tileLoc) > range)
				{	
					continue;
				}
				
				// Tiles that are fully fogged or crumbling get no marker.
				if(!map.fog.IsTotallyFoggedAtCoordinate(tileLoc) && !tile.terrainData.isCrumbleTile)
				{
					// The hero's own tile is skipped only when the item is revealed and cannot
					// target Self.
					if(heroLoc.x == tileLoc.x && heroLoc.y == tileLoc.y && (item.targetMask & ItemTargetOption.Self) == 0 && item.IsRevealed == true)
						continue;
					
					targetSpawner = null;
	
					// Each marker sits on its tile's position, moved by -3 on z.
					targetSpawner = (GameObject)Instantiate(targetPrefab,tile.transform.position+new Vector3(0,0,-3),Quaternion.identity);
					targetSpawner.transform.parent = this.transform;
					targetSpawner.GetComponent<SmoothMoves.BoneAnimation>().Play("TargetPurple");

				}
			}
		}
	}
	
	public void RemoveTargetOverlay()
	{
		// Children are copied into a list first so the transform is not changed while being
		// enumerated; Destroy only takes effect at the end of the frame.
		List<GameObject> children = new List<GameObject>();
		
		foreach(Transform child in transform)
		{
			children.Add(child.gameObject);
		}
		
		children.ForEach(child => Destroy(child));
	}
}
