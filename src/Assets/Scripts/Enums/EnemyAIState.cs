/// <summary>
/// Enemy AI states from Unaware through Dead; Unaware is zero.
/// </summary>
public enum EnemyAIState
{
	Unaware,
	Alert,
	Following,
	Corrupted,
	Dead
}
