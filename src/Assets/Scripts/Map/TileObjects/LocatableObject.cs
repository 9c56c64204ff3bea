using UnityEngine;

// Where an object stands on the map grid.
[AddComponentMenu("Shattered Planet/Locatable Object")]
public class LocatableObject : MonoBehaviour {
	public MapCoordinate location = new MapCoordinate(0, 0);
	public MapCoordinate prevLocation = new MapCoordinate(0, 0);
	public MapCoordinate nextLocation = new MapCoordinate(0, 0);

	// The map's tile at the current location (null off the map).
	public TileInstance tile {
		get {
			GameObject map = GameObject.FindGameObjectWithTag("Map");
			if (map == null) {
				return null;
			}
			return map.GetComponent<MapInstance>().GetTile(location);
		}
	}
}
