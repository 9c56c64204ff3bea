// One enemy prefab and how many of it appear (a random count from minimum to maximum, both included).
[System.Serializable]
public class EnemiesListElement
{
	public EnemyInstance enemy;
	/// <summary>
	/// Keep minimumToAppear no greater than maximumToAppear.
	/// </summary>
	public int minimumToAppear;
	public int maximumToAppear;
}
