/*
 * Finds a terrain's ground sprite: the first tileTypes entry whose terrainData matches gives a new
 * SpriteInfo with its collection, sprite name and height settings.
 */
using UnityEngine;

// The ground sprite of each terrain type, read by MapRenderer.
public class MapTileTypeAssigner : ScriptableObject {
	public MapTileTypeAssignerElement[] tileTypes;

	public SpriteInfo getSprite(TerrainData terrainData) {
		foreach (MapTileTypeAssignerElement element in tileTypes) {
			if (element.terrainData == terrainData) {
				SpriteInfo info = new SpriteInfo(element.collection, element.spriteName);
				info.variableHeight = element.variableHeight;
				info.heightOffset = element.heightOffset;
				return info;
			}
		}
		// Without a match, it warns and returns a default-constructed SpriteInfo rather than null.
		Debug.LogWarning("No ground sprite for terrain " + terrainData.refID);
		return new SpriteInfo();
	}
}
