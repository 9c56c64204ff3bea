/// <summary>
/// Two background colours for a consumable, Yellow at zero.
/// </summary>
public enum ConsumableBGColor
{
	Yellow,
	Purple
}
