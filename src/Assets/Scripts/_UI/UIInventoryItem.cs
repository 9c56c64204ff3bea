/*
 * One inventory slot. It shows an item's sprite, a background chosen by item type and a charge or
 * stack count, or else a faint empty outline. UpdateItem and SetEmptySlot also toggle
 * ignoreClicks. Clicked and EquipClicked send RemoveHighlights to the target before their
 * selection message and only then light this slot's highlight, so the clear does not erase the new
 * highlight.
 */
using UnityEngine;

public class UIInventoryItem : MonoBehaviour 
{	
	public UISprite background = null;
	public tk2dSprite sprite = null;
	public ItemInstance itemStack = null;
	public tk2dTextMesh chargeText = null;
	
	public GameObject highlight = null;
	public GameObject target = null;

    public TooltipHandler tooltip = null;

    /// <summary>
    /// Set by SetEmptySlot and cleared by UpdateItem; only Clicked checks it.
    /// </summary>
    public bool ignoreClicks = false;
	
	public void SetEmptySlot()
	{
		itemStack = null;
		sprite.transform.gameObject.SetActive(false);
		background.spriteName = "ItemOutlineWhite";
		// Alpha 65 of 255 gives the empty slot a faint outline.
		background.color = new Color32(255,255,255,65);
		
		chargeText.gameObject.SetActive(false);

        ignoreClicks = true;
	}
		
	public void UpdateItem(ItemInstance itemInstance)
	{
        // Cleared before the null check, so the slot accepts clicks even when the method returns
        // early.
        ignoreClicks = false;
		itemStack = itemInstance;
		if(itemStack == null || itemStack.itemData == null)
		{
			Debug.LogWarning(name + ": itemdata is null!");
			return;
		}
		
		sprite.transform.gameObject.SetActive(true);
		sprite.SetSprite(itemStack.itemData.spriteCollection,itemStack.itemData.spriteName);
		// Alpha 0.6 marks an unselected slot; Clicked raises it to 1 and the handler's
		// RemoveHighlights puts it back to 0.6.
		background.color = new Color(background.color.r,background.color.g,background.color.b,0.6f);
		
		// Armor and weapons both get the blue background. Other types are gray while mysterious
		// and unrevealed, and otherwise use consumableBGColor; colors other than yellow and purple
		// keep the previous sprite name.
		switch(itemInstance.itemData.itemType)
		{
			case ItemType.Armor:
				background.spriteName = "ItemBlueBG";
				break;
			
			case ItemType.Weapon:
				background.spriteName = "ItemBlueBG";
				break;
			
			default:
                if (itemInstance.itemData.isMysterious && !itemInstance.itemData.IsRevealed)
                {
                    background.spriteName = "ItemGrayBG";
                }
                else
                {
                    switch (itemInstance.itemData.consumableBGColor)
                    {
                        case ConsumableBGColor.Yellow:
                            background.spriteName = "ItemYellowBG";
                            break;
                        case ConsumableBGColor.Purple:
                            background.spriteName = "ItemPurpleBG";
                            break;
                    }
                }
				break;
		}

        // The count text takes the first case that applies. A stackable consumable shows its
        // amount when above 1. Otherwise, an item with charges shows "current/max" when it has a
        // max and is not a weapon or armor, else "Ready". An item without charges shows its
        // recharge countdown, and any other item shows nothing. Example: 2 charges of 3 on a
        // consumable gives "2/3".
        if (itemStack.itemData.isConsumable && itemStack.itemData.canBeStacked)
        {
            if (itemStack.amount > 1)
            {
                chargeText.text = itemStack.amount.ToString();
                chargeText.Commit();
                chargeText.gameObject.SetActive(true);
            }
            else
            {
                chargeText.gameObject.SetActive(false);
            }
        }
        else if (itemStack.currentCharges > 0)
        {
            if (itemStack.itemData.maxCharges > 0 && itemStack.itemData.itemType != ItemType.Weapon && itemStack.itemData.itemType != ItemType.Armor)
            {
                chargeText.text = itemStack.currentCharges + "/" + itemStack.itemData.maxCharges;
            }
            else
            {
                chargeText.text = "Ready";
            }
            chargeText.color = new Color32(210, 255, 255, 255);
            chargeText.Commit();
            chargeText.gameObject.SetActive(true);
        }
        else if (itemStack.itemData.turnsBetweenCharges > 0)
        {
            // No charges left but recharging, so the turns until the next charge show in gray.
            chargeText.text = itemStack.turnsTilCharge.ToString();
            chargeText.color = new Color32(210, 210, 210, 255);
            chargeText.Commit();
            chargeText.gameObject.SetActive(true);
        }
        else
        {
            chargeText.gameObject.SetActive(false);
        }
    }
	
	private void Clicked()
	{
		// Empty slots and slots without a target ignore the click.
		if(ignoreClicks == false && target != null)
		{
			target.SendMessage("RemoveHighlights",SendMessageOptions.DontRequireReceiver);
			target.SendMessage("SelectItem",itemStack,SendMessageOptions.DontRequireReceiver);
			
			highlight.SetActive(true);
			background.color = new Color(background.color.r,background.color.g,background.color.b,1f);
		}
	}

    /// <summary>
    /// Used for equipped slots; unlike Clicked, it checks neither ignoreClicks nor target.
    /// </summary>
    private void EquipClicked()
    {
        target.SendMessage("RemoveHighlights", SendMessageOptions.DontRequireReceiver);
        target.SendMessage("SelectEquipItem", itemStack, SendMessageOptions.DontRequireReceiver);

        highlight.SetActive(true);
    }
}
