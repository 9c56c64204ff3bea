/*
 * Adds a list of map coordinate offsets to a placeable object.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Shattered Planet/Placeables/Multi Tile Placeable Object Instance")]
public class MultiTilePlaceableObjectInstance : PlaceableObjectInstance {
	public List<MapCoordinate> offsets;
}
