/*
 * Asset data pairing an item with a list of map coordinate offsets.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlaceableObjectData : ScriptableObject {
	public ItemData attachedItem;
	public List<MapCoordinate> offsets;
}
