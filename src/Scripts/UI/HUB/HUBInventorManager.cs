/*
 * Runs the crystal-spending inventor machine. SetupInventor sorts shippable weapon and armor data
 * into five rarity buckets. The Bronze, Silver and Gold click handlers then charge the hero's
 * crystals, build a draw list from those buckets and call Invent, or open the purchase window when
 * the hero cannot pay. Invent rolls an item, hides the window, starts the fusion effect and
 * reports the event; StartBurstAnimation then equips or stores that item, saves and marks it
 * discovered. isAnimating stays set from Invent until OnFXFinished or StartBurstAnimation clears
 * it, so repeat inventions are ignored meanwhile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

public class HUBInventorManager : MonoBehaviour
{
	private SceneLoader sceneLoader;

	public GameObject inventorWindow;
	public UILabel chanceLabel;
	public GameObject iapWindow;

	public UILabel bronzeCrystalAmountText;
	public UILabel silverCrystalAmountText;
	public UILabel goldCrystalAmountText;

	public GameObject[] inventButtons;

	public GameObject iapButton;
	public UILabel iapLabel;
	public UISprite iapSprite;

	private HeroInstance hero;

	public GameObject lowCrystalObject;
	public GameObject target;
	private MetaGameData metaGameData;

	[HideInInspector]
	public static GameObject machineGlow;

	public LootTable lootTable;

	public GameObject crystalFusionAnimationPrefab;
	private GameObject crystalFusionFX;
	public GameObject fusionTarget;
	public bool isAnimating;

	private int _crystalAmount;
	private ItemInstance inventedItem;

	/// <summary>
	/// SetupInventor fills this with five buckets, each at index rarity minus one. The click
	/// handlers index it directly, so SetupInventor must have run before any purchase.
	/// </summary>
	public List<List<InventionTableElement>> itemLists = new List<List<InventionTableElement>>();
	/// <summary>
	/// GetNewItemChance and GetItem read these two lists, and GetItem moves an element from the
	/// not-found list to the found list when it draws a new item.
	/// </summary>
	public List<InventionTableElement> foundItemsList = new List<InventionTableElement>();
	public List<InventionTableElement> notFoundItemsList = new List<InventionTableElement>();

	private bool showStarAni;
	/// <summary>
	/// The click handlers record the balance before deducting the price, and Invent reports it in
	/// the analytics event.
	/// </summary>
	private int crystalsBeforeSpend;

	/// <summary>
	/// minCrystals is the floor for crystalAmount. The three prices go to the price labels in Start
	/// and are compared against hero.Crystal in ToggleButtons and in the click handlers.
	/// </summary>
	private int minCrystals = 10;
	private int bronzePrice = 5;
	private int silverPrice = 20;
	private int goldPrice = 50;
	/// <summary>
	/// Set by the click handler just before Invent. It selects the fusion animation clip and is
	/// reported as the invention type.
	/// </summary>
	private string inventLevel = string.Empty;
	
	private int crystalAmount
	{
		get
		{
			return _crystalAmount;
		}
		set
		{
			// Never stores less than minCrystals: assigning 3 stores 10, and assigning 25 stores
			// 25.
			_crystalAmount = value > minCrystals ? value : minCrystals;
		}
	}

	void Start ()
	{
		sceneLoader = GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>();
		hero = GameObject.FindGameObjectWithTag ("Hero").GetComponent<HeroInstance>();
		hero.uiListeners.Add(this.gameObject);
		
		// metaGameData is fetched only on the HUB map. StartBurstAnimation needs it whenever the
		// invented item cannot go into an empty hero slot.
		if(hero.HUBMap)
		{
			metaGameData = GameObject.FindGameObjectWithTag("MetaGameData").GetComponent<MetaGameData>();
		}

		crystalAmount = minCrystals;

		// The effect is created once at a fixed world position and stays hidden until Invent
		// activates it.
		crystalFusionFX = (GameObject)Instantiate (crystalFusionAnimationPrefab, new Vector3(1356f, 1380f, 10f), Quaternion.identity);
		crystalFusionFX.SetActive (false);

		ToggleButtons();

		bronzeCrystalAmountText.text = bronzePrice.ToString();
		silverCrystalAmountText.text = silverPrice.ToString();
		goldCrystalAmountText.text = goldPrice.ToString();
	}
	
	void OnHeroChanged()
	{
		// Self-assignment runs the setter again, which re-applies the minCrystals floor.
		crystalAmount = crystalAmount;
		ToggleButtons();
	}

	private void ToggleButtons()
	{
		for(int i = 0; i < inventButtons.Length;i++)
		{
			// Button index 0 is bronze, 1 is silver and 2 is gold. With 12 crystals, bronze (price
			// 5) shows at full alpha, while silver (20) and gold (50) are dimmed to 0.3. Each
			// button needs children named Background, crystalIcon and textLabel.
			if((i == 0 && hero.Crystal >= bronzePrice) || (i == 1 && hero.Crystal >= silverPrice) || (i == 2 && hero.Crystal >= goldPrice))
			{
				inventButtons[i].collider.enabled = true;
				inventButtons[i].transform.Find("Background").GetComponent<UISprite>().alpha = 1;
				inventButtons[i].transform.Find("crystalIcon").GetComponent<UISprite>().alpha = 1;
				inventButtons[i].transform.Find("textLabel").GetComponent<UILabel>().alpha = 1;
			}
			else
			{
				inventButtons[i].transform.Find("Background").GetComponent<UISprite>().alpha = .3f;
				inventButtons[i].transform.Find("crystalIcon").GetComponent<UISprite>().alpha = .3f;
				inventButtons[i].transform.Find("textLabel").GetComponent<UILabel>().alpha = .3f;
			}
		}
	}

	void SetupInventor() //Sets up a list with all the items and the rest of stuff
	{
		// Clearing and re-adding the five lists makes a repeat call rebuild the buckets instead of
		// growing them.
		itemLists.Clear();
		
		for (int i = 0; i < 5; ++i)
		{
			itemLists.Add(new List<InventionTableElement>());
		}

		UnityEngine.Object[] loadedItems = Resources.LoadAll(@"Items", typeof(ItemData));

		foreach(UnityEngine.Object item in loadedItems)
		{
			ItemData itemData = (ItemData)item;

			if(itemData.ShippableItem)
			{
				switch(itemData.itemType)
				{
				case ItemType.Weapon:
				case ItemType.Armor:
					// FindRarity's result is used as a 1-based bucket index, so it must fall in 1
					// to 5.
					int rarity = DataLogManager.FindRarity(itemData.baseItemValue);

					// Items are de-duplicated by refID, so each refID appears at most once per
					// bucket.
					if(itemLists[rarity-1].Find(x => x.item.itemData.refID == itemData.refID) == null)
					{
						itemLists[rarity-1].Add(new InventionTableElement(itemData, 1));
					}
					break;

				default:
					break;
				}
			}
		}
	}

	/// <summary>
	/// The draw list must be non-empty and hold at least one item not excluded from shops, because
	/// the loop below keeps redrawing until it finds one.
	/// </summary>
	void Invent (List<InventionTableElement> itemList)
	{
		if(isAnimating) { return; }

		AudioManager.TriggerEvent("Play_UICrystalUse", AudioManager.instance.gameObject );
		hero.turnHandler.lockTurn = true;
		isAnimating = true;

		int randomIndex = UnityEngine.Random.Range(0, itemList.Count);
		ItemInstance item = itemList[randomIndex].item;

		while(item.itemData.excludeFromShops)
		{
			randomIndex = UnityEngine.Random.Range(0, itemList.Count);
			item = itemList[randomIndex].item;
		}

		// A fresh instance gets the drawn data with one unit and full charges, so the table's own
		// ItemInstance is never handed out or changed.
		item = new ItemInstance();
		item.itemData = itemList[randomIndex].item.itemData;
		item.amount = 1;
		item.currentCharges = item.itemData.maxCharges;
		item.turnsTilCharge = item.itemData.turnsBetweenCharges;
		inventedItem = item;

		showStarAni = false;
		// showStarAni is true when the data log already lists this item; it is reported as "No"
		// under "Item Is New".
		if(DataLogManager.ItemDiscovered(item.itemData.refID))
		{
			showStarAni = true;
		}

		crystalFusionFX.SetActive (true);

		// Any inventLevel other than the three names leaves the effect active without playing a
		// clip.
		switch (inventLevel)
		{
		case "Bronze":
			crystalFusionFX.GetComponent<SmoothMoves.BoneAnimation>().Play("Bronze");
			break;
		case "Silver":
			crystalFusionFX.GetComponent<SmoothMoves.BoneAnimation>().Play("Silver");
			break;
		case "Gold":
			crystalFusionFX.GetComponent<SmoothMoves.BoneAnimation>().Play("Gold");
			break;
		}

		switch (item.itemData.itemType)
		{
		case ItemType.Potion:
			AudioManager.TriggerEvent("Play_ItemCreatePotion", AudioManager.instance.gameObject );
			break;
		case ItemType.Gun:
			AudioManager.TriggerEvent("Play_ItemCreateGun", AudioManager.instance.gameObject );
			break;
		default:
			AudioManager.TriggerEvent("Play_ItemCreateElectronic", AudioManager.instance.gameObject );
			break;
		}

		inventorWindow.SetActive(false);

		hero.OnInventoryChanged(-1);
		hero.OnHeroChanged();
		// Re-applies the minCrystals floor after the hero has been notified of the change.
		crystalAmount = crystalAmount;

		sceneLoader.SocialPlatformManager.ReportAchievement(100f, "achv_inventor");

		var flurryEventParameters = new Dictionary<String, String>()
		{
			{ "Item RefID", inventedItem.itemData.refID },
			{ "Item Is New", showStarAni ? "No" : "Yes" },
			{ "Invention Type", inventLevel },
			{ "Crystals Before Purchase", crystalsBeforeSpend.ToString() },
			{ "Undiscovered Datalog Entries", DataLogManager.countUndiscoveredEntries().ToString() },
			{ "PlayerLevel", hero.level.ToString() },
			{ "GlobalVarsVersion", SceneLoader.version.ToString() },
		};

		FlurryReporter.LogEvent("Invented Item", flurryEventParameters, false);
	}

	private void GoldClicked()
	{
		inventLevel = "Gold";
		crystalsBeforeSpend = hero.Crystal;

		if(hero.Crystal >= goldPrice)
		{
			hero.Crystal -= goldPrice;
			// Gold draws only from the rarity-5 bucket.
			Invent(itemLists[4]);
		}
		else
		{
			IAPClicked();
		}
	}

	private void SilverClicked()
	{
		inventLevel = "Silver";
		crystalsBeforeSpend = hero.Crystal;

		// Silver copies rarity buckets 3 and 4 into a new list, so the shared buckets are not
		// altered; the list is built even when the hero cannot pay.
		var silverTable = new List<InventionTableElement>();

		foreach(InventionTableElement itemElement in itemLists[2])
		{
			silverTable.Add(itemElement);
		}

		foreach(InventionTableElement itemElement in itemLists[3])
		{
			silverTable.Add(itemElement);
		}

		if(hero.Crystal >= silverPrice)
		{
			hero.Crystal -= silverPrice;
			Invent(silverTable);
		}
		else
		{
			IAPClicked();
		}
	}

	private void BronzeClicked()
	{
		inventLevel = "Bronze";
		crystalsBeforeSpend = hero.Crystal;

		// Bronze combines rarity buckets 1 and 2 in the same way.
		var bronzeTable = new List<InventionTableElement>();

		foreach(InventionTableElement itemElement in itemLists[0])
		{
			bronzeTable.Add(itemElement);
		}

		foreach(InventionTableElement itemElement in itemLists[1])
		{
			bronzeTable.Add(itemElement);
		}

		if(hero.Crystal >= bronzePrice)
		{
			hero.Crystal -= bronzePrice;
			Invent(bronzeTable);
		}
		else
		{
			IAPClicked();
		}
	}

	/// <summary>
	/// Reads inventedItem, so it must run after Invent has set it.
	/// </summary>
	private void StartBurstAnimation()
	{
		// For an item already in the data log, UIFXHandler flies its sprite from fusionTarget to
		// target, and target falls back to the survival kit object found by path. Otherwise the
		// window reopens after one second.
		if(DataLogManager.ItemDiscovered(inventedItem.itemData.refID))
		{
			if (target == null)
				target = GameObject.Find("Map(Clone)/Tile(Clone)/Survival Kit Access(Clone)");
			GameObject.Find("UIFXHandler").GetComponent<UIFXHandler>().CollectMetaItemFromScreenPos(this.gameObject, true, inventedItem.itemData.spriteName, fusionTarget, target, inventedItem.itemData.refID);
		}
		else
		{
			isAnimating = false;
			StartCoroutine("enableInventorWindow", 1f);
		}

		// Weapons and armor become the selected item only when the hero's slot is empty, meaning
		// its amount is 0. Every other type leaves the flag false, so the hero-save branch runs.
		bool noSlotToSetAsActive = false;
		switch (inventedItem.itemData.itemType)
		{
		case ItemType.Weapon:
			if(hero.weapon.amount == 0)
			{
				hero.SelectedItem = inventedItem;
			}
			else
			{
				noSlotToSetAsActive = true;
			}
			break;
		case ItemType.Armor:
			if(hero.armor.amount == 0)
			{
				hero.SelectedItem = inventedItem;
			}
			else
			{
				noSlotToSetAsActive = true;
			}
			break;
		}
		
		if(noSlotToSetAsActive)
		{
			// A stackable item whose refID is already stored adds its amount to that entry;
			// anything else is inserted at the front of the meta inventory before it is saved.
			if(metaGameData.metaInventory.Find(it => it.itemData.refID == inventedItem.itemData.refID) != null && inventedItem.itemData.canBeStacked)
			{
				ItemInstance targetItem = metaGameData.metaInventory.Find(it => inventedItem.itemData.refID == it.itemData.refID);
				targetItem.amount += inventedItem.amount;
			}
			else
			{
				metaGameData.metaInventory.Insert(0, inventedItem);
			}
			
			metaGameData.SaveMetaInventory();
		}
		else
		{
			sceneLoader.SaveHero(HeroInstance.heroSaveFileName);
		}

		sceneLoader.SaveDataLog(DataLogManager.SaveFileName);
		
		// Potions and pets are both recorded through DiscoverConsumable.
		switch (inventedItem.itemData.itemType)
		{
		case ItemType.Weapon:
			DataLogManager.DiscoverWeapon(inventedItem.itemData.refID);
			break;
		case ItemType.Armor:
			DataLogManager.DiscoverArmor(inventedItem.itemData.refID);
			break;
		case ItemType.Potion:
			DataLogManager.DiscoverConsumable(inventedItem.itemData.refID);
			break;
		case ItemType.Gun:
			DataLogManager.DiscoverGun(inventedItem.itemData.refID);
			break;
		case ItemType.Pet:
			DataLogManager.DiscoverConsumable(inventedItem.itemData.refID);
			break;
		}
	}

	/// <summary>
	/// Clears the turn lock and isAnimating, then reopens the window after a quarter second.
	/// </summary>
	private void OnFXFinished (int itemIndex)
	{
		hero.turnHandler.lockTurn = false;
		isAnimating = false;
		StartCoroutine("enableInventorWindow", 0.25f); 
	}

	/// <summary>
	/// Started by name, so the delay arrives as the object argument of StartCoroutine. It also
	/// clears the turn lock again after showing the window.
	/// </summary>
	private IEnumerator enableInventorWindow(float duration)
	{
		yield return new WaitForSeconds(duration);
	
		inventorWindow.SetActive(true);
		hero.turnHandler.lockTurn = false;
	}

	private float GetNewItemChance ()
	{
		int foundCount = foundItemsList.Count;
		int maxNumberOfItems = foundCount + notFoundItemsList.Count;
		// Example: with 4 found and 6 not found, the total is 10 and the distributor is clamp(8,
		// 1, 3) = 3. With crystalAmount 10 that gives 0.6 × 10 / 3 × 100 = 200, which clamps to
		// 99.9.
		int distributor = Mathf.Clamp( Mathf.RoundToInt(foundCount * 2f), 1, foundItemsList.Count - 1 );
		float notFoundFraction = (maxNumberOfItems - foundCount) / (float)maxNumberOfItems;
		// Example: with 20 found and 1 not found, the distributor is 19 and the fraction is 1/21,
		// giving about 2.5 percent.
		float percent = Mathf.Clamp (notFoundFraction * crystalAmount / distributor * 100, 0.1f, 99.9f);
		return percent;
	}

	private ItemInstance GetItem()
	{
		ItemInstance item;
		float newItemChance = GetNewItemChance ();
		// A roll at or above the chance takes an already-found item. A lower roll takes a
		// not-found item and moves it into the found list, so later chances shrink.
		if (newItemChance != 0 && UnityEngine.Random.Range(0f, 100f) >= newItemChance)
		{
			item = foundItemsList[UnityEngine.Random.Range (0, foundItemsList.Count - 1)].item;
		}
		else
		{
			InventionTableElement element = notFoundItemsList[UnityEngine.Random.Range (0, notFoundItemsList.Count - 1)];
			item = element.item;
			notFoundItemsList.Remove (element);
			foundItemsList.Add (element);
		}
		return item;
	}
	
	private void IAPClicked()
	{
		// DontRequireReceiver keeps SendMessage from logging an error when the panel has no
		// ShowIAPWindow handler.
		GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRootManager>().IAPShopPanel.SendMessage("ShowIAPWindow", "ROSA", SendMessageOptions.DontRequireReceiver);
	}

	private void CloseWindow()
	{
		hero.turnHandler.lockTurn = false;
		machineGlow.SendMessage("DeactivateMachine", SendMessageOptions.DontRequireReceiver);
		inventorWindow.SetActive(false);
		
		GameObject.FindGameObjectWithTag("CameraSetup").SendMessage("ResetCamera", new Vector3 (0f, 0f, 0f), SendMessageOptions.DontRequireReceiver);

		// Closing also switches on the teleporter and shows its tutorial message once the tutorial
		// reports the HUB steps finished.
		if(TutorialManagerLogic.instance != null)
		{
			if(TutorialManagerLogic.CheckForHUBFinished())
			{
				GameObject.FindGameObjectWithTag("Teleporter").GetComponent<TeleportLogic>().SetActive(true);
				TutorialManagerLogic.ShowTutorialMessage("HUBLevel_TeleporterOn");
			}
		}
	}

	private void ShowInventorWindow()
	{
		// The camera is retargeted only when opening from a closed state, while the machine is
		// activated and the window shown on every call.
		if(!inventorWindow.activeSelf)
		{
			Vector3 realPos = GameObject.FindGameObjectWithTag("Map").GetComponent<MapRenderer>().ConvertToRealPosition(hero.destination);
			GameObject.FindGameObjectWithTag("CameraSetup").SendMessage("SetNewTarget", new Vector4 (15f, 280f, 0f, 0.5f), SendMessageOptions.DontRequireReceiver);
		}

		machineGlow.SendMessage("ActivateMachine");
		inventorWindow.SetActive(true);
	}
}
