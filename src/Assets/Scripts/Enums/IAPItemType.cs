/// <summary>
/// Shop product kinds; only Crystal is consumed, the rest become owned.
/// </summary>
public enum IAPItemType
{
	Crystal,
	CrystalDoubler,
	StarterPack,
	Costume,
	Companion
}
