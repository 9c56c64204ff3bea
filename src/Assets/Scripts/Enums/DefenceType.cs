/// <summary>
/// How a defence responds to damage, from None through Absorb.
/// </summary>
public enum DefenceType
{
	None,
	Sensitive,
	Resistant,
	Immune,
	Absorb
}
