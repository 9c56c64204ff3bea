/// <summary>
/// Stat an event option tests; None means no check.
/// </summary>
public enum EventOptionCheckStat
{
	None,
	Strength,
	Wits,
	Fate
}
