using System.Collections.Generic;

// A free spot outside a room's door (direction 0 up, 1 right, 2 down, 3 left) and the doors a connection bridge could reach from it.
public class Door
{
	public MapCoordinate coord;
	public int direction;
	public List<Door> validTargets;

	public Door(MapCoordinate coord, int direction)
	{
		this.coord = coord;
		this.direction = direction;
	}

	public Door(MapCoordinate coord, int direction, List<Door> validTargets)
	{
		this.coord = coord;
		this.direction = direction;
		this.validTargets = validTargets;
	}
}
