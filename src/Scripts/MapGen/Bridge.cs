using System.Collections.Generic;

// The tiles joining a room to the room generated from it.
public class Bridge
{
	public Room source;
	public Room destination;
	public MapCoordinate sourceDoorLocation;
	/// <summary>
	/// No initializer, so tiles stays null until something assigns it.
	/// </summary>
	public List<TileInstance> tiles;
	public bool isGlyphed;
}
