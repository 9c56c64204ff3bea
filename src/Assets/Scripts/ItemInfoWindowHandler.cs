/*
 * Drives an item detail popup: given an item instance it fills the name, description, stat line,
 * amount, rarity stars and type icon, then relabels the two buttons and rewires them by changing
 * the handler name their UIButtonMessage sends. SetSelectedItem is the common setup call, and
 * SetSelectedMetaItem first sets hubInventory so the same popup acts on the meta inventory, where
 * the buttons become take and recycle. The button handlers move the held item between the hero's
 * inventory, the hero's equipment slots and the MetaGameData meta inventory, mostly saving both
 * sides afterwards. The item and hubInventory fields carry state from the setup call to the later
 * button press.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemInfoWindowHandler : MonoBehaviour {

	/// <summary>
	/// Set by SetSelectedItem and read by every button handler, so a handler only works after a
	/// setup call has run.
	/// </summary>
	[HideInInspector]
	public ItemInstance item;
	public UILabel itemName;
	public UILabel itemDescription;
	public UILabel itemAmount;
	public UILabel button1;
	public UILabel button2;
	public UILabel tooltipLabel;
	public UISprite itemTypeIcon;
	public UIItemHandler uiItemHandler;
	public GameObject starsPrefab;
	public GameObject DropButton;
	public GameObject UseButton;
	public HeroInstance hero;
	/// <summary>
	/// Set to true only by SetSelectedMetaItem; nothing in this class sets it back to false, so
	/// later SetSelectedItem calls on this window still take the hub-inventory branches.
	/// </summary>
	private bool hubInventory;

	private void Start()
	{
		hero = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>();
	}

	public void SetSelectedMetaItem(ItemInstance itemInstance)
	{
		// The flag is set before SetSelectedItem so its branches already see hub mode; the lines
		// after the call then replace the labels and drop handler it chose.
		hubInventory = true;
		SetSelectedItem(itemInstance);
		UseButton.SetActive(true);
		// The drop button now asks to recycle, while the use button keeps the TakeItem handler
		// that SetSelectedItem assigns when the hero is on the hub map.
		DropButton.GetComponent<UIButtonMessage>().functionName = "RecycleItemButtonPressed";
		button2.text = Localization.instance.Get("survival_recycle");
		button1.text = Localization.instance.Get("survival_take");
	}

	public void RecycleItemButtonPressed()
	{
		// Fills the [item] and [amount] placeholders of the localized question; the amount is the
		// scrap payout, one tenth of baseItemValue rounded down, so a value of 95 gives 9.5 and
		// shows 9.
		string message = Localization.instance.Get("question_recycleitem");
		message = message.Replace("[item]", Localization.instance.Get(item.itemData.refID + "_name"));
		message = message.Replace("[amount]", Mathf.FloorToInt(item.itemData.baseItemValue * 0.1f).ToString());
		// The answer is delivered by name to RecycleItemYes on this game object.
		GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRootManager>().ShowQuestion(this.gameObject, "RecycleItemYes", message);
	}

	public void RecycleItemYes(bool clickedYes)
	{
		if(clickedYes)
		{
			// Uses the same formula as the prompt, so the scrap paid matches the amount shown; the
			// removal and three saves that follow persist the scrap and the item loss together.
			hero.Scrap += Mathf.FloorToInt(item.itemData.baseItemValue * 0.1f);
			DestroyItemFromMetaInventory();
			GameObject.FindGameObjectWithTag("MetaGameData").GetComponent<MetaGameData>().SaveMetaInventory();
			GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().SaveHero(HeroInstance.heroSaveFileName);
			GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().SaveGlobalData();
			
			GameObject uiFXHandler = GameObject.Find("UIFXHandler");
			if(uiFXHandler != null)
			{
				// Optional effect; DontRequireReceiver keeps a missing handler from raising an
				// error.
				uiFXHandler.SendMessage("CollectScrap", SendMessageOptions.DontRequireReceiver);
			}
			
			hero.OnInventoryChanged();
		}
		
		// Reached for both answers: the parent is asked to show its window again and this popup
		// hides itself directly, without the highlight clearing that CloseWindow does.
		transform.parent.transform.gameObject.SendMessage("ShowWindow", SendMessageOptions.DontRequireReceiver);
		gameObject.SetActive(false);	
	}

	/// <summary>
	/// Removes one unit from the meta inventory: a stackable entry with amount 3 drops to 2, while
	/// an entry with amount 1, or any non-stackable entry, is removed from the list.
	/// </summary>
	public void DestroyItemFromMetaInventory()
	{
		MetaGameData metaGameData = GameObject.FindGameObjectWithTag("MetaGameData").GetComponent<MetaGameData>();
		
		if(item.itemData.canBeStacked)
		{
			if(item.amount > 1)
			{
				item.amount--;
			}
			else
			{
				metaGameData.metaInventory.Remove(item);
			}
		}
		else
		{
			metaGameData.metaInventory.Remove(item);
		}
	}

	public void SetSelectedItem(ItemInstance itemInstance) {
		// Both buttons are reactivated first so hiding or greying from the previously shown item
		// does not carry over.
		DropButton.SetActive(true);
		UseButton.SetActive(true);
		item = itemInstance;
		
		// Items with an empty refID skip localization and use the raw name and description fields,
		// or placeholder text when those are empty.
		if (item.itemData.refID != string.Empty) 
		{
			if (itemInstance.itemData.isMysterious && !itemInstance.itemData.IsRevealed) 
			{
				// An empty unrevealedName switches the name key to unrevealedNameKey plus "_name";
				// otherwise the key is built from refID.
				if (item.itemData.unrevealedName == string.Empty) {
					itemName.GetComponent<UILocalize>().key = item.itemData.unrevealedNameKey + "_name";
				}
				else {
					itemName.GetComponent<UILocalize>().key = item.itemData.refID + "_unrevealedName";
				}
				
				// Sending Localize makes UILocalize apply the new key right away.
				itemName.SendMessage("Localize");
				itemDescription.GetComponent<UILocalize>().key = item.itemData.refID + "_unrevealedDesc";
			}
			else
			{
				itemName.GetComponent<UILocalize>().key = item.itemData.refID + "_name";
				itemName.SendMessage("Localize");
				itemDescription.GetComponent<UILocalize>().key = item.itemData.refID + "_desc";
			}
			// The description is localized before the stat prefix is inserted, so the prefix lands
			// on the final localized text.
			itemDescription.SendMessage("Localize");
			// Collects each non-zero stat as a comma-separated entry: positive values get a
			// leading plus and one color tag, others the second tag with the number's own minus
			// sign, each closed by [-]. Strength 2, wits 0 and fate -1 give two entries, the first
			// reading +2 and the stats_str text, the second -1 and the stats_fate text.
			string stats = string.Empty;
			switch(item.itemData.itemType) 
			{
				case ItemType.Weapon:
					// The cast relies on weapon items carrying WeaponData.
					WeaponData weaponData = (WeaponData)item.itemData;
					if (weaponData.strength != 0) {
						stats += weaponData.strength > 0 ? "[FFF599]+" : "[D187FF]";
						stats += weaponData.strength + " " + Localization.instance.Get("stats_str") + "[-]";
					}
					if (weaponData.wits != 0) {
						if (stats != string.Empty) stats += ", ";
						stats += weaponData.wits > 0 ? "[FFF599]+" : "[D187FF]"; 
						stats += weaponData.wits + " " + Localization.instance.Get("stats_wits") + "[-]";
					}
					if (weaponData.fate != 0) {
						if (stats != string.Empty) stats += ", ";
						stats += weaponData.fate > 0 ? "[FFF599]+" : "[D187FF]"; 
						stats += weaponData.fate + " " + Localization.instance.Get("stats_fate") + "[-]";
					}
					if (stats != string.Empty) {
						stats += "\n";
						// Inserted at index 0 with a trailing newline, so the stat line sits above
						// the description text.
						itemDescription.text = itemDescription.text.Insert(0, stats);
					}
					Debug.Log(itemDescription.text);
				break;
				case ItemType.Armor:
					// Armor builds the same stat line from ArmorData; other item types get no stat
					// line.
					ArmorData armorData = (ArmorData)item.itemData;
					if (armorData.strength != 0) {
						stats += armorData.strength > 0 ? "[FFF599]+" : "[D187FF]";
						stats += armorData.strength + " " + Localization.instance.Get("stats_str") + "[-]";
					}
					if (armorData.wits != 0) {
						if (stats != string.Empty) stats += ", ";
						stats += armorData.wits > 0 ? "[FFF599]+" : "[D187FF]"; 
						stats += armorData.wits + " " + Localization.instance.Get("stats_wits") + "[-]";
					}
					if (armorData.fate != 0) {
						if (stats != string.Empty) stats += ", ";
						stats += armorData.fate > 0 ? "[FFF599]+" : "[D187FF]"; 
						stats += armorData.fate + " " + Localization.instance.Get("stats_fate") + "[-]";
					}
					if (stats != string.Empty) {
						stats += "\n";
						itemDescription.text = itemDescription.text.Insert(0, stats);
					}
				break;	
			 }
		}
		else 	// FALLBACK : Empty Definition Item
		{
			if (item.itemData.itemName == string.Empty) {
				itemName.text = "<Item name here>";
			}
			else {
				itemName.text = item.itemData.ItemName;
			}
			
			if (item.itemData.itemDescription == string.Empty) {
				itemDescription.text = "<Item description here>";
			} 
			else {
				itemDescription.text = item.itemData.Description;
			}
		}

		
		// The rarity level is derived from baseItemValue by DataLogManager.FindRarity and handed
		// to the star display, which may ignore it.
		starsPrefab.SendMessage("SetRarityLevel", DataLogManager.FindRarity(item.itemData.baseItemValue), SendMessageOptions.DontRequireReceiver);
		itemAmount.text = "x" + item.amount;
		hero = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>();
		// Reset to UseItem on every call; the hub-mode block further down can replace it with
		// TakeItem.
		UseButton.GetComponent<UIButtonMessage>().functionName = "UseItem";
		// Weapons and armor always get a white, clickable use button labelled wield or wear.
		if (itemInstance.itemData.itemType == ItemType.Weapon) 
		{
			button1.text = Localization.instance.Get("itemwindow_wield");
			UseButton.GetComponentInChildren<UISprite>().color = Color.white;
			UseButton.GetComponentInChildren<UILabel>().color = Color.white;
			UseButton.collider.enabled = true;
			DropButton.SetActive(false);
		}
		else if (itemInstance.itemData.itemType == ItemType.Armor) 
		{
			button1.text = Localization.instance.Get("itemwindow_wear");
			UseButton.GetComponentInChildren<UISprite>().color = Color.white;
			UseButton.GetComponentInChildren<UILabel>().color = Color.white;
			UseButton.collider.enabled = true;
			DropButton.SetActive(false);
		}	
		else 
		{
			button1.text = Localization.instance.Get("itemwindow_use");
			// On the hub map outside hub-inventory mode, other items show the use button only when
			// flagged usable in the hub.
			if (hero.HUBMap == true && hubInventory == false) 
			{
				if (itemInstance.itemData.isUsableInHub){
					UseButton.SetActive(true);
				}
				else{
					UseButton.SetActive(false);
				}
			}
			else 
			{
				// Elsewhere, area-targeted items and those that CheckIfItemUsable rejects stay
				// visible but grey, with the collider off so clicks are not received.
				if (itemInstance.itemData.targetMask == ItemTargetOption.Area || itemInstance.CheckIfItemUsable() == false) 
				{
					UseButton.GetComponentInChildren<UISprite>().color = Color.gray;
					UseButton.GetComponentInChildren<UILabel>().color = Color.gray;
					UseButton.collider.enabled = false;
				}
				else 
				{
					UseButton.GetComponentInChildren<UISprite>().color = Color.white;
					UseButton.GetComponentInChildren<UILabel>().color = Color.white;
					UseButton.collider.enabled = true;
				}
				UseButton.SetActive(true);
			}
		}
		// For the hero-side inventory the drop button reads put back and routes to ReturnItem on
		// the hub map; off the hub map it reads drop and keeps its current handler.
		if (hubInventory == false) 
		{ 		
			if (hero.HUBMap && !hubInventory) 
			{
				button2.text = Localization.instance.Get("itemwindow_putback");
				DropButton.GetComponent<UIButtonMessage>().functionName = "ReturnItem";
			}
			else 
			{
				button2.text = Localization.instance.Get("itemwindow_drop");
			}
		}	
		
		// In hub-inventory mode on the hub map the use button takes the item instead of using it.
		if (hero.HUBMap == true && hubInventory == true) 
		{
			DropButton.gameObject.SetActive(true);
			UseButton.GetComponent<UIButtonMessage>().functionName = "TakeItem";
		}
		else 
		{
			DropButton.gameObject.SetActive(true);
		}
		// In hub-inventory mode on the hub map the window keeps its current position.
		if (hero.HUBMap) 
		{
			if (hubInventory == false) { // IN "HUB INVENTORY MODE"
				transform.localPosition = new Vector3(-205, 75f, -20f);
			}
		}
		else 
		{
			DropButton.gameObject.SetActive(true);
			transform.localPosition = new Vector3(-205, 275f, -20f);
		}
		
		// The icon is optional; types without their own case share the throwable icon and tooltip.
		if(itemTypeIcon != null)
		{
			switch (item.itemData.itemType) 
			{
                case ItemType.Weapon:
                    itemTypeIcon.spriteName = "SkillWeaponIcon";
                    tooltipLabel.text = Localization.instance.Get("inventory_weapon");
                    break;
                case ItemType.Armor:
                    itemTypeIcon.spriteName = "SkillHelmetIcon";
                    tooltipLabel.text = Localization.instance.Get("inventory_armor");
                    break;
                case ItemType.Throwable:
                    itemTypeIcon.spriteName = "ItemThrowableIcon";
                    tooltipLabel.text = Localization.instance.Get("inventory_throwable");
                    break;
                case ItemType.Gun:
                    itemTypeIcon.spriteName = "ItemGunIcon";
                    tooltipLabel.text = Localization.instance.Get("inventory_gun");
                    break;
				case ItemType.Pet:
				    itemTypeIcon.spriteName = "ItemCompanionIcon";
                    tooltipLabel.text = Localization.instance.Get("inventory_companion");
					break;
                default:
                    itemTypeIcon.spriteName = "ItemThrowableIcon";
                    tooltipLabel.text = Localization.instance.Get("inventory_throwable");
                    break;
            }
		}
	}

	/// <summary>
	/// Reuses the full setup, then relabels for an item in an equipment slot: use becomes
	/// RemoveItem, and on the hub map the drop button becomes put back through UnEquipItem.
	/// </summary>
	private void SetEquippedItem(ItemInstance itemInstance) 
	{
		SetSelectedItem(itemInstance);
		UseButton.SetActive(true);
		button1.text = "Remove";
		UseButton.GetComponent<UIButtonMessage>().functionName = "RemoveItem";
		if (hero.HUBMap) 
		{
			DropButton.SetActive(true);
			button2.text = "Put Back";
			DropButton.GetComponent<UIButtonMessage>().functionName = "UnEquipItem";
		}
		else 
		{
			DropButton.SetActive(false);
		}
	}

	/// <summary>
	/// Acts only in hub-inventory mode, moving the shown item from the meta inventory to the hero
	/// and then saving both.
	/// </summary>
	private void TakeItem() 
	{
		
		MetaGameData metaGameData = GameObject.FindGameObjectWithTag("MetaGameData").GetComponent<MetaGameData>();
		if (hubInventory) 
		{
			if (item.itemData.itemType == ItemType.Weapon) 
			{
				Debug.Log("Weapon");
				// A slot amount of 0 marks an empty slot, the same zero-amount placeholder that
				// RemoveItem and UnEquipItem install; the item is handed over through SelectedItem
				// instead of the bag.
				if (hero.weapon.amount == 0)
				{
					hero.SelectedItem = item;
					metaGameData.metaInventory.Remove(item);
					CloseWindow();
				}
				else if (hero.inventory.Count < hero.maximumInventoryCapacity) 
				{
					metaGameData.metaInventory.Remove(item);
					hero.inventory.Add(item);
					DataLogManager.DiscoverWeapon(item.itemData.refID);
					CloseWindow();
				}
				else
				{
					// With a full bag the item stays in the meta inventory and a message appears
					// above the hero.
					GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRootManager>().ShowMessage(
						Localization.instance.Get("worldText_inventoryFull"), 
						hero.transform.position 
						+ new Vector3(0f, 170f, 0f));
				}
			}
			else if (item.itemData.itemType == ItemType.Armor) 
			{
				if (hero.armor.amount == 0)
				{
					hero.SelectedItem = item;
					metaGameData.metaInventory.Remove(item);
					CloseWindow();
				}
				else
				{	
					if (hero.inventory.Count < hero.maximumInventoryCapacity) {
						metaGameData.metaInventory.Remove(item);
						hero.inventory.Add(item);
						DataLogManager.DiscoverArmor(item.itemData.refID);
						CloseWindow();
					}
					else {
						GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRootManager>().ShowMessage(
							Localization.instance.Get("worldText_inventoryFull"), 
							hero.transform.position 
							+ new Vector3(0f, 170f, 0f));
					}
					CloseWindow();
				}
			} 
			else
			{
				// STACKED TAKE ALGORITHM. DONT TOUCH DONT TOUCH DONT TOUCH
				bool itemExistsInInventory = false;
				// ignore if item cant be stacked
				if(item.itemData.canBeStacked)
				{
					// if stackable, check if this item already exists in my inventory
					foreach(ItemInstance _item in hero.inventory)
					{
						// Only records whether a stack with the same refID exists; that lets a
						// full bag still accept the item, though the stack found may already be at
						// the cap of 5.
						if(_item.itemData.refID == item.itemData.refID)
						{
							itemExistsInInventory = true;
							break;
						}
					}
				}
				
				// if inventory has space
				// OR (
				// if item can be stacked 
				// AND this item already exists in my inventory)
				if(hero.inventory.Count < hero.maximumInventoryCapacity 
				   || (item.itemData.canBeStacked && itemExistsInInventory))
				{
					// if item stack is only one, remove wholly
					if(item.amount > 1)
					{
						// loop through inventory to find item to stack to
						// only execute if you're stacking an existing item
						bool itemIsStacked = false;
						if((item.itemData.canBeStacked && itemExistsInInventory))
						{
							foreach(ItemInstance _item in hero.inventory)
							{
								// Moves one unit per press onto the first matching stack below 5,
								// so a hero stack of 4 and a meta stack of 3 become 5 and 2.
								if( _item.itemData.refID == item.itemData.refID
								   && _item.amount < 5 )
								{
									// remove single
									_item.amount++;
									// do not remove from meta inventory
									item.amount--;
									itemIsStacked = true;
									break;
								}
							}
						}
						
						// if this is not to be stacked to an existing item, do this:
						if(!itemIsStacked)
						{
							// add a new item instance to hero
							ItemInstance newItemInstance = new ItemInstance();
							// The new single-unit instance shares the item data, starts with full
							// charges and no charge wait.
							newItemInstance.itemData = item.itemData;
							newItemInstance.amount = 1;
							newItemInstance.currentCharges = newItemInstance.itemData.maxCharges;
							newItemInstance.turnsTilCharge = 0;
							
							if(hero.inventory.Count < hero.maximumInventoryCapacity)
							{
								// add it to back of inventory
								hero.inventory.Add(newItemInstance);
								// remove single
								item.amount--;
							}
							else
							{
								GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRootManager>().ShowMessage(
									Localization.instance.Get("worldText_inventoryFull"), 
									hero.transform.position 
									+ new Vector3(0f, 170f, 0f));
								
								CloseWindow();
							}
						}
					}
					// remove stack completely if its the last item
					else
					{
						// if stackable, loop through inventory to find stackable item
						bool itemIsStacked = false;
						// Handles the last unit: it joins a matching hero stack below 5 and the
						// meta entry is removed, or else the whole instance moves into a free bag
						// slot.
						if(item.itemData.canBeStacked)
						{
							foreach(ItemInstance _item in hero.inventory)
							{
								// if one is found and its still below limit
								if( _item.itemData.refID == item.itemData.refID 
								   && _item.amount < 5 )
								{
									// increase stack
									_item.amount++;
									itemIsStacked = true;
									// remove from meta inventory
									metaGameData.metaInventory.Remove(item);
									break;
								}
							}
						}
						
						if(!itemIsStacked)
						{
							if(hero.inventory.Count < hero.maximumInventoryCapacity)
							{
								hero.inventory.Add(item);
								metaGameData.metaInventory.Remove(item);
							}
							else
							{
								GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRootManager>().ShowMessage(
									Localization.instance.Get("worldText_inventoryFull"), 
									hero.transform.position 
									+ new Vector3(0f, 170f, 0f));
								
								CloseWindow();
							}
						}
					}
					
					// Discover message
					switch (item.itemData.itemType) 
					{
						// Discovery is recorded only for potions, pets and guns; other types
						// record nothing here.
						case ItemType.Potion:
						case ItemType.Pet:
							DataLogManager.DiscoverConsumable(item.itemData.refID);
							break;
						case ItemType.Gun:
							DataLogManager.DiscoverGun(item.itemData.refID);
							break;
					}
					
					CloseWindow();
				}
				else 
				{
					GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRootManager>().ShowMessage(
						Localization.instance.Get("worldText_inventoryFull"), 
						hero.transform.position 
						+ new Vector3(0f, 170f, 0f));
					
					CloseWindow();
				}
			}
			
			// SAVE MANDATORY DATA
			metaGameData.SaveMetaInventory();
			// Runs after every hub-mode branch, including the full-bag ones.
			GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().SaveHero(HeroInstance.heroSaveFileName);
			hero.OnInventoryChanged();
		}
		
	}

	public void UseItem() 
	{
		// Ignored while the hero is mid-turn or in a move action; otherwise the item is handed to
		// the hero through SelectedItem.
		if (!hero.isTakingTurn && hero.actionType != HeroActionType.Move)
		{
			hero.SelectedItem = item;
			CloseWindow();
			// since this action doesnt go through Take or Return (nothing uses button1 or 2)
			// save hero + meta inventory here
			if(hero.HUBMap && !hubInventory)
			{
				MetaGameData metaGameData = GameObject.FindGameObjectWithTag("MetaGameData").GetComponent<MetaGameData>();
				metaGameData.SaveMetaInventory();
				GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().SaveGlobalData();
				GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().SaveHero(HeroInstance.heroSaveFileName);
			}
		}
	}

	public void ReturnItem() 
	{
		MetaGameData metaGameData = GameObject.FindGameObjectWithTag("MetaGameData").GetComponent<MetaGameData>();
		// Taken out of the hero's bag before the merge so it is not held on both sides.
		hero.inventory.Remove(item);
		
		// loop through metainventory, looking for stackable item
		if(metaGameData.metaInventory.Find(x => x.itemData.refID == item.itemData.refID) != null
		   && item.itemData.canBeStacked)
		{
			Debug.Log("STACKED ITEM: " + item.itemData.itemName);
			// Adds the whole returned amount to the first meta entry with the same refID, with no
			// cap of 5 here: returning 2 onto a meta stack of 3 gives 5; otherwise the instance is
			// inserted at the front.
			metaGameData.metaInventory.Find(x => item.itemData.refID == x.itemData.refID).amount += item.amount;
		}
		else
		{
			Debug.Log("ADDED ITEM: " + item.itemData.itemName);
			metaGameData.metaInventory.Insert(0, item);
		}
		
		metaGameData.SaveMetaInventory();
		GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().SaveHero(HeroInstance.heroSaveFileName);
		hero.OnInventoryChanged();
		CloseWindow();
		Debug.Log("Return: " + item.itemData.itemName);
	}

	public void DropItem() 
	{
		Debug.Log(item.itemData.itemName);
		// Dropping itself is left to the hero; the window just closes afterwards.
		hero.DropItem(item);
		CloseWindow();
	}

	/// <summary>
	/// Needs one free bag slot; without one the item stays equipped and a message is shown.
	/// </summary>
	private void RemoveItem() 
	{
		// if theres space in your inventory
		if(hero.inventory.Count < hero.maximumInventoryCapacity) 
		{
			ItemInstance emptyItem = new ItemInstance();
			emptyItem.amount = 0;
			Debug.Log(item.itemData.itemType);
			if (item.itemData.itemType == ItemType.Armor) 
			{
				((ArmorData) hero.armor.itemData).OnUnEquip(hero.gameObject);
				Debug.Log("EMPTY ARMOR");
				hero.armor = emptyItem;
			}
			else if (item.itemData.itemType == ItemType.Weapon) 
			{
				((WeaponData) hero.weapon.itemData).OnUnEquip(hero.gameObject);
				Debug.Log("EMPTY WEAPON");
				hero.weapon = emptyItem;
			}
			hero.SelectedItem = null;
			hero.inventory.Add(item);
			hero.OnInventoryChanged();
			CloseWindow();
		} 
		else 
		{
			Debug.Log("not enough space remaining : O");
			GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRootManager>().ShowMessage(
				Localization.instance.Get("worldText_inventoryFull"), 
				hero.transform.position 
				+ new Vector3(0f, 170f, 0f));
		}
	}

	private void UnEquipItem() 
	{
		UnEquipItem(item);
	}
	
	/// <summary>
	/// Unequips like RemoveItem, but sends the item to the meta inventory with the same merge rule
	/// as ReturnItem.
	/// </summary>
	private void UnEquipItem(ItemInstance _item) 
	{
		MetaGameData metaGameData = GameObject.FindGameObjectWithTag("MetaGameData").GetComponent<MetaGameData>();
		// return item to inventory
		ItemInstance emptyItem = new ItemInstance();
		emptyItem.amount = 0;
		// remove from hero stats
		if (_item.itemData.itemType == ItemType.Armor) 
		{
			((ArmorData) hero.armor.itemData).OnUnEquip(hero.gameObject);
			hero.armor = emptyItem;
		}
		else if (_item.itemData.itemType == ItemType.Weapon) 
		{
			((WeaponData) hero.weapon.itemData).OnUnEquip(hero.gameObject);
			hero.weapon = emptyItem;
		}
		
		// Removing from the bag keeps the item from appearing in both places.
		hero.inventory.Remove(_item);
		// loop through metainventory, looking for stackable item
		if(metaGameData.metaInventory.Find(x => x.itemData.refID == _item.itemData.refID) != null
		   && _item.itemData.canBeStacked)
		{
			Debug.Log("STACKED ITEM: " + _item.itemData.itemName);
			metaGameData.metaInventory.Find(x => _item.itemData.refID == x.itemData.refID).amount += _item.amount;
		}
		else
		{
			Debug.Log("ADDED ITEM: " + _item.itemData.itemName);
			metaGameData.metaInventory.Insert(0, _item);
		}
		
		// to avoid loss of equipped item
		metaGameData.SaveMetaInventory();
		GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().SaveHero(HeroInstance.heroSaveFileName);
		hero.OnInventoryChanged();
		CloseWindow();
	}
	
	/// <summary>
	/// Asks the item list to clear its highlights, then hides the window; the item field keeps its
	/// value until the next setup call.
	/// </summary>
	public void CloseWindow () {
		uiItemHandler.SendMessage("RemoveHighlights", SendMessageOptions.DontRequireReceiver);
		transform.gameObject.SetActive(false);
	}
}
