using System.Collections.Generic;

// A room while the map is generated. Coordinates in the sets and doorCoordinates are relative to startingPosition; tiles are keyed by map coordinates.
public class Room
{
	public int width;
	public int height;
	public RoomBiome biome;
	public MapCoordinate startingPosition;
	public List<MapCoordinate> doorCoordinates;
	public Dictionary<MapCoordinate, TileInstance> tiles;
	public HashSet<MapCoordinate> freeTileCoordinates;
	public HashSet<MapCoordinate> freeBlockablePlaceableCoordinates;
	public HashSet<MapCoordinate> obstaclesCoordinates;
	public bool glyphRoom;
}
