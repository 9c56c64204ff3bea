/*
 * Runs an in-game shop window with two offer slots, a normal item and a mystery item, in three
 * modes: a scrap-priced shop whose offers are assigned through the public fields, a crystal shop
 * that rolls random discovered consumables, and a gekko event variant of the crystal shop that
 * draws from the active event's loot table and is paid in gekko credits. SetupShop(bool) picks the
 * mode and refills empty crystal slots, and the parameterless SetupShop then shows the slots and
 * calls RefreshValues, which prices each offer and tracks the event collectables. ShowShop reads
 * those prices to dim whatever the hero cannot afford. The buy and claim methods take currency,
 * deliver the item to the hero's inventory or, when it is full, to the meta stash, record new
 * items as discovered, run SetupShop again and save. ShowingAnimation keeps the crystal shop from
 * reopening while a stash fly-in effect plays, and OnFXFinished clears it and reopens the window.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopPanelManager : MonoBehaviour {
	
	
	public GameObject shopWindow, itemInfoWindow;
	public UIInventoryItem normalItemUI, mysteryItemUI;
	public UILabel normalItemValue, mysteryItemValue;
	public GameObject normalItemButton, mysteryItemButton, restockButton, claimButton, rewardClaimedLabel;
	/// <summary>
	/// True only after RefreshValues found every collectable of the active gekko event discovered.
	/// ClaimReward requires it and ShowShop uses it to set the claim label's alpha. It keeps its
	/// last value when no event entry matches.
	/// </summary>
	bool allGekkoCollectablesFound;
	
	/// <summary>
	/// The two current offers, both here and in the next field. A null slot means the offer is
	/// gone; in crystal mode SetupShop(bool) also treats an amount of 0 as empty and rolls a
	/// replacement.
	/// </summary>
	[HideInInspector]
	public ItemInstance normalItem = new ItemInstance();
	[HideInInspector]
	public ItemInstance mysteryItem = new ItemInstance();
	
	/// <summary>
	/// Found by the Hero tag in Start and looked up again on every RefreshValues call.
	/// </summary>
	HeroInstance hero;
	
	/// <summary>
	/// Prices are computed by RefreshValues from the offer's rarity or base value. ShowShop and the
	/// buy methods compare them against the matching currency, so RefreshValues must run after an
	/// offer changes.
	/// </summary>
	int normalItemCost, mysteryItemCost;
	
	public GameObject soldOut;
	/// <summary>
	/// isCrystalShop is written by SetupShop(bool) and isGekkoEventShop only by SetupShop2, so a
	/// direct SetupShop(bool) call keeps whatever gekko mode was set before.
	/// </summary>
	[HideInInspector]
	public bool isCrystalShop,isGekkoEventShop;
	
	public LootTable randomCrystalLootTable;
	
	/// <summary>
	/// Source for the mystery slot while SceneLoader.currentSpecialEvent is "vday". It replaces the
	/// crystal or gekko source for that slot.
	/// </summary>
	public LootTable valentineLootTable;
	
	public UISprite currencyIconNormal,currencyIconMystery;
	
	public GameObject ShopTitleScrap,ShopTitleCrystal;
	
	public GameObject saleLabel;
	
	/// <summary>
	/// Set in Start only when the hero is on the hub map. The stash branches of the buy and claim
	/// methods use it when the inventory is full.
	/// </summary>
	MetaGameData metaGameData;
        
        public UILabel subtitleLabel;

        /// <summary>
        /// Sprites for the active event's collectables, indexed in step with that event's
        /// collectablList, so the list needs at least as many entries. SetupShop2 assigns their
        /// sprites and RefreshValues tints them black until each collectable is discovered.
        /// </summary>
        public List<tk2dSprite> gekkoEventItems = new List<tk2dSprite>();

        /// <summary>
        /// Per-event data matched by refID against SceneLoader.gekkoEventOn. Every lookup in this
        /// class stops at the first match.
        /// </summary>
        public List<EventInformation> eventInformation;
		
        /// <summary>
        /// The latest panel instance, read by the static OnFXFinished overload.
        /// </summary>
        public static ShopPanelManager instance;
		
        /// <summary>
        /// Set true by ShowShop and also by HideShopWindow. Only CloseShopWindow sets it false.
        /// </summary>
        public bool isOpen;
		
		/// <summary>
		/// Set while a stash collect effect plays after a crystal purchase or claim. ShowShop will
		/// not reopen a crystal shop until OnFXFinished clears it.
		/// </summary>
		bool ShowingAnimation;
	
	/// <summary>
	/// Registers the instance used by the static OnFXFinished and loads the valentine loot table
	/// from Resources, which overwrites any value set in the Inspector.
	/// </summary>
	void Awake () {
		instance = this;
		
		valentineLootTable = (LootTable)Resources.Load("Items/Loot Tables/VDAY Item Table", typeof(ScriptableObject));
	}
        
        /// <summary>
        /// Returns the item from the loot table of the first event entry whose refID equals
        /// SceneLoader.gekkoEventOn. With no match it returns a new ItemInstance that has nothing
        /// from a loot table assigned.
        /// </summary>
        public ItemInstance GetGekkoEventShopItem()
        {
            ItemInstance item = new ItemInstance();

            for(int i=0; i<eventInformation.Count; i++)
            {
                if(eventInformation[i].refID == SceneLoader.gekkoEventOn)
                {
                    item = GetRandomItemFromList(eventInformation[i].lootTable);
                    break;
                }
            }
            return item;
        }

	/// <summary>
	/// Rerolls both crystal or gekko offers for currency. Clearing both slots lets SetupShop(bool)
	/// roll fresh ones; then the currency is reduced, the hero is refreshed and global data is
	/// saved. The check needs at least 2 of the currency, the same threshold below which ShowShop
	/// dims the restock button.
	/// </summary>
	void RestockItems()
	{
            int currentCurrency = isGekkoEventShop ? hero.GekkoCredits : hero.Crystal;
            if(currentCurrency >= 2)
            {
                // Both slots must be null so the refill checks in SetupShop(bool) pass, and so the
                // mystery reroll compares against the newly rolled normal item.
                normalItem = null;
                mysteryItem = null;
                SetupShop(isCrystalShop);
                if(isGekkoEventShop)
                {
                    hero.GekkoCredits--;
                }
                else
                {
                    hero.Crystal--;
                }
                hero.OnHeroChanged();
                GameObject.FindGameObjectWithTag("SceneLoader").SendMessage("SaveGlobalData", SendMessageOptions.DontRequireReceiver);
            }
	}

	/// <summary>
	/// Builds a fresh single-count item, picked uniformly from the consumables that have any status
	/// but undiscovered and are not excluded from shops.
	/// </summary>
	public ItemInstance GetNewRandomCrystalShopItem()
	{
            List<ItemData> itemList = new List<ItemData>();

            ItemInstance item = new ItemInstance();

            foreach (DataLogEntry entry in DataLogManager.consumablesList)
            {
                if (entry.status != DataLogEntry.DataEntryStatus.undiscovered && DataLogManager.allConsumables[entry.refID].excludeFromShops == false)
                {
                    itemList.Add(DataLogManager.allConsumables[entry.refID]);
                }
            }

            // Fewer than three candidates triggers DataLogManager.SetupDataLog and a rebuild of
            // the list with the same filter. For example, two eligible consumables cause one
            // reload before the pick.
            if(itemList.Count < 3)
            {
                DataLogManager.SetupDataLog();
                itemList.Clear();
                foreach (DataLogEntry entry in DataLogManager.consumablesList)
                {
                    if (entry.status != DataLogEntry.DataEntryStatus.undiscovered && DataLogManager.allConsumables[entry.refID].excludeFromShops == false)
                    {
                        itemList.Add(DataLogManager.allConsumables[entry.refID]);
                    }
                }
            }

            // Random.Range with ints excludes the upper bound, so any index from 0 to Count-1 can
            // be chosen. If the list is still empty, the index access throws.
            item.itemData = itemList[Random.Range(0, itemList.Count)];
            item.amount = 1;
            // The item starts fully charged with no recharge countdown.
            item.currentCharges = item.itemData.maxCharges;
            item.turnsTilCharge = 0;

            return item;
	}
	
	/// <summary>
	/// Returns the first entry of the list that lootTable.GetItems produces. An empty list throws.
	/// </summary>
	private ItemInstance GetRandomItemFromList(LootTable lootTable)
	{
		List<ItemInstance> itemList = lootTable.GetItems();
		
		return itemList[0];
	}

	/// <summary>
	/// An entry point that also sets the gekko mode. For the active event it assigns each
	/// collectable's sprite to the gekkoEventItems slot with the same index, then continues with
	/// SetupShop(bool).
	/// </summary>
	public void SetupShop2(bool _isCrystalShop,bool _isGekkoEventShop)
        {
            isGekkoEventShop = _isGekkoEventShop;

            for(int i=0; i<eventInformation.Count; i++)
            {
                if(eventInformation[i].refID == SceneLoader.gekkoEventOn)
                {
                    for(int j=0; j<eventInformation[i].collectablList.Count; j++)
                    {
                        gekkoEventItems[j].SetSprite(eventInformation[i].collectablList[j].itemData.spriteName);
                    }
                    break;
                }
            }

            SetupShop(_isCrystalShop);
	}

	/// <summary>
	/// In crystal mode this refills empty slots, normal first and mystery second, rerolling so that
	/// the two differ by refID. In gekko mode it also hides the claim button once the event reward
	/// has been claimed. Scrap mode keeps the offers that were assigned. It always finishes with
	/// the parameterless SetupShop to update the UI.
	/// </summary>
	public void SetupShop(bool iscrystalshop)
	{
            isCrystalShop = iscrystalshop;

            if(iscrystalshop) // new random offer
            {            

                if(normalItem == null || normalItem.amount == 0)
                {
                    if(isGekkoEventShop)
                    {
                        normalItem = GetGekkoEventShopItem();
                    }
                    else
                    {
				        normalItem = GetNewRandomCrystalShopItem();
                    }

                    // Only a live mystery offer can clash. The reroll stops once the refIDs
                    // differ, and with two or fewer discovered consumables it is skipped, so a
                    // duplicate is accepted instead of retried.
                    if(mysteryItem != null && mysteryItem.amount > 0)
                    {
                        while(normalItem.itemData.refID == mysteryItem.itemData.refID && DataLogManager.countDiscoveredConsumables() > 2)
                        {
                            if(isGekkoEventShop)
                            {
                                normalItem = GetGekkoEventShopItem();
                            }
                            else
                            {
                                normalItem = GetNewRandomCrystalShopItem();
                            }
                        }
                    }
			
                }
		
                if(mysteryItem == null || mysteryItem.amount == 0)
                {
                    // The inner loop rerolls until a non-null item comes back. The outer loop
                    // rerolls until that item differs from the normal offer, again only while more
                    // than two consumables are discovered. The "vday" special event overrides both
                    // the gekko and crystal sources for this slot.
                    do
                    {
                        do
                        {
                            if(SceneLoader.currentSpecialEvent == "vday")
                            {
                                mysteryItem = GetRandomItemFromList(valentineLootTable);
                            }
                            else
                            {
                                if(isGekkoEventShop)
                                {
                                    mysteryItem = GetGekkoEventShopItem();
                                }
                                else
                                {
                                    mysteryItem = GetNewRandomCrystalShopItem();
                                }
                            }
                        } while(mysteryItem == null);
                    } while(mysteryItem.itemData.refID == normalItem.itemData.refID && DataLogManager.countDiscoveredConsumables() > 2);
                }
            }

            if(isGekkoEventShop)
            {
                for(int i=0; i<eventInformation.Count; i++)
	        	{
                    // Each pass logs the active event id before comparing it.
                    Debug.Log(SceneLoader.gekkoEventOn);
		        	if(eventInformation[i].refID == SceneLoader.gekkoEventOn)
		        	{
		        		string key = eventInformation[i].refID;
		        		
						// The claimed flag is stored in PlayerPrefs under the event refID plus
						// "_claimed" and is written by ClaimReward. Only a stored 1 hides the
						// claim button; the button is not re-shown here when the flag is absent.
						if(PlayerPrefs.GetInt(key+"_claimed") == 1)
						{
							claimButton.SetActive(false);
							rewardClaimedLabel.SetActive(true);
						}		
						break;				
		        	}
	       		}
            }
			
			SetupShop();
	}
	
	/// <summary>
	/// Syncs the UI with the current offers: it shows or hides each slot, prices the offers through
	/// RefreshValues, toggles the sold-out marker and sets the subtitle. The sale label appears
	/// only in the plain crystal shop.
	/// </summary>
	public void SetupShop()
	{
		if(isCrystalShop && !isGekkoEventShop)
        {
            saleLabel.SetActive(true);
        }
        else
        {
            saleLabel.SetActive(false);
        }

            if(normalItem != null)
            {
               normalItemUI.gameObject.SetActive(true);
               normalItemUI.UpdateItem(normalItem);
            }
            else
            {
               // An empty crystal slot is refilled here, but its UI stays hidden until the next
               // SetupShop call. RefreshValues below still prices it and shows its buy button.
               normalItemUI.gameObject.SetActive(false);
               if(isCrystalShop)
               {
                   if(isGekkoEventShop)
                   {
                       normalItem = GetGekkoEventShopItem();
                   }
                   else
                   {
			            normalItem = GetNewRandomCrystalShopItem();
                   }
               }
            }
		
            if(mysteryItem != null)
            {
                mysteryItemUI.gameObject.SetActive(true);
                mysteryItemUI.UpdateItem(mysteryItem);
				
				// During the "vday" special event in the crystal shop, the mystery slot background
				// gets a fixed Color32 tint.
				if(SceneLoader.currentSpecialEvent == "vday" && isCrystalShop)
				{
					mysteryItemUI.background.color = new Color32(255, 94, 172, 255);
				}
            }
            else
            {
                mysteryItemUI.gameObject.SetActive(false);
                if(isCrystalShop)
                {
                    if(isGekkoEventShop)
                    {
                        mysteryItem = GetGekkoEventShopItem();
                    }
                    else
                    {
				        mysteryItem = GetNewRandomCrystalShopItem();
                    }
                }
            }

		RefreshValues();
		
		// In crystal mode both slots were refilled above with non-null items, so the marker can
		// only show in the scrap shop once both offers are gone.
		if(normalItem == null && mysteryItem == null)
		{
			soldOut.SetActive(true);
		}
		else
		{
			soldOut.SetActive(false);
		}
		
		if(SceneLoader.currentSpecialEvent == "vday" && isCrystalShop)
		{
			subtitleLabel.text = Localization.Localize("shop_subtitle_vday");
		}
		else if(subtitleLabel != null)
		{
			subtitleLabel.text = Localization.Localize("shop_subtitle");
		}
	}
	
	/// <summary>
	/// Opens the window and styles it for the mode: title, currency icons and an item colour. Each
	/// offer's icon and amount label fade to alpha 0.3 when the hero cannot afford it. It reads
	/// normalItemCost and mysteryItemCost, so RefreshValues must already have run for the current
	/// offers. It does nothing if the window is already active or a crystal-shop collect effect is
	/// still playing.
	/// </summary>
	public void ShowShop()
	{
		if(!shopWindow.activeSelf && !(isCrystalShop && ShowingAnimation)) // if status is hide, show window else return
		{
			shopWindow.SetActive(true);
			isOpen = true;
            // An empty slot never counts as unaffordable, so its button styling stays at full
            // alpha.
            bool normalCurrencyNotEnough = false, mysteryCurrencyNotEnough = false;
            Color itemCol = new Color();

                if(isCrystalShop)
                {
                    ShopTitleScrap.SetActive(false);
                    ShopTitleCrystal.SetActive(true);
                    if(isGekkoEventShop)
                    {
                        itemCol = new Color32(142, 177, 254, 255);
                        currencyIconNormal.spriteName = "CurrencyGekkos";
                        // The localScale set right after replaces whatever size MakePixelPerfect
                        // chose for the gekko icon.
                        currencyIconNormal.MakePixelPerfect();
                        currencyIconNormal.transform.localScale = new Vector3(22f, 25f, 1f);
                        currencyIconMystery.spriteName = "CurrencyGekkos";
                        currencyIconMystery.MakePixelPerfect();
                        currencyIconMystery.transform.localScale = new Vector3(22f, 25f, 1f);
                        normalCurrencyNotEnough = normalItem != null && (normalItemCost > hero.GekkoCredits);
                        mysteryCurrencyNotEnough = mysteryItem != null && (mysteryItemCost > hero.GekkoCredits);
                    }
                    else
                    {
                        itemCol = new Color(0.70980394f, 1, 0.77254903f, 1);
                        currencyIconNormal.spriteName = "resources_crystal_icon";
                        currencyIconMystery.spriteName = "resources_crystal_icon";
                        normalCurrencyNotEnough = normalItem != null && (normalItemCost > hero.Crystal);
                        mysteryCurrencyNotEnough = mysteryItem != null && (mysteryItemCost > hero.Crystal);
                    }
                }
                else
                {
                    ShopTitleScrap.SetActive(true);
                    ShopTitleCrystal.SetActive(false);
                    itemCol = new Color(1, 0.7372549f, 0.4392157f, 1);
                    currencyIconNormal.spriteName = "resources_scrap_icon";
                    currencyIconMystery.spriteName = "resources_scrap_icon";
                    normalCurrencyNotEnough = normalItem != null && (normalItemCost > hero.scrap);
                    mysteryCurrencyNotEnough = mysteryItem != null && (mysteryItemCost > hero.scrap);
                }

                // itemCol is reused for every button and only its alpha changes between them.
                // Icons always stay white with that alpha, and only the amount labels take the
                // mode colour.
                if(normalCurrencyNotEnough)
                {
                    itemCol.a = 0.3f;
                }
                else
                {
                    itemCol.a = 1f;
                }
                normalItemButton.transform.FindChild("icon").GetComponent<UISprite>().color = new Color(1,1,1,itemCol.a);
                normalItemButton.transform.FindChild("amount_label").GetComponent<UILabel>().color = itemCol;

                if(mysteryCurrencyNotEnough)
                {
                    itemCol.a = 0.3f;
                }
                else
                {
                    itemCol.a = 1f;
                }
                mysteryItemButton.transform.FindChild("icon").GetComponent<UISprite>().color = new Color(1,1,1,itemCol.a);
                mysteryItemButton.transform.FindChild("amount_label").GetComponent<UILabel>().color = itemCol;

            // In the gekko shop the restock button dims below 2 credits, matching the RestockItems
            // check. The claim label dims until allGekkoCollectablesFound, which RefreshValues
            // sets.
            if(isGekkoEventShop)
            {
                if(hero.GekkoCredits < 2)
                {
                    itemCol.a = 0.3f;
                }
                else
                {
                    itemCol.a = 1f;
                }
                restockButton.transform.FindChild("icon").GetComponent<UISprite>().color = new Color(1,1,1,itemCol.a);
                restockButton.transform.FindChild("amount_label").GetComponent<UILabel>().color = itemCol;


                if(allGekkoCollectablesFound)
                {
                    itemCol.a = 1f;
                }
                else
                {
                    itemCol.a = 0.3f;
                }
                claimButton.transform.FindChild("amount_label").GetComponent<UILabel>().color = itemCol;
            }
		}
	}
	
	/// <summary>
	/// Runs after Awake. It finds the hero by tag and looks up metaGameData only on the hub map.
	/// </summary>
	public void Start()
	{
		hero = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>();
		if(hero.HUBMap)
		{
		metaGameData = GameObject.FindGameObjectWithTag("MetaGameData").GetComponent<MetaGameData>();
		}
	}
	
	/// <summary>
	/// Computes both prices and shows or hides the buy buttons, then recolours the active event's
	/// collectables and recomputes allGekkoCollectablesFound.
	/// </summary>
	public void RefreshValues()
	{
		hero = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>();
		
		if(normalItem != null)
    	{
            normalItemButton.SetActive(true);
            
			if(isCrystalShop)
			{
				// Crystal prices come from the rarity that DataLogManager.FindRarity derives from
				// the base value, as (rarity+1)*2, so rarity 2 costs 6. The scrap shop charges the
				// base value directly.
				normalItemCost = (DataLogManager.FindRarity(normalItem.itemData.baseItemValue)+1)*2;	
			}
			else
			{
				normalItemCost = normalItem.itemData.baseItemValue;
			}
            
            normalItemValue.text = normalItemCost.ToString();
        }
        else
        {
            normalItemButton.SetActive(false);
        }

            if(mysteryItem != null)
            {
                mysteryItemButton.SetActive(true);
			if(isCrystalShop)
			{
                // Mystery pricing by mode: the gekko event uses (rarity+1)*2; the "vday" event
                // uses rarity*10, so rarity 3 costs 30; other crystal offers use rarity*2, so
                // rarity 3 costs 6.
                if(SceneLoader.gekkoEventOn != "no" && isGekkoEventShop)
                {
                    mysteryItemCost = (DataLogManager.FindRarity(mysteryItem.itemData.baseItemValue)+1)*2; // current gekko event
                }
				else if(SceneLoader.currentSpecialEvent == "vday")
				{
                    mysteryItemCost = DataLogManager.FindRarity(mysteryItem.itemData.baseItemValue)*10; // valentines
				}
				else
				{
                    mysteryItemCost = DataLogManager.FindRarity(mysteryItem.itemData.baseItemValue)*2; // other crystal items
                }
			}
			else
			{
				mysteryItemCost = mysteryItem.itemData.baseItemValue; // npc variable cost item
			}
                
                mysteryItemValue.text = mysteryItemCost.ToString();
            }
            else
            {
                mysteryItemButton.SetActive(false);
            }
            
            // This runs in every mode, so the collectable tints follow whichever event
            // gekkoEventOn names, even outside the gekko shop.
            for(int i=0; i<eventInformation.Count; i++)
            {
                if(eventInformation[i].refID == SceneLoader.gekkoEventOn)
                {
                    for(int j=0; j<eventInformation[i].collectablList.Count; j++)
                    {
                        if(!DataLogManager.ItemDiscovered(eventInformation[i].collectablList[j].itemData.refID))
                        {
                            gekkoEventItems[j].color = Color.black;
                        }
                        else
                        {
                            gekkoEventItems[j].color = Color.white;
                        }
                    }
                    // The flag is set true for each discovered collectable and false at the first
                    // undiscovered one, where the loop stops. For example, discovered,
                    // undiscovered, discovered ends with false. An empty collectablList leaves the
                    // previous value.
                    for(int j=0; j<eventInformation[i].collectablList.Count; j++)
                    {
                        if(!DataLogManager.ItemDiscovered(eventInformation[i].collectablList[j].itemData.refID))
                        {
                            allGekkoCollectablesFound = false;
                            break;
                        }
                        else
                        {
                            allGekkoCollectablesFound = true;
                        }
                    }
                }
            }
	}
	
	/// <summary>
	/// Hides the shop and info windows, marks the shop closed and unlocks the hero's turn unless
	/// the hero is dead or missing.
	/// </summary>
	public void CloseShopWindow()
	{
		shopWindow.SetActive(false);
		itemInfoWindow.SetActive(false);
		isOpen = false;
		if(hero != null && !hero.isDead)
			hero.turnHandler.lockTurn = false;
	}
        
        /// <summary>
        /// Same as CloseShopWindow except that isOpen is set true. The crystal purchase and claim
        /// paths call this method, while the scrap paths call CloseShopWindow.
        /// </summary>
        public void HideShopWindow()
        {
            shopWindow.SetActive(false);
            itemInfoWindow.SetActive(false);
            isOpen = true;
		if(hero != null && !hero.isDead)
			hero.turnHandler.lockTurn = false;
        }
	
    /// <summary>
    /// Also clears both slot highlights that the click handlers set.
    /// </summary>
    public void CloseInfoWindow()
    {
        itemInfoWindow.SetActive(false);
        normalItemUI.highlight.SetActive(false);
        mysteryItemUI.highlight.SetActive(false);
    }

    /// <summary>
    /// The info window receives ShowItemInfo through SendMessage, and a missing receiver is
    /// ignored.
    /// </summary>
    public void ShowInfoWindow(ItemInstance item)
    {
        itemInfoWindow.SetActive(true);
        itemInfoWindow.SendMessage("ShowItemInfo",item,SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Opens the info window for the normal offer and moves the highlight to its slot.
    /// MysteryItemClicked mirrors this for the other slot.
    /// </summary>
    public void NormalItemClicked()
    {
        ShowInfoWindow(normalItem);
        normalItemUI.highlight.SetActive(true);
        mysteryItemUI.highlight.SetActive(false);
    }

    public void MysteryItemClicked()
    {
        ShowInfoWindow(mysteryItem);
        normalItemUI.highlight.SetActive(false);
        mysteryItemUI.highlight.SetActive(true);
    }

	/// <summary>
	/// Gives the active gekko event's reward once all collectables are found. It returns early if
	/// the reward was already claimed or the event has no reward. Otherwise it delivers the reward
	/// the same way a crystal purchase does, refreshes the shop, hides the window, saves, and only
	/// then stores the claimed flag.
	/// </summary>
	public void ClaimReward()
	{
            string key = string.Empty;
            ItemInstance rewardItem = null;
            if(isGekkoEventShop && allGekkoCollectablesFound)
            {	
				for(int i=0; i<eventInformation.Count; i++)
        		{
		        	if(eventInformation[i].refID == SceneLoader.gekkoEventOn)
		        	{
		        		key = eventInformation[i].refID;		        		
						if(PlayerPrefs.GetInt(key+"_claimed") == 1)
						{
							return;
						}
		        		rewardItem = eventInformation[i].rewardItem;		        		
						break;				
		        	}
       			}

                if(rewardItem == null)
                {
                    return;
                }
            // A full inventory sends the item to the meta stash. A stackable item whose refID is
            // already there gains the amount; otherwise a copy is inserted at the front. The stash
            // is saved immediately.
            bool itemWentToStash = false;
            int index = 0;
            if(hero.inventory.Count < hero.maximumInventoryCapacity)
                {
                    index = hero.AddToInventory(rewardItem, false);
                }
                else
                {
                    itemWentToStash = true;
                        if(metaGameData.metaInventory.Find(delegate(ItemInstance it) { return it.itemData.refID == rewardItem.itemData.refID; }) != null && rewardItem.itemData.canBeStacked)
                        {
                            metaGameData.metaInventory.Find(delegate(ItemInstance it) { return (rewardItem.itemData.refID == it.itemData.refID); }).amount += rewardItem.amount;
                        }
                        else
                        {
                            ItemInstance item = new ItemInstance();
                            item.itemData = rewardItem.itemData;
                            item.amount = rewardItem.amount;
                            item.currentCharges = rewardItem.currentCharges;
                            item.turnsTilCharge = rewardItem.turnsTilCharge;
                            metaGameData.metaInventory.Insert(0, item);
                        }
                        metaGameData.SaveMetaInventory();
                }

                // Known items get a collect effect. For the stash, the effect flies to the
                // survival kit object on the map and ShowingAnimation stays true until
                // OnFXFinished. For the inventory, the flag is cleared at once. Unknown items are
                // instead recorded in the data log for their type, with Pet going to the
                // consumable log.
                if(DataLogManager.ItemDiscovered(rewardItem.itemData.refID))
                {
                    GameObject destination = GameObject.Find("Map(Clone)/Tile(Clone)/Survival Kit Access(Clone)");
                    ShowingAnimation = true;
                    if(itemWentToStash)
                    {
                        GameObject.Find("UIFXHandler").GetComponent<UIFXHandler>().CollectMetaItemFromScreenPos(gameObject,true,rewardItem.itemData.spriteName,gameObject,destination,rewardItem.itemData.refID);
                    }
                    else
                    {
                        GameObject.Find("UIFXHandler").GetComponent<UIFXHandler>().CollectItemFromScreenPos(index,true,normalItemUI.gameObject);
                        ShowingAnimation = false;
                    }
                }
                else
                {
				switch (rewardItem.itemData.itemType)
					{
						case ItemType.Throwable:	
							DataLogManager.DiscoverConsumable(rewardItem.itemData.refID);
							break;
                                            
						case ItemType.Armor:		
							DataLogManager.DiscoverArmor(rewardItem.itemData.refID);
							break;
                            
						case ItemType.Weapon:		
							DataLogManager.DiscoverWeapon(rewardItem.itemData.refID);
							break;
                            
						case ItemType.Gun:			
							DataLogManager.DiscoverGun(rewardItem.itemData.refID);
							break;
							
					case ItemType.Pet:			
							DataLogManager.DiscoverConsumable(rewardItem.itemData.refID);
							break;	
                            
					}
                }
			
			SetupShop(isCrystalShop);
			HideShopWindow();
			GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>().OnHeroChanged();
			GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().SaveHero(HeroInstance.heroSaveFileName);
			GameObject.FindGameObjectWithTag("SceneLoader").SendMessage("SaveGlobalData",SendMessageOptions.DontRequireReceiver);
			// The flag is written last, so the early-return check above only blocks claims after a
			// full delivery.
			PlayerPrefs.SetInt(key+"_claimed",1);
            }
		
	}
	
	
	/// <summary>
	/// Buys the normal offer in the current mode. Crystal and gekko purchases log an analytics
	/// event, take currency, deliver the item as ClaimReward does, then clear the slot and hide the
	/// window. Scrap purchases take scrap, add the item to the inventory and close the window. If
	/// the offer is missing or unaffordable outside the gekko shop, the IAP panel is asked to show
	/// its window instead.
	/// </summary>
	public void BuyNormalItem()
    {
		if(isCrystalShop)
		{
            // Gekko shops pay in GekkoCredits and plain crystal shops pay in Crystal.
            int currentCurrency = isGekkoEventShop ? hero.GekkoCredits : hero.Crystal;
			if(normalItem != null && currentCurrency >= normalItemCost)
			{

                Dictionary<string,string> data = new Dictionary<string,string>();
                data.Add("Item RefID",normalItem.itemData.refID);
                data.Add("Price",normalItemCost.ToString());
                data.Add("PlayerLevel",hero.level.ToString());
                data.Add("GlobalVarsVersion",SceneLoader.version.ToString());
                // The crystal branch reports depth "0", while the scrap branch reports the hero's
                // levelDepth.
                data.Add("LevelDepth","0");
                FlurryReporter.LogEvent("Crystal Shop Item Purchase",data,false);
                
                if(isGekkoEventShop)
                {
				    hero.GekkoCredits -= normalItemCost;
                }
                else
                {
                    hero.Crystal -= normalItemCost;
                }

                bool itemWentToStash = false;
                int index = 0;
                if(hero.inventory.Count < hero.maximumInventoryCapacity)
                {
                    index = hero.AddToInventory(normalItem, false);
                }
                else
                {
                    itemWentToStash = true;
                        if(metaGameData.metaInventory.Find(delegate(ItemInstance it) { return it.itemData.refID == normalItem.itemData.refID; }) != null && normalItem.itemData.canBeStacked)
                        {
                            metaGameData.metaInventory.Find(delegate(ItemInstance it) { return (normalItem.itemData.refID == it.itemData.refID); }).amount += normalItem.amount;
                        }
                        else
                        {
                            ItemInstance item = new ItemInstance();
                            item.itemData = normalItem.itemData;
                            item.amount = normalItem.amount;
                            item.currentCharges = normalItem.currentCharges;
                            item.turnsTilCharge = normalItem.turnsTilCharge;
                            metaGameData.metaInventory.Insert(0, item);
                        }
                        metaGameData.SaveMetaInventory();
                }

                if(DataLogManager.ItemDiscovered(normalItem.itemData.refID))
                {
                    GameObject destination = GameObject.Find("Map(Clone)/Tile(Clone)/Survival Kit Access(Clone)");
                    ShowingAnimation = true;
                    if(itemWentToStash)
                    {
                        GameObject.Find("UIFXHandler").GetComponent<UIFXHandler>().CollectMetaItemFromScreenPos(gameObject,true,normalItem.itemData.spriteName,gameObject,destination,normalItem.itemData.refID);
                    }
                    else
                    {
                        GameObject.Find("UIFXHandler").GetComponent<UIFXHandler>().CollectItemFromScreenPos(index,true,normalItemUI.gameObject);
                        ShowingAnimation = false;
                    }
                }
                else
                {
				switch (normalItem.itemData.itemType)
					{
						case ItemType.Throwable:	
							DataLogManager.DiscoverConsumable(normalItem.itemData.refID);
							break;
                                        
						case ItemType.Armor:		
							DataLogManager.DiscoverArmor(normalItem.itemData.refID);
							break;
                            
						case ItemType.Weapon:		
							DataLogManager.DiscoverWeapon(normalItem.itemData.refID);
							break;
                            
						case ItemType.Gun:			
							DataLogManager.DiscoverGun(normalItem.itemData.refID);
							break;
	                    
						case ItemType.Pet:			
							DataLogManager.DiscoverConsumable(normalItem.itemData.refID);
							break;
					}
                }
                

				// Nulling the slot makes SetupShop(bool) roll a replacement for it in crystal
				// mode.
				normalItem = null;   
				SetupShop(isCrystalShop);
				HideShopWindow();
			}
			else
			{
                if(!isGekkoEventShop)
                {
				    GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRootManager>().IAPShopPanel.SendMessage("ShowIAPWindow","Crystalobot",SendMessageOptions.DontRequireReceiver);
                }
			}
		}
		else
		{
			if(normalItem != null && hero.Scrap >= normalItemCost)
			{
                Dictionary<string,string> data = new Dictionary<string,string>();
                data.Add("Item RefID",normalItem.itemData.refID);
                data.Add("Price",normalItemCost.ToString());
                data.Add("PlayerLevel",hero.level.ToString());
                data.Add("GlobalVarsVersion",SceneLoader.version.ToString());
                data.Add("LevelDepth",hero.levelDepth.ToString());
                FlurryReporter.LogEvent("NPC Shop Item Purchase",data,false);

				hero.Scrap -= normalItemCost;
				// Captured before the item is recorded as discovered, so the effect choice below
				// still reflects the state at the time of purchase.
				bool known = DataLogManager.ItemDiscovered(normalItem.itemData.refID);
                int index;
				
				if(known)
                {
					index = hero.AddToInventory(normalItem, false);
                }
                else // player has not seen this item in the game before
                {
					index = hero.AddToInventory(normalItem,true);
					switch (normalItem.itemData.itemType)
					{
						case ItemType.Throwable:	
							DataLogManager.DiscoverConsumable(normalItem.itemData.refID);
							break;
                                        
						case ItemType.Armor:		
							DataLogManager.DiscoverArmor(normalItem.itemData.refID);
							break;
                            
						case ItemType.Weapon:		
							DataLogManager.DiscoverWeapon(normalItem.itemData.refID);
							break;
                            
						case ItemType.Gun:			
							DataLogManager.DiscoverGun(normalItem.itemData.refID);
							break;
	                    
						case ItemType.Pet:			
							DataLogManager.DiscoverConsumable(normalItem.itemData.refID);
							break;
					}
				}
                    
				// An index of -1 from AddToInventory means the item was not placed, so it goes to
				// hero.DropItem. Placed known items play the collect effect, and placed new ones
				// only refresh the hero.
				if(index == -1)
                {
					hero.DropItem(normalItem);
                }
                else if(known)
                {
					GameObject.Find("UIFXHandler").GetComponent<UIFXHandler>().CollectItemFromScreenPos(index, true, normalItemUI.gameObject);
                }
                else
                {
					hero.OnHeroChanged();
                }

				// In scrap mode SetupShop(bool) does not refill, so this slot stays empty and
				// hidden.
				normalItem = null;   
                SetupShop(isCrystalShop);                
                // Enables the TweenPosition on the mystery button's parent before closing.
                // BuyMysteryItem does the same for the normal button's parent.
                mysteryItemButton.transform.parent.GetComponent<TweenPosition>().enabled = true;
                CloseShopWindow();
			}
			else
			{
                if(!isGekkoEventShop)
                {
				    GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRootManager>().IAPShopPanel.SendMessage("ShowIAPWindow","Crystalobot",SendMessageOptions.DontRequireReceiver);
                }
			}
		}

		// Runs on every call, bought or not, refreshing the hero and saving both the hero file and
		// global data.
		GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>().OnHeroChanged();
        GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().SaveHero(HeroInstance.heroSaveFileName);
        GameObject.FindGameObjectWithTag("SceneLoader").SendMessage("SaveGlobalData",SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Called when the collect effect ends. It clears ShowingAnimation so that ShowShop can reopen
	/// the crystal shop, then reopens it and refreshes the hero.
	/// </summary>
	public void OnFXFinished()
	{
		Debug.Log("Show Shop");
		ShowingAnimation = false;
		ShowShop();
		hero.OnHeroChanged();
	}
	
	/// <summary>
	/// A static overload for callers without a reference to the panel. The bool argument is
	/// ignored, and nothing happens without a live instance.
	/// </summary>
	public static void OnFXFinished(bool finished)
	{
		if (instance != null)
		{
			instance.OnFXFinished();
		}
	}
	
	/// <summary>
	/// Mirrors BuyNormalItem for the mystery offer and mysteryItemCost. Its crystal discovery
	/// switch also sends Potion items to the consumable log.
	/// </summary>
	public void BuyMysteryItem()
    {
		if(isCrystalShop)
		{
            int currentCurrency = isGekkoEventShop ? hero.GekkoCredits : hero.Crystal;
			if(mysteryItem != null && currentCurrency >= mysteryItemCost)
			{
                Dictionary<string,string> data = new Dictionary<string,string>();
                data.Add("Item RefID",mysteryItem.itemData.refID);
                data.Add("Price",mysteryItemCost.ToString());
                data.Add("PlayerLevel",hero.level.ToString());
                data.Add("GlobalVarsVersion",SceneLoader.version.ToString());
                data.Add("LevelDepth","0");
                FlurryReporter.LogEvent("Crystal Shop Item Purchase",data,false);
                
				if(isGekkoEventShop)
                {
				    hero.GekkoCredits -= mysteryItemCost;
                }
                else
                {
                    hero.Crystal -= mysteryItemCost;
                }
                
                bool itemWentToStash = false;
                int index = 0;
                if(hero.inventory.Count < hero.maximumInventoryCapacity)
                {
                    index = hero.AddToInventory(mysteryItem, false);
                }
                else
                {
                    itemWentToStash = true;
                        if(metaGameData.metaInventory.Find(delegate(ItemInstance it) { return it.itemData.refID == mysteryItem.itemData.refID; }) != null && mysteryItem.itemData.canBeStacked)
                        {
                            metaGameData.metaInventory.Find(delegate(ItemInstance it) { return (mysteryItem.itemData.refID == it.itemData.refID); }).amount += mysteryItem.amount;
                        }
                        else
                        {
                            ItemInstance item = new ItemInstance();
                            item.itemData = mysteryItem.itemData;
                            item.amount = mysteryItem.amount;
                            item.currentCharges = mysteryItem.currentCharges;
                            item.turnsTilCharge = mysteryItem.turnsTilCharge;
                            metaGameData.metaInventory.Insert(0, item);
                        }
                        metaGameData.SaveMetaInventory();
                }
                
                if(DataLogManager.ItemDiscovered(mysteryItem.itemData.refID))
                {
                    GameObject destination = GameObject.Find("Map(Clone)/Tile(Clone)/Survival Kit Access(Clone)");
                    ShowingAnimation = true;
                    if(itemWentToStash)
                    {
                        GameObject.Find("UIFXHandler").GetComponent<UIFXHandler>().CollectMetaItemFromScreenPos(gameObject,true,mysteryItem.itemData.spriteName,gameObject,destination,mysteryItem.itemData.refID);
                    }
                    else
                    {
                        GameObject.Find("UIFXHandler").GetComponent<UIFXHandler>().CollectItemFromScreenPos(index,true,mysteryItemUI.gameObject);
                        ShowingAnimation = false;
                    }
                }
                else
                {
				switch (mysteryItem.itemData.itemType)
					{
						case ItemType.Throwable:
						case ItemType.Potion:	
							DataLogManager.DiscoverConsumable(mysteryItem.itemData.refID);
							break;
                                        
						case ItemType.Armor:		
							DataLogManager.DiscoverArmor(mysteryItem.itemData.refID);
							break;
                            
						case ItemType.Weapon:		
							DataLogManager.DiscoverWeapon(mysteryItem.itemData.refID);
							break;
                            
						case ItemType.Gun:			
							DataLogManager.DiscoverGun(mysteryItem.itemData.refID);
							break;
	                    									
						case ItemType.Pet:			
							DataLogManager.DiscoverConsumable(mysteryItem.itemData.refID);
							break;
					}
                }
                

				// Clearing the slot lets SetupShop(bool) roll a new mystery offer against the
				// current normal one.
				mysteryItem = null;    
				SetupShop(isCrystalShop);
				HideShopWindow();
			}
			else
			{
                if(!isGekkoEventShop)
                {
				    GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRootManager>().IAPShopPanel.SendMessage("ShowIAPWindow","Crystalobot",SendMessageOptions.DontRequireReceiver);
                }
			}
		}
		else
		{
			if(mysteryItem != null && hero.Scrap >= mysteryItemCost)
			{
                Dictionary<string,string> data = new Dictionary<string,string>();
                data.Add("Item RefID",mysteryItem.itemData.refID);
                data.Add("Price",mysteryItemCost.ToString());
                data.Add("PlayerLevel",hero.level.ToString());
                data.Add("GlobalVarsVersion",SceneLoader.version.ToString());
                data.Add("LevelDepth",hero.levelDepth.ToString());
                FlurryReporter.LogEvent("NPC Shop Item Purchase",data,false);

				hero.Scrap -= mysteryItemCost;
				bool known = DataLogManager.ItemDiscovered(mysteryItem.itemData.refID);
				int index;

				if(known)
                {
					index = hero.AddToInventory(mysteryItem, false);
                }
                else // player has not seen this item in the game before
                {
					index = hero.AddToInventory(mysteryItem,true);
					switch (mysteryItem.itemData.itemType)
					{
						case ItemType.Throwable:	
							DataLogManager.DiscoverConsumable(mysteryItem.itemData.refID);
							break;
                                        
						case ItemType.Armor:		
							DataLogManager.DiscoverArmor(mysteryItem.itemData.refID);
							break;
                            
						case ItemType.Weapon:		
							DataLogManager.DiscoverWeapon(mysteryItem.itemData.refID);
							break;
                            
						case ItemType.Gun:			
							DataLogManager.DiscoverGun(mysteryItem.itemData.refID);
							break;
						
						case ItemType.Pet:			
							DataLogManager.DiscoverConsumable(mysteryItem.itemData.refID);
							break;
					}
				}
                
				if(index == -1)
                {
					hero.DropItem(mysteryItem);
                }
                else if(known)
                {
					GameObject.Find("UIFXHandler").GetComponent<UIFXHandler>().CollectItemFromScreenPos(index, true, mysteryItemUI.gameObject);
                }
                else
                {
					hero.OnHeroChanged();
                }

				mysteryItem = null;    
				SetupShop(isCrystalShop);                
                normalItemButton.transform.parent.GetComponent<TweenPosition>().enabled = true;
                CloseShopWindow();
			}
			else
			{
                if(!isGekkoEventShop)
                {
				    GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRootManager>().IAPShopPanel.SendMessage("ShowIAPWindow","Crystalobot",SendMessageOptions.DontRequireReceiver);
                }
			}
		}

		GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>().OnHeroChanged();
        GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().SaveHero(HeroInstance.heroSaveFileName);
        GameObject.FindGameObjectWithTag("SceneLoader").SendMessage("SaveGlobalData",SendMessageOptions.DontRequireReceiver);
	}
}
