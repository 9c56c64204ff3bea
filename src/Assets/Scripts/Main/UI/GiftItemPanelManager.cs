/*
 * Fills a gift panel from a GiftInfo and a sprite name, localizing the item name from the gifted
 * item's ref ID plus "_name"; OK hides the panel.
 */
using UnityEngine;

public class GiftItemPanelManager : MonoBehaviour
{ 
	public UILabel		descriptionLabel;
	public UILabel		titleLabel;
	public UILabel      itemNameLabel;

	public tk2dSprite	sprite;
	
	void Start ()
	{
	
	}
	
	void Update ()
	{
	
	}
	
	public void SetInfo(GiftInfo _giftInfo, string _spriteName)
	{
		descriptionLabel.text = _giftInfo.description;
		titleLabel.text = _giftInfo.title;
		itemNameLabel.text = Localization.instance.Get(_giftInfo.giftedItemRefID+"_name");

		sprite.SetSprite(_spriteName);
	}
	
	void OnOKClicked()
	{
		this.gameObject.SetActive(false);	
	}
}
