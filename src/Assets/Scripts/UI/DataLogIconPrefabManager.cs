/*
 * Sets up one data log slot: the entry's discovery status picks the background sprite, the glow
 * and the icon tint, and selection moves the child objects and shows the arrow. A click sends the
 * stored reference id to the object tagged DataLogUI. The NGUI overload sets up its icon first,
 * then calls the tk2d overload with an empty sprite name.
 */
using UnityEngine;

public class DataLogIconPrefabManager : MonoBehaviour 
{
	public tk2dSprite sprite;
	public GameObject iconObject;
	public UISprite bgSprite;
	public GameObject bgObject;
	public GameObject arrow;
	/// <summary>
	/// Set by either SetIcon overload and sent by IconClicked, so it stays unset until SetIcon has
	/// run.
	/// </summary>
	private string refID;

	public UISprite NGUIIcon;

	public GameObject newEntryGlowPrefab;
	
	public void SetIcon(DataLogEntry.DataEntryStatus status, ItemType itemType, string newSprite, bool selected, string refid)
	{
		refID = refid;
		
		switch(status)
		{
		// Undiscovered leaves iconObject's active state unchanged and only updates the background
		// and hides the glow.
		case DataLogEntry.DataEntryStatus.undiscovered:
			if(selected)
				bgSprite.spriteName = "DatalogSlotBgON";
			else
				bgSprite.spriteName = "DatalogSlotBgOFF";
			
			newEntryGlowPrefab.SetActive(false);
			break;
		case DataLogEntry.DataEntryStatus.newlyDiscovered:
			bgSprite.spriteName = "DatalogSlotBgNew";
			iconObject.SetActive(true);
			newEntryGlowPrefab.SetActive(true);
			break;
		case DataLogEntry.DataEntryStatus.discovered:
			if(selected)
				bgSprite.spriteName = "DatalogSlotBgON";
			else
				bgSprite.spriteName = "DatalogSlotBgOFF";
			
			iconObject.SetActive(true);
			newEntryGlowPrefab.SetActive(false);
			break;
		}
		
		// An empty name hides the tk2d sprite. Otherwise, undiscovered entries draw it black and
		// others white.
		if (newSprite == string.Empty)
		{
			sprite.gameObject.SetActive(false);
		}
		else
		{
			this.sprite.SetSprite(newSprite);
			if (status == DataLogEntry.DataEntryStatus.undiscovered)
			{
				this.sprite.color = Color.black;
			}
			else
			{
				this.sprite.color = Color.white;
			}
		}
			
		
		Selected(selected);
	}
	
	public void SetIcon(DataLogEntry.DataEntryStatus status, ItemType itemType, string spriteName, bool selected, string refid, bool isNGUIIcon)
	{
		refID = refid;
		
		NGUIIcon.spriteName = spriteName;
		NGUIIcon.MakePixelPerfect();
		// The halving follows MakePixelPerfect, so the icon ends at half the size that call sets.
		NGUIIcon.transform.localScale *= 0.5f;
		NGUIIcon.gameObject.SetActive(true);
		
		switch(status)
		{
		case DataLogEntry.DataEntryStatus.undiscovered:
			NGUIIcon.gameObject.SetActive(true);
			NGUIIcon.color = Color.black;
			break;
		case DataLogEntry.DataEntryStatus.newlyDiscovered:
			NGUIIcon.gameObject.SetActive(true);
			NGUIIcon.color = Color.white;
			break;
		case DataLogEntry.DataEntryStatus.discovered:
			NGUIIcon.gameObject.SetActive(true);
			NGUIIcon.color = Color.white;
			break;
		}
		
		// Passing string.Empty makes the other overload hide the tk2d sprite and apply only the
		// background, glow and selection.
		SetIcon(status, itemType, string.Empty, selected, refid);
		sprite.gameObject.SetActive(false);
	}
	
	void Selected(bool isSelected)
	{
		if(isSelected)
		{
			// When selected, the icon and background shift 12 units right and the NGUI icon shifts
			// 24. When deselected, all three return to x 0.
			arrow.SetActive(true);
			iconObject.transform.localPosition = new Vector3(12, 0, -5);
			NGUIIcon.gameObject.transform.localPosition = new Vector3(24, 0, -5);
			bgObject.transform.localPosition = new Vector3(12, 0, 0);
		}
		else
		{
			arrow.SetActive(false);
			iconObject.transform.localPosition = new Vector3(0, 0, -5);
			NGUIIcon.gameObject.transform.localPosition = new Vector3(0, 0, -5);
			bgObject.transform.localPosition = new Vector3(0, 0, 0);
		}
	}
	
	public void IconClicked()
	{
		// SendMessage runs synchronously, so Selected(true) comes after ResetIcons and overrides
		// whatever that message changes on this slot.
		GameObject.FindGameObjectWithTag("DataLogUI").SendMessage("IconClicked", refID, SendMessageOptions.DontRequireReceiver);
		GameObject.FindGameObjectWithTag("DataLogUI").SendMessage("ResetIcons", SendMessageOptions.DontRequireReceiver);
		Selected(true);
	}
}
