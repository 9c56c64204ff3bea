using UnityEngine;

// A tab that sends functionName with its index to target when clicked (the data log's, the survival kit's and the IAP shop's tabs).
public class ButtonMessageWithInt : MonoBehaviour
{
	public GameObject target;
	public string functionName;
	public int parameter;

	void OnClick()
	{
		target.SendMessage(functionName, parameter, SendMessageOptions.DontRequireReceiver);
	}
}
