/// <summary>
/// Two mission kinds; Survival is the zero default.
/// </summary>
public enum MissionType
{
	Survival,
	Mission
}
