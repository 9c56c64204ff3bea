// A theme and the level depths it may appear at (both included).
[System.Serializable]
public class MapThemeSelectorElement
{
	public MapTheme theme;
	/// <summary>
	/// With minimumDepth 2 and maximumDepth 4, the theme can appear at depths 2, 3 and 4.
	/// </summary>
	public int minimumDepth;
	public int maximumDepth;
}
