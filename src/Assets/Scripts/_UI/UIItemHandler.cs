/*
 * Draws the hero's inventory grid, the weapon and armor slots and their ability buttons, and
 * routes item selection to the info window. Start fills in hero and turnHandler if they are unset,
 * then registers with the hero. It initializes both ability buttons and builds one inactive slot
 * per inventory capacity before the first redraw. OnHeroInventoryChanged redraws everything and
 * can queue a new item's index in itemsStillAnimating. While the item is queued, its slot stays
 * hidden if it is the last item. OnFXFinished then shows the slot, removes it from the queue and
 * redraws. OnHeroInventoryChargeUpdated only refreshes the slots' contents.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIItemHandler : MonoBehaviour
{
	public GameObject targetGrid = null;
    public HeroInstance hero = null;
	public TurnHandler turnHandler = null;

    public GameObject itemPrefab = null;
	/// <summary>
	/// Holds the most recently instantiated slot while it is being set up.
	/// </summary>
	private GameObject spawner = null;
	
	public List<UIInventoryItem> itemList = null;
	/// <summary>
	/// Inventory indices whose new-item effect has not finished; filled by OnHeroInventoryChanged
	/// and emptied by OnFXFinished.
	/// </summary>
	public List<int> itemsStillAnimating = null;

    public UIInventoryItem armorSlot = null;
    public UIInventoryItem weaponSlot = null;

    public UIScrollBar scrollBar = null;

    public GameObject itemInfoWindow = null;
	
	public GameObject armorSlotHighlight = null;
	public GameObject weaponSlotHighlight = null;

	public GameObject weaponAbility = null;
	public GameObject armorAbility = null;
	
	public bool playingNewItemAnim = false;

    void Start()
    {
		if(hero == null)
	        hero = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>();
		if(turnHandler == null)
			turnHandler = GameObject.FindGameObjectWithTag("Map").GetComponent<TurnHandler>();
		
        hero.uiListeners.Add(this.gameObject);
		// UIEquipmentAbility caches its children in Init, which must happen before any
		// UpdateAbility message.
		weaponAbility.SendMessage("Init");
		armorAbility.SendMessage("Init");

		itemList = new List<UIInventoryItem>();
		itemsStillAnimating = new List<int>();
		
        // The slot count is fixed at the hero's capacity when Start runs.
        for (int i = 0; i < hero.maximumInventoryCapacity; i++)
        {
			spawner = (GameObject)Instantiate(itemPrefab,targetGrid.transform.position,Quaternion.identity);
			spawner.transform.parent = targetGrid.transform;
			// The grid is repositioned after each slot is added, so the layout includes the new
			// child.
			targetGrid.GetComponent<UIGrid>().Reposition();
			spawner.transform.localScale = new Vector3(1,1,1);
			
			UIInventoryItem invItem = spawner.GetComponent<UIInventoryItem>();
			invItem.target = this.transform.gameObject;
			spawner.SetActive(false);
			
			spawner.name = "Inventory Item " + i;
			itemList.Add(invItem);
        }

        UpdateInventory();
    }

    public void OnHeroInventoryChargeUpdated()
    {
        // Before Start has built the slots there is nothing to refresh.
        if (itemList.Count == 0)
            return;

        if (hero.weapon.itemData != null)
        {
            weaponSlot.UpdateItem(hero.weapon);
        }
        if (hero.armor.itemData != null)
        {
            armorSlot.UpdateItem(hero.armor);
        }
		UpdateAbilityButton(weaponAbility, hero.weapon);
		UpdateAbilityButton(armorAbility, hero.armor);
        // Only occupied slots are refreshed; empty slots keep their outline.
        for (int i = 0; i < hero.inventory.Count; i++)
        {
            itemList[i].UpdateItem(hero.inventory[i]);
        }
    }
	
	public void OnHeroInventoryChanged(int newItemIndex)
	{
		// A negative index means the change brought no new item to animate.
		if(newItemIndex >= 0)
		{
			itemsStillAnimating.Add(newItemIndex);
		}
		UpdateInventory();
	}
	
	public void UpdateInventory()
	{
		targetGrid.GetComponent<UIGrid>().Reposition();

		if(hero.weapon.itemData != null)
		{
			weaponSlot.transform.gameObject.SetActive(true);
			weaponSlot.UpdateItem(hero.weapon);
		}
		else
		{
			weaponSlot.transform.gameObject.SetActive(false);
		}
		
		if(hero.armor.itemData != null)
		{
			armorSlot.transform.gameObject.SetActive(true);
			armorSlot.UpdateItem(hero.armor);
		}
		else
		{
			armorSlot.transform.gameObject.SetActive(false);
		}
		UpdateAbilityButton(weaponAbility, hero.weapon);
		UpdateAbilityButton(armorAbility, hero.armor);
		
		for(int i=0;i<itemList.Count;i++)
		{	
			// Slots past the end of the inventory are shown as empty outlines.
			if(i >= hero.inventory.Count)
			{
				itemList[i].gameObject.SetActive(true);
				itemList[i].SetEmptySlot();
			}
			else
			{
			itemList[i].gameObject.SetActive(true);
			itemList[i].UpdateItem(hero.inventory[i]);
			
				if(itemsStillAnimating.Contains(i))
				{
					// Only a queued item that is also the last in the inventory is hidden until
					// its effect ends.
					if(i == hero.inventory.Count-1)
					{
						itemList[i].gameObject.SetActive(false);
					}
					
					// New items in the first half of the slots scroll the list to the top, the
					// rest to the bottom; with 20 slots, index 12 scrolls to the bottom.
					if(i < itemList.Count/2)
						ScrollToTop();
					else
						ScrollToBottom();
				}
			}
		}
		
		// Every redraw clears all selection highlights.
		RemoveHighlights();
	}
	
	void UpdateAbilityButton(GameObject ability, ItemInstance item)
	{
		// The button shows only for an equipped item that has a charge maximum above 0.
		ability.SetActive(item.itemData != null && item.itemData.maxCharges > 0);
		ability.SendMessage("UpdateAbility", item, SendMessageOptions.DontRequireReceiver);
	}
	
	void UseAbility(GameObject ability)
	{
		// Any ability object other than weaponAbility is treated as the armor ability.
		hero.UseItemAbility(ability == weaponAbility ? hero.weapon : hero.armor);
	}
	
	public void OnFXFinished(int index)
	{
		itemList[index].gameObject.SetActive(true);
		itemsStillAnimating.Remove(index);
		playingNewItemAnim = false;
		UpdateInventory();
		
		// In the hub with the shop open, the shop is told the effect finished as well.
		if(hero.HUBMap && ShopPanelManager.instance.isOpen)
		{
			ShopPanelManager.OnFXFinished(true);
		}
	}
	
	public void ScrollToBottom()
	{
		UIGrid grid = targetGrid.GetComponent<UIGrid>();
		// Target y is cellHeight times (count minus 1), minus 40; with cellHeight 100 and 10 items
		// that gives 860.
		float scrollTo = grid.cellHeight*hero.inventory.Count - grid.cellHeight - 40;
		
		// Targets below the top position used by ScrollToTop are skipped, so this never scrolls
		// past the top.
		if(scrollTo < 381.47f)
			return;
		
		// Both scroll methods spring this object's local y with strength 20 and keep x unchanged.
		SpringPanel.Begin(gameObject,new Vector3(transform.localPosition.x,scrollTo,0),20);
	}
	
	public void ScrollToTop()
	{		
		SpringPanel.Begin(gameObject,new Vector3(transform.localPosition.x,381.47f,0),20);
	}
	
	/// <summary>
	/// Appends a slot beyond those built in Start and fills it at once, so itemList can outgrow the
	/// capacity.
	/// </summary>
	GameObject AddItem(ItemInstance itemStack)
	{
		spawner = (GameObject)Instantiate(itemPrefab,targetGrid.transform.position,Quaternion.identity);
		spawner.transform.parent = targetGrid.transform;
		targetGrid.GetComponent<UIGrid>().Reposition();
		spawner.transform.localScale = new Vector3(1,1,1);
		
		UIInventoryItem invItem = spawner.GetComponent<UIInventoryItem>();
		invItem.target = this.transform.gameObject;
		itemList.Add (invItem);
		invItem.UpdateItem(itemStack);
		
		return spawner;
	}
	
	public void SelectItem(ItemInstance itemStack)
	{
		itemInfoWindow.transform.gameObject.SetActive(true);
		itemInfoWindow.SendMessage("SetSelectedItem",itemStack,SendMessageOptions.DontRequireReceiver);
	}

    public void SelectEquipItem(ItemInstance itemStack)
    {
        itemInfoWindow.transform.gameObject.SetActive(true);
        itemInfoWindow.SendMessage("SetEquippedItem", itemStack, SendMessageOptions.DontRequireReceiver);
    }
	
	public void RemoveHighlights()
	{
		for(int i=0;i<itemList.Count;i++)
		{
			itemList[i].highlight.SetActive(false);
			// Empty slots keep their faint outline alpha and are not reset to 0.6.
			if(itemList[i].itemStack != null)
				itemList[i].background.color = new Color(itemList[i].background.color.r,itemList[i].background.color.g,itemList[i].background.color.b,0.6f);
		}
		
		armorSlotHighlight.SetActive(false);
		weaponSlotHighlight.SetActive(false);
	}
}
