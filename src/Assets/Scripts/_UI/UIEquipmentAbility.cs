/*
 * Draws an equipped item's ability button, greyed out with a countdown when it has no charges.
 * Init must run before UpdateAbility, because Init caches the child sprites and label by name.
 */
using UnityEngine;

public class UIEquipmentAbility : MonoBehaviour 
{
	UIImageButton imageButton = null;

	UISprite background = null;
	UISprite icon = null;
	
	UILabel cooldownLabel = null;
	
	void Init()
	{
		imageButton = GetComponent<UIImageButton>();
		
		background = transform.Find("BackgroundSprite").GetComponent<UISprite>();
		icon = transform.Find("IconSprite").GetComponent<UISprite>();
		cooldownLabel = transform.Find("Label").GetComponent<UILabel>();
	}
	
	void UpdateAbility(ItemInstance item)
	{
		// With zero charges, it uses the disabled sprite at half alpha, shows the turns left until
		// a charge, and turns the collider off so the button receives no clicks.
		if(item.currentCharges == 0)
		{
			background.spriteName = imageButton.disabledSprite;
			background.alpha = 0.5f;
			icon.alpha = 0.5f;
			
			cooldownLabel.text = item.turnsTilCharge.ToString();
			cooldownLabel.enabled = true;
			
			collider.enabled = false;
			
		}
		
		else
		{
            if (background == null)
                Debug.Log("Background is null");
            if (imageButton == null)
                Debug.Log("ImageButton is null");
			background.spriteName = imageButton.normalSprite;
			background.alpha = 1f;
			icon.alpha = 1f;
			
			cooldownLabel.enabled = false;
			// Restores the collider turned off in the no-charge branch.
			collider.enabled = true;
		}
	}
}
