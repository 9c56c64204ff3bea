/*
 * Init must run before ShowPath or FadePath, because it finds the hero and the map renderer by
 * tag. ShowPath replaces any old markers with one per path coordinate. markers and markedTiles are
 * parallel lists whose entries share an index. FadePath removes every marker standing on the
 * hero's current location.
 */
using UnityEngine;
using System.Collections.Generic;

// Marks the tiles of the hero's path; each mark goes as the hero steps on its tile.
public class PathRenderer : MonoBehaviour
{
	public GameObject pathMarkerPrefab;
	
	private LocatableObject hero;
	private MapRenderer mapRenderer;
	private List<GameObject> markers = new List<GameObject>();
	private List<MapCoordinate> markedTiles = new List<MapCoordinate>();
	
	public void Init()
	{
		hero = GameObject.FindGameObjectWithTag("Hero").GetComponent<LocatableObject>();
		mapRenderer = GameObject.FindGameObjectWithTag("Map").GetComponent<MapRenderer>();
		ClearPath();
	}
	
	public void ShowPath(IEnumerable<MapCoordinate> path)
	{
		ClearPath();
		foreach(MapCoordinate coords in path)
		{
			// Each marker sits at the tile's real position offset by -1 on z and is parented to
			// this object.
			GameObject marker = Instantiate(pathMarkerPrefab, mapRenderer.ConvertToRealPosition(coords) + new Vector3(0, 0, -1), Quaternion.identity) as GameObject;
			marker.transform.parent = transform;
			markers.Add(marker);
			markedTiles.Add(coords.Clone());
		}
	}
	
	public void FadePath()
	{
		// The loop walks backwards so that RemoveAt does not shift entries that have not been
		// checked yet.
		for(int i = markers.Count - 1; i >= 0; i--)
		{
			if(markedTiles[i].CalculateManhattanDistanceBetweenCoordinates(hero.location) == 0)
			{
				Destroy(markers[i]);
				markers.RemoveAt(i);
				markedTiles.RemoveAt(i);
			}
		}
	}
	
	public void ClearPath()
	{
		foreach(GameObject marker in markers)
		{
			Destroy(marker);
		}
		markers.Clear();
		markedTiles.Clear();
	}
}
