/*
 * Initialize stores the target and message name, shows the panel with "+N" crystals, and shows the
 * item card only when an item is given. OnCollectClicked hides the panel and sends that message to
 * the target by name; a target without a receiver is ignored.
 */
using UnityEngine;

// The daily reward window (DailyRewardManager): shows the crystals and item won; collecting it sends the callback.
public class DailyRewardPanelHandler : MonoBehaviour
{
	public UILabel crystalLabel;
	public UIInventoryItem rewardItem;

	private GameObject target;
	private string callbackFunction = string.Empty;

	public void Initialize(int crystalAmount, ItemInstance item, GameObject target, string callbackFunction)
	{
		this.target = target;
		this.callbackFunction = callbackFunction;
		gameObject.SetActive(true);
		crystalLabel.text = "+" + crystalAmount.ToString();
		if(rewardItem != null)
		{
			// With a null item the card is hidden, so a crystals-only reward shows no empty slot.
			rewardItem.gameObject.SetActive(item != null);
			if(item != null)
			{
				rewardItem.UpdateItem(item);
			}
		}
	}

	void OnCollectClicked()
	{
		gameObject.SetActive(false);
		if(target != null)
		{
			target.SendMessage(callbackFunction, SendMessageOptions.DontRequireReceiver);
		}
	}
}
