// A terrain type's ground sprite and its height offset (a random one within the offset when variableHeight).
[System.Serializable]
public class MapTileTypeAssignerElement {
	public TerrainData terrainData;
	public tk2dSpriteCollectionData collection;
	public string spriteName;
	public bool variableHeight;
	public float heightOffset;
}
