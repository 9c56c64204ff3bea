using UnityEngine;
using System.Collections.Generic;

// The incoming message panel (Zek's lines, tutorials, event news): messages queue up and are shown one at a time,
// a click shows the next; turns are locked meanwhile. When the last one is read, the object named by SetTarget gets MessageComplete.
public class IncomingMessageHandler : MonoBehaviour
{
	public GameObject messageWindow;
	public UILabel messageLabel;
	public UISprite portraitSprite;
	public string defaultPortraitSpriteName = string.Empty;

	private Queue<IncomingMessageInfo> messages = new Queue<IncomingMessageInfo>();
	private string targetName = string.Empty;

	public void ShowMessage(IncomingMessageInfo message)
	{
		messages.Enqueue(message);
		if(!messageWindow.activeSelf)
		{
			ShowNextMessage();
		}
	}

	public void ShowMessage(List<IncomingMessageInfo> messageList)
	{
		foreach(IncomingMessageInfo message in messageList)
		{
			messages.Enqueue(message);
		}
		if(!messageWindow.activeSelf)
		{
			ShowNextMessage();
		}
	}

	public void SetTarget(string target)
	{
		targetName = target;
	}

	void OnMessageClicked()
	{
		ShowNextMessage();
	}

	void ShowNextMessage()
	{
		if(messages.Count == 0)
		{
			MessagesFinished();
			return;
		}

		IncomingMessageInfo message = messages.Dequeue();
		messageWindow.SetActive(true);
		messageLabel.text = message.message;
		if(portraitSprite != null)
		{
			portraitSprite.spriteName = string.IsNullOrEmpty(message.portraitSpriteName) ? defaultPortraitSpriteName : message.portraitSpriteName;
		}
		LockTurn(true);
	}

	void MessagesFinished()
	{
		messageWindow.SetActive(false);
		LockTurn(false);

		if(targetName != string.Empty)
		{
			GameObject target = GameObject.Find(targetName);
			targetName = string.Empty;
			if(target != null)
			{
				target.SendMessage("MessageComplete", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	void LockTurn(bool locked)
	{
		GameObject hero = GameObject.FindGameObjectWithTag("Hero");
		if(hero != null && hero.GetComponent<HeroInstance>().turnHandler != null)
		{
			hero.GetComponent<HeroInstance>().turnHandler.lockTurn = locked;
		}
	}
}
