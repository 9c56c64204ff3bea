using System.Collections.Generic;

// The kinds of room a theme builds its level from.
[System.Serializable]
public class RoomTypeData
{
	/// <summary>
	/// Serializable so the list can be edited inside a MapTheme asset.
	/// </summary>
	public List<RoomType> roomTypes;
}
