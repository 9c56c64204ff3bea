// One placeable prefab and how many of it appear (a random count from minimum to maximum, both included).
[System.Serializable]
public class PlaceablesListElement
{
	public PlaceableObjectInstance placeable;
	/// <summary>
	/// Minimum 1 and maximum 3 give one, two or three copies.
	/// </summary>
	public int minimumToAppear;
	public int maximumToAppear;
}
