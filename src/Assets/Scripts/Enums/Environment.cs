/// <summary>
/// Two environments, Exterior and Hub; Exterior is the default zero.
/// </summary>
public enum Environment
{
	Exterior,
	Hub
}
