using System.Collections.Generic;

// Placeables (items, event triggers) a theme scatters over a set of rooms.
[System.Serializable]
public class PlaceablesList
{
	/// <summary>
	/// Serializable so the list can be edited inside a MapTheme asset.
	/// </summary>
	public List<PlaceablesListElement> placeables;
}
