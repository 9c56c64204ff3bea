/// <summary>
/// Whether a stat change adds to a value or overrides it.
/// </summary>
public enum StatChangeType
{
	Add,
	Override
}
