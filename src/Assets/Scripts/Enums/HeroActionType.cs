/// <summary>
/// Hero's action for a turn; InputHandler sets UseItem for items.
/// </summary>
public enum HeroActionType
{
	None,
	Move,
	Attack,
	Interact,
	UseItem
}
