// The tags the game's objects carry in their data.
public static class Tags
{
	public const string hero = "Hero";
	public const string enemy = "Enemy";
	public const string map = "Map";
	public const string tile = "Tile";
	public const string sceneLoader = "SceneLoader";
}
