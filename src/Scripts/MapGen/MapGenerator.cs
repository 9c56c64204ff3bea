using UnityEngine;

// Builds a level's map into the MapInstance from a theme; BasicMapGenerator is the one in use.
public class MapGenerator : MonoBehaviour
{
	public virtual void GenerateMap(MapInstance mapInstance, EnemyHandler enemyHandler, HeroInstance hero, MapTheme theme, GameObject tilePrefab)
	{
	}
}
