using System.Collections.Generic;

// Enemies a theme scatters over a set of rooms.
[System.Serializable]
public class EnemiesList
{
	/// <summary>
	/// Serializable so the list can be edited inside a MapTheme asset.
	/// </summary>
	public List<EnemiesListElement> enemyList;
}
