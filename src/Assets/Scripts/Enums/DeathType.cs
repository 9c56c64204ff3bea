/// <summary>
/// Ways a character can die; Normal is the zero value.
/// </summary>
public enum DeathType
{
	Normal,
	Fall,
	Fire,
	Blight,
	Chemical,
	Teleport
}
