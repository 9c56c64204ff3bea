/// <summary>
/// Event flow states, in order from NoEvent through GotAcknowledgement.
/// </summary>
public enum EventState
{
	NoEvent,
	Question,
	WaitingForResponse,
	Testing,
	WaitingForTestAcknowledgement,
	Success,
	Failure,
	WaitingForResultAcknowledgement,
	GotAcknowledgement
}
