/// <summary>
/// Two melee styles; Punch is the zero default.
/// </summary>
public enum MeleeType
{
	Punch,
	Slashing
}
