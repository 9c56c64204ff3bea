using UnityEngine;

// A button that sends functionName with its string parameter to target when clicked (the mission cards' Go button).
public class ButtonMessageWithString : MonoBehaviour
{
	public GameObject target;
	public string functionName;
	public string parameter;

	void OnClick()
	{
		if(!enabled)
		{
			return;
		}
		GameObject receiver = (target != null) ? target : gameObject;
		receiver.SendMessage(functionName, parameter, SendMessageOptions.DontRequireReceiver);
	}
}
