// A kind of room: how many of it a level gets and its size bounds (the room grows within max, with a min-sized core).
[System.Serializable]
public class RoomType
{
	/// <summary>
	/// Keep each minimum no greater than its matching maximum.
	/// </summary>
	public int minNumRooms;
	public int maxNumRooms;
	public int minWidth;
	public int maxWidth;
	public int minHeight;
	public int maxHeight;
	public bool hasLake;
}
