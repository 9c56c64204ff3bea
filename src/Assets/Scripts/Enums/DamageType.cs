/// <summary>
/// Damage kinds; None is zero, followed by four real types.
/// </summary>
public enum DamageType
{
	None,
	Sharp,
	Heat,
	Chemical,
	Blight
}
