/// <summary>
/// Four possible responses to blight, from taking damage to being destroyed.
/// </summary>
public enum BlightReaction
{
	TakesDamage,
	Immune,
	Corrupt,
	Destroy
}
