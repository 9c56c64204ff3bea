/*
 * Builds the IAP shop panel and one offer card by hand, wiring each field that IAPShopHandler and
 * IAPItemHandler read, then walks a purchase through the shop's messages without loading a scene.
 * Engine.Reset and Play.FreshProcess run first, so static state such as purchasedPermanentItems
 * does not carry over from other tests. The closing asserts check the places a grant could show:
 * the permanent purchase list, the item's flag, the hero's crystals and multiplier, and the
 * billing inventory.
 */
using UnityEngine;
using Xunit;

// The purchase check: billing answers every purchase as not paid, so buying in the IAP shop grants nothing.
public class IAPPurchaseTests
{
	/// <summary>
	/// Creates a named child under parent and returns the component added to it, so the hierarchy
	/// matches the paths the handlers expect.
	/// </summary>
	static T Child<T>(GameObject parent, string name) where T : Component
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child.AddComponent<T>();
	}

	/// <summary>
	/// The same without a component, for fields that hold a plain GameObject.
	/// </summary>
	static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}

	[Fact]
	public void BuyingGrantsNothingWhileBillingAnswersNotPaid()
	{
		Engine.Reset();
		Play.FreshProcess();

		// A crystal doubler worth 100 crystals; its refID is what the billing inventory is asked
		// about at the end.
		IAPItemData doubler = new IAPItemData();
		doubler.name = "iap_crystaldoubler";
		doubler.refID = "crystal_doubler";
		doubler.price = "2.99";
		doubler.ribbonDesc = string.Empty;
		doubler.type = IAPItemType.CrystalDoubler;
		doubler.crystalAmount = 100;

		// The offer card prefab
		GameObject card = new GameObject("IAP Item");
		IAPItemHandler cardHandler = card.AddComponent<IAPItemHandler>();
		cardHandler.data = doubler;
		cardHandler.titleLabel = Child<UILabel>(card, "Title");
		cardHandler.priceLabel = Child<UILabel>(card, "Price");
		cardHandler.descLabel = Child<UILabel>(card, "Description");
		cardHandler.timerLabel = Child<UILabel>(card, "Timer");
		cardHandler.itemSprite = Child<UISprite>(card, "Icon");
		cardHandler.separatorSprite = Child<UISprite>(card, "Separator");
		cardHandler.backgroundSprite = Child<UISprite>(card, "Background");
		cardHandler.ribbonObject = Child(card, "Ribbon");
		cardHandler.buyButton = Child(card, "Buy Button");
		cardHandler.soldOutParent = Child(card, "Sold Out");

		// The shop panel as the UI Root prefab holds it
		GameObject panel = new GameObject("IAP Shop Panel");
		IAPShopHandler shop = panel.AddComponent<IAPShopHandler>();
		shop.shopWindow = Child(panel, "Shop Window");
		shop.tabGrids.Add(Child<UIGrid>(shop.shopWindow, "Crystals Grid"));
		shop.tabGrids.Add(Child<UIGrid>(shop.shopWindow, "Clones Grid"));
		shop.messageWindow = Child(panel, "Message Window");
		shop.messageLabel = Child<UILabel>(shop.messageWindow, "Label");
		shop.messageWindow.SetActive(false);
		// The card object is given to the shop as the prefab it copies into its tab grids.
		shop.iapItemPrefab = card;
		shop.iapItems.Add(doubler);
		// Lets the shop run one frame of its own setup before the hero exists and the window
		// opens.
		Engine.RunFrame();

		GameObject heroObject = new GameObject("Hero");
		heroObject.tag = "Hero";
		HeroInstance hero = heroObject.AddComponent<HeroInstance>();
		// Crystals before buying, compared with the count after the purchase flow ends.
		int crystals = hero.Crystal;

		panel.SendMessage("ShowIAPWindow", "UI Button");
		// Opening the window has filled the first tab grid with a copy of the card, found here by
		// its handler component.
		IAPItemHandler offer = shop.tabGrids[0].gameObject.GetComponentInChildren<IAPItemHandler>();
		offer.OnBuyClick();
		// The end of a purchase animation, without a paid purchase
		panel.SendMessage("ProcessPurchase");
		panel.SendMessage("OnFXFinished");

		// The message window opens, yet nothing is recorded or granted: no permanent item,
		// crystals unchanged, multiplier still 1.
		Assert.True(shop.messageWindow.activeSelf);
		Assert.Empty(IAPShopHandler.purchasedPermanentItems);
		Assert.False(doubler.alreadyPurchased);
		Assert.Equal(crystals, hero.Crystal);
		Assert.Equal(1f, hero.crystalStandardMultiplier);
		Assert.False(AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased(doubler.refID));
	}
}
