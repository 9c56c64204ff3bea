/// <summary>
/// Clone availability states: Available, Locked and ComingSoon, counting from zero.
/// </summary>
public enum CloneState
{
	Available,
	Locked,
	ComingSoon
}
