/// <summary>
/// Item categories; None is zero and values keep their declared order.
/// </summary>
public enum ItemType
{
	None,
	Weapon,
	Armor,
	Gun,
	Potion,
	Throwable,
	Consumable,
	Consumeable,
	Pet,
	KeyItem,
	Currency
}
