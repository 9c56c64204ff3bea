using System.Collections.Generic;

// The ground, obstacles, lakes, bridges and crumbling edges a room is made of.
[System.Serializable]
public class RoomBiome
{
	public bool offCriticalPath;

	public TerrainData primaryTileType;
	public TerrainData secondaryTileType;
	public TerrainData transitionTileType;
	public TerrainData lakeTileType;
	public TerrainData bridgeTileType;
	public TerrainData primaryCrumbleType;
	public TerrainData secondaryCrumbleType;
	public float proportionOfRoomPrimary;

	public List<PlaceableObjectInstance> primaryObstacles;
	public List<PlaceableObjectInstance> secondaryObstacles;
	public float proportionOfRoomObstacles;
}
