/// <summary>
/// Two targets, Self and Enemy; Self is the zero default.
/// </summary>
public enum TargetType
{
	Self,
	Enemy
}
