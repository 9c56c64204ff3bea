// A line shown in the incoming message panel: its sender's portrait sprite (empty or null: the default one) and the text.
[System.Serializable]
public class IncomingMessageInfo
{
	public string portraitSpriteName;
	public string message;

	public IncomingMessageInfo(string portraitSpriteName, string message)
	{
		this.portraitSpriteName = portraitSpriteName;
		this.message = message;
	}
}
