/*
 * Shows a localized yes/no question; either button hides the window and sends the asker's callback
 * by name with true or false.
 */
using UnityEngine;

// The yes/no question window (UIRootManager.ShowQuestion): the answer goes back to the asker as callbackFunction(bool).
public class QuestionPanelHandler : MonoBehaviour
{
	public UILabel questionLabel;

	private GameObject target;
	private string callbackFunction = string.Empty;

	public void ShowQuestion(GameObject src, string callbackFunction, string question)
	{
		target = src;
		this.callbackFunction = callbackFunction;
		gameObject.SetActive(true);
		questionLabel.text = Localization.instance.Get(question);
	}

	void OnYesClick()
	{
		Answer(true);
	}

	void OnNoClick()
	{
		Answer(false);
	}

	void Answer(bool isYes)
	{
		gameObject.SetActive(false);
		// Clearing target before the send lets the callback ask a new question without it being
		// wiped, and stops a second click answering twice.
		GameObject asker = target;
		target = null;
		if(asker != null)
		{
			asker.SendMessage(callbackFunction, isYes, SendMessageOptions.DontRequireReceiver);
		}
	}
}
