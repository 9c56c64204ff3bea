/*
 * Start subscribes to billing's purchase event and, if billing is not yet connected, registers
 * every product id and loads the store. A purchase runs BuyItem, then OnProductPurchased (records
 * the paid purchase and plays the card animation), then OnFXFinished, then ProcessPurchase, which
 * grants the product and saves. purchasingItem acts as a single in-flight lock that blocks new
 * purchases and closing the window. Owned permanent products are shared through the static
 * purchasedPermanentItems list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

// The in-app purchase shop (UIRootManager.IAPShopPanel): one IAPItemHandler card per IAPItemData, bought through
// Google Play billing. A product is granted only once billing has answered its purchase as paid.
public class IAPShopHandler : MonoBehaviour
{
	/// <summary>
	/// refIDs of non-Crystal products bought or restored; read by BuildItems, BuyItem and restore.
	/// </summary>
	public static List<string> purchasedPermanentItems = new List<string>();
	public static bool languageChanged = false;

	private const string billingKey = "YOUR_BASE64_ENCODED_PUBLIC_KEY";

	public GameObject shopWindow;
	public GameObject iapItemPrefab;
	/// <summary>
	/// One card is built for each entry, and each refID is registered with billing.
	/// </summary>
	public List<IAPItemData> iapItems = new List<IAPItemData>();
	// 0: crystals and packs, 1: clones
	public List<UIGrid> tabGrids = new List<UIGrid>();
	public GameObject crystalTarget;
	public string currency = "$";

	public GameObject messageWindow;
	public UILabel messageLabel;

	private List<IAPItemHandler> itemHandlers = new List<IAPItemHandler>();

	/// <summary>
	/// Card whose purchase is in flight; while it is set, BuyItem and CloseWindow do nothing.
	/// </summary>
	private IAPItemHandler purchasingItem;
	/// <summary>
	/// Set only by a successful billing answer whose SKU matches purchasingItem; ProcessPurchase
	/// grants nothing without it.
	/// </summary>
	private GooglePurchaseTemplate paidPurchase;
	/// <summary>
	/// Reset on each opening and set after a grant; decides the close callback when
	/// callbackOnlyAfterPurchase is set.
	/// </summary>
	private bool purchasedThisVisit;

	private GameObject callbackTarget;
	private string callbackFunction = string.Empty;
	private bool callbackOnlyAfterPurchase;

	void Start()
	{
		AndroidInAppPurchaseManager billing = AndroidInAppPurchaseManager.instance;
		billing.addEventListener(AndroidInAppPurchaseManager.ON_PRODUCT_PURCHASED, OnProductPurchased);
		// Products are registered and the store loaded only when billing is not yet connected.
		if(!billing.IsConnectd)
		{
			foreach(IAPItemData data in iapItems)
			{
				billing.addProduct(data.refID);
			}
			billing.loadStore(billingKey);
		}
	}

	void OnDestroy()
	{
		// Unsubscribes so billing events stop reaching a destroyed handler.
		AndroidInAppPurchaseManager.instance.removeEventListener(AndroidInAppPurchaseManager.ON_PRODUCT_PURCHASED, OnProductPurchased);
	}

	void ShowIAPWindow(string source)
	{
		Debug.Log("Opening IAP shop from " + source);
		shopWindow.SetActive(true);
		purchasedThisVisit = false;

		// Cards are built on the first opening only; later openings only refresh them.
		if(itemHandlers.Count == 0)
		{
			BuildItems();
		}
		UpdateItems();
		languageChanged = false;
		SelectTab(0);

		Dictionary<string, string> eventParams = new Dictionary<string, string>();
		eventParams.Add("Source", source);
		FlurryReporter.LogEvent("IAP Shop Opened", eventParams);
	}

	void BuildItems()
	{
		List<IAPItemData> sortedItems = new List<IAPItemData>(iapItems);
		if(sortedItems.Count > 0)
		{
			// Sorts a copy with the first item acting as the comparer, leaving iapItems in its own
			// order.
			sortedItems.Sort(sortedItems[0]);
		}

		foreach(IAPItemData data in sortedItems)
		{
			if(data.type == IAPItemType.StarterPack)
			{
				// For a starter pack, the "disableStarterPurchase" flag set to 1 zeroes the timer;
				// otherwise a saved remaining time is used if present, and if not, the data's own
				// timer stays.
				if(PlayerPrefs.GetInt("disableStarterPurchase") == 1)
				{
					data.timer = 0;
				}
				else if(PlayerPrefs.HasKey("starterTimerRemaining"))
				{
					data.timer = PlayerPrefs.GetInt("starterTimerRemaining");
				}
			}
			data.alreadyPurchased = purchasedPermanentItems.Contains(data.refID);

			// Costume cards go to grid 1; every other type goes to grid 0.
			UIGrid grid = tabGrids[data.type == IAPItemType.Costume ? 1 : 0];
			GameObject card = Instantiate(iapItemPrefab) as GameObject;
			card.transform.parent = grid.transform;
			card.transform.localPosition = Vector3.zero;
			card.transform.localScale = Vector3.one;

			IAPItemHandler itemHandler = card.GetComponent<IAPItemHandler>();
			itemHandler.Init(data, gameObject, currency, crystalTarget);
			itemHandlers.Add(itemHandler);
		}

		// Grids are laid out once, after all cards are added.
		foreach(UIGrid grid in tabGrids)
		{
			grid.Reposition();
		}
	}

	// Texts in the current language, sold-out cards.
	void UpdateItems()
	{
		foreach(IAPItemHandler itemHandler in itemHandlers)
		{
			itemHandler.UpdateItem();
		}
	}

	public void SelectTab(int tabIndex)
	{
		for(int i = 0; i < tabGrids.Count; i++)
		{
			tabGrids[i].gameObject.SetActive(i == tabIndex);
		}
	}

	// Sent to target when the shop closes (only after a purchase if onlyAfterPurchase).
	public void SetCallback(GameObject target, string functionName, bool onlyAfterPurchase)
	{
		callbackTarget = target;
		callbackFunction = functionName;
		callbackOnlyAfterPurchase = onlyAfterPurchase;
	}

	void CloseWindow()
	{
		// Closing is refused while a purchase is in flight.
		if(purchasingItem != null)
		{
			return;
		}
		shopWindow.SetActive(false);

		GameObject target = callbackTarget;
		// The target is cleared before sending, so the callback fires at most once per
		// SetCallback, even when it is skipped because nothing was bought.
		callbackTarget = null;
		if(target != null && (!callbackOnlyAfterPurchase || purchasedThisVisit))
		{
			target.SendMessage(callbackFunction, SendMessageOptions.DontRequireReceiver);
		}
	}

	void BuyItem(string refID)
	{
		// One purchase runs at a time, and permanent products already owned are not bought again.
		if(purchasingItem != null || purchasedPermanentItems.Contains(refID))
		{
			return;
		}
		purchasingItem = itemHandlers.Find(delegate(IAPItemHandler item) { return item.data.refID == refID; });
		// If no card has this refID, Find returned null, so the lock stays released.
		if(purchasingItem == null)
		{
			return;
		}
		paidPurchase = null;
		Debug.Log("Buying " + refID);
		AndroidInAppPurchaseManager.instance.purchase(refID);
	}

	// Billing's answer to BuyItem.
	void OnProductPurchased(CEvent e)
	{
		BillingResult result = e.data as BillingResult;
		if(purchasingItem == null)
		{
			return;
		}

		// A success with a different SKU counts as a failure: the lock is released and the failure
		// message is shown.
		if(result != null && result.isSuccess && result.purchase != null && result.purchase.SKU == purchasingItem.data.refID)
		{
			paidPurchase = result.purchase;
			// The grant waits until the card animation reports OnFXFinished.
			purchasingItem.ShowPurchaseAnim();
		}
		else
		{
			Debug.Log("Purchase of " + purchasingItem.data.refID + " not completed: " + (result != null ? result.message : "no answer"));
			purchasingItem = null;
			ShowIAPMessage("iap_purchaseFailed");
		}
	}

	// The card's purchase animation has ended.
	void OnFXFinished()
	{
		ProcessPurchase();
	}

	void ProcessPurchase()
	{
		IAPItemHandler item = purchasingItem;
		GooglePurchaseTemplate purchase = paidPurchase;
		// Both fields are cleared before checking, so the lock is released even if nothing is
		// granted and a repeat call grants nothing.
		purchasingItem = null;
		paidPurchase = null;

		if(item == null || purchase == null || purchase.SKU != item.data.refID)
		{
			Debug.LogWarning("No paid purchase to process");
			return;
		}

		IAPItemData data = item.data;
		HeroInstance hero = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>();
		hero.Crystal += data.crystalAmount;
		hero.Scrap += data.scrapAmount;
		if(data.type == IAPItemType.CrystalDoubler)
		{
			// The multiplier is set to a fixed 2, so buying again does not compound it.
			hero.crystalStandardMultiplier = 2f;
		}

		if(data.items.Count > 0)
		{
			MetaGameData metaGameData = GameObject.FindGameObjectWithTag("MetaGameData").GetComponent<MetaGameData>();
			foreach(ItemInstance reward in data.items)
			{
				ItemInstance stored = metaGameData.metaInventory.Find(delegate(ItemInstance it) { return it.itemData.refID == reward.itemData.refID; });
				// A stackable reward adds to a stored entry with the same refID (stored 3 plus
				// reward 2 gives 5); otherwise a new entry is inserted at the front.
				if(stored != null && reward.itemData.canBeStacked)
				{
					stored.amount += reward.amount;
				}
				else
				{
					ItemInstance newItem = new ItemInstance();
					newItem.itemData = reward.itemData;
					newItem.amount = reward.amount;
					metaGameData.metaInventory.Insert(0, newItem);
				}
			}
			metaGameData.SaveMetaInventory();
		}

		if(data.type == IAPItemType.Crystal)
		{
			// Crystals are consumed with billing so they can be bought again; other types are
			// recorded as owned instead.
			AndroidInAppPurchaseManager.instance.consume(data.refID);
		}
		else
		{
			purchasedPermanentItems.Add(data.refID);
			data.alreadyPurchased = true;
		}
		purchasedThisVisit = true;

		// The hero is saved and global data saved before the cards are refreshed to show owned
		// products.
		hero.OnHeroChanged();
		SceneLoader sceneLoader = GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>();
		sceneLoader.SaveHero(HeroInstance.heroSaveFileName);
		sceneLoader.SaveGlobalData();
		UpdateItems();

		Dictionary<string, string> eventParams = new Dictionary<string, string>();
		eventParams.Add("Item RefID", data.refID);
		eventParams.Add("Price", data.price);
		FlurryReporter.LogEvent("IAP Purchase Completed", eventParams);

		double price;
		// The price is parsed with invariant culture, so "4.99" reads as 4.99 on any device; if
		// parsing fails, price is 0.
		double.TryParse(data.price, NumberStyles.Float, CultureInfo.InvariantCulture, out price);
		MATItem matItem = new MATItem();
		matItem.name = data.refID;
		matItem.quantity = 1;
		matItem.unitPrice = price;
		matItem.revenue = price;
		// Reported as one unit in USD, keyed by the paid purchase's orderId.
		MATInitializer.MeasureActionWithEventItems("purchase", new MATItem[] { matItem }, 1, purchase.orderId, price, "USD", 0, string.Empty, string.Empty);
	}

	// Restore: the permanent products that billing says are owned.
	void GetAllSavedTransactions()
	{
		AndroidInventory inventory = AndroidInAppPurchaseManager.instance.inventory;
		GameObject heroObject = GameObject.FindGameObjectWithTag("Hero");

		foreach(IAPItemData data in iapItems)
		{
			// Skips Crystal products, products billing does not report as owned, and products
			// already recorded, so repeated restores add nothing twice.
			if(data.type == IAPItemType.Crystal || !inventory.IsProductPurchased(data.refID) || purchasedPermanentItems.Contains(data.refID))
			{
				continue;
			}
			Debug.Log("Restored " + data.refID);
			purchasedPermanentItems.Add(data.refID);
			data.alreadyPurchased = true;
			// The doubler is applied only if a hero object exists in the scene.
			if(data.type == IAPItemType.CrystalDoubler && heroObject != null)
			{
				heroObject.GetComponent<HeroInstance>().crystalStandardMultiplier = 2f;
			}
		}

		UpdateItems();
		GameObject sceneLoader = GameObject.FindGameObjectWithTag("SceneLoader");
		if(sceneLoader != null)
		{
			// Saving goes by message and only when a SceneLoader is present.
			sceneLoader.SendMessage("SaveGlobalData", SendMessageOptions.DontRequireReceiver);
		}
	}

	void ShowIAPMessage(string key)
	{
		// The key is looked up in the current language.
		messageLabel.text = Localization.instance.Get(key);
		messageWindow.SetActive(true);
	}

	void CloseMessage()
	{
		messageWindow.SetActive(false);
	}
}
