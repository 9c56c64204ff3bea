// Stand-in for the Android Native plugin's Google Play billing: there is no store, so nothing is owned and every purchase answers not paid (user canceled); only a test's own call to TestMarkPurchased makes an item owned, and then buying it answers paid.
using System.Collections.Generic;
using UnityEngine;

public class BillingResponseCodes
{
	public const int BILLING_RESPONSE_RESULT_OK = 0;
	public const int BILLING_RESPONSE_RESULT_USER_CANCELED = 1;
	public const int BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED = 8;
}

// The data of the billing events.
public class BillingResult
{
	public int response;
	public string message;
	public GooglePurchaseTemplate purchase;

	public BillingResult(int response, string message, GooglePurchaseTemplate purchase)
	{
		this.response = response;
		this.message = message;
		this.purchase = purchase;
	}

	public bool isSuccess
	{
		get { return response == BillingResponseCodes.BILLING_RESPONSE_RESULT_OK; }
	}

	public bool isFailure
	{
		get { return !isSuccess; }
	}
}

public class GooglePurchaseTemplate
{
	public string SKU;
	public string orderId;
	public string developerPayload;
}

public class GoogleProductTemplate
{
	public string SKU;
	public string title;
	public string price;
}

public class AndroidInventory
{
	public List<GooglePurchaseTemplate> purchases = new List<GooglePurchaseTemplate>();
	public List<GoogleProductTemplate> products = new List<GoogleProductTemplate>();

	public bool IsProductPurchased(string SKU)
	{
		return GetPurchaseDetails(SKU) != null;
	}

	public GooglePurchaseTemplate GetPurchaseDetails(string SKU)
	{
		return purchases.Find(p => p.SKU == SKU);
	}

	public GoogleProductTemplate GetProductDetails(string SKU)
	{
		return products.Find(p => p.SKU == SKU);
	}
}

public class AndroidInAppPurchaseManager : Singletone<AndroidInAppPurchaseManager>
{
	public const string ON_PRODUCT_PURCHASED = "on_product_purchased";
	public const string ON_PRODUCT_CONSUMED = "on_product_consumed";
	public const string ON_BILLING_SETUP_FINISHED = "on_billing_setup_finished";
	public const string ON_RETRIEVE_PRODUC_FINISHED = "on_retrieve_produc_finished";

	readonly AndroidInventory _inventory = new AndroidInventory();
	readonly List<string> skus = new List<string>();
	public bool IsConnectd;
	public bool IsInventoryLoaded;

	public AndroidInventory inventory
	{
		get { return _inventory; }
	}

	public AndroidInventory Inventory
	{
		get { return _inventory; }
	}

	public void addProduct(string SKU)
	{
		if (!skus.Contains(SKU))
			skus.Add(SKU);
	}

	// Connects to the local store, then lists the added products (no prices are known offline).
	public void loadStore(string base64EncodedPublicKey = null)
	{
		IsConnectd = true;
		Debug.Log("Billing: store loaded (local, nothing to buy)");
		dispatch(ON_BILLING_SETUP_FINISHED, new BillingResult(BillingResponseCodes.BILLING_RESPONSE_RESULT_OK, "Setup successful.", null));
		foreach (string sku in skus)
			if (_inventory.GetProductDetails(sku) == null)
				_inventory.products.Add(new GoogleProductTemplate { SKU = sku, title = sku, price = "N/A" });
		IsInventoryLoaded = true;
		dispatch(ON_RETRIEVE_PRODUC_FINISHED, new BillingResult(BillingResponseCodes.BILLING_RESPONSE_RESULT_OK, "Inventory refresh done.", null));
	}

	public void purchase(string SKU, string developerPayload = "")
	{
		GooglePurchaseTemplate owned = _inventory.GetPurchaseDetails(SKU);
		BillingResult result = owned != null
			? new BillingResult(BillingResponseCodes.BILLING_RESPONSE_RESULT_OK, "Success", owned)
			: new BillingResult(BillingResponseCodes.BILLING_RESPONSE_RESULT_USER_CANCELED, "User canceled.", null);
		Debug.Log("Billing: purchase " + SKU + (result.isSuccess ? ": paid (marked by a test)" : ": not paid"));
		dispatch(ON_PRODUCT_PURCHASED, result);
	}

	public void consume(string SKU)
	{
		GooglePurchaseTemplate owned = _inventory.GetPurchaseDetails(SKU);
		BillingResult result;
		if (owned != null)
		{
			_inventory.purchases.Remove(owned);
			result = new BillingResult(BillingResponseCodes.BILLING_RESPONSE_RESULT_OK, "Success", owned);
		}
		else
			result = new BillingResult(BillingResponseCodes.BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED, "Item not owned.", null);
		Debug.Log("Billing: consume " + SKU + (result.isSuccess ? ": consumed" : ": not owned"));
		dispatch(ON_PRODUCT_CONSUMED, result);
	}

	// For tests only: makes the item owned, so that buying it answers paid. Nothing in the game calls it, and being
	// static it is out of reach of SendMessage and so of every player command.
	public static void TestMarkPurchased(string SKU)
	{
		if (!instance._inventory.IsProductPurchased(SKU))
			instance._inventory.purchases.Add(new GooglePurchaseTemplate { SKU = SKU, orderId = "test." + SKU, developerPayload = "" });
	}
}

// The plugin's example billing script, which the game's cheat menu calls.
public class GPaymnetManagerExample
{
	public static void consume(string SKU)
	{
		AndroidInAppPurchaseManager.instance.consume(SKU);
	}
}
