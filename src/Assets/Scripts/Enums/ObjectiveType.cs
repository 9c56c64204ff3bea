/// <summary>
/// Objective kinds for missions; KillEnemy is the zero default.
/// </summary>
public enum ObjectiveType
{
	KillEnemy,
	CollectItem,
	AcquireDestroyItem
}
