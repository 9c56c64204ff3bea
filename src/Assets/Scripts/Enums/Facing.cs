/// <summary>
/// Four diagonal facings, front and back, left and right.
/// </summary>
public enum Facing
{
	FrontLeft,
	FrontRight,
	BackLeft,
	BackRight
}
