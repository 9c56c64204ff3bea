/*
 * ScriptableObject asset holding an array of graphic assigner elements.
 */
using UnityEngine;

public class MapPlaceableGraphicAssigner : ScriptableObject {

    public MapPlaceableGraphicAssignerElement[] tileTypes;

}
