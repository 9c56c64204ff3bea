/*
 * Shows the meta inventory in a grid filtered by the selected tab. ShowTab swaps the tab graphics,
 * sets the localized title and calls UpdateWindow. UpdateWindow destroys the grid's children and
 * re-creates one entry per matching stack through AddItem, keeping itemList in step.
 * Inventory-change messages and ShowWindow rebuild the grid the same way, and clicked entries
 * reach SelectItem, which forwards the item to the info window.
 */
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

public class HUBSurvivalKitUIManager : MonoBehaviour
{
	public GameObject HubSurvivalKitWindow;
	public GameObject itemInfoWindow;
	public UILabel survivalKitWindowTitle;
	private HeroInstance hero;

	public List<GameObject> topTabs;
	public List<GameObject> bottomTabs;
	/// <summary>
	/// The tab index runs 0 to 5 for all items, weapons, armor, potions, guns and pets; it also
	/// picks the title.
	/// </summary>
	private int currentTab;
	public GameObject targetGrid;
	public GameObject itemPrefab;
	/// <summary>
	/// Holds only the entry most recently created by AddItem.
	/// </summary>
	private GameObject spawnedItem;
	/// <summary>
	/// Cleared together with the grid children in UpdateWindow, so RemoveHighlights reaches only
	/// live entries.
	/// </summary>
	public List<UIInventoryItem> itemList;
	private MetaGameData metaGameData;

	void Start ()
	{
		// ShowTab does not use hero, so it can run before the hero lookup.
		ShowTab(currentTab);
		hero = GameObject.FindGameObjectWithTag ("Hero").GetComponent<HeroInstance>();

		if(GameObject.FindGameObjectWithTag ("MetaGameData") != null)
		{
			metaGameData = GameObject.FindGameObjectWithTag ("MetaGameData").GetComponent<MetaGameData>();
		}

		hero.uiListeners.Add(this.gameObject);
	}

	void ShowTab (int tabNumber)
	{
		itemInfoWindow.SetActive(false);

		for(int i = 0; i< bottomTabs.Count;i++)
		{
			// The selected tab shows its top object and hides its bottom one. topTabs must be at
			// least as long as bottomTabs.
			if(i == tabNumber)
			{
				topTabs[i].SetActive(true);
				bottomTabs[i].SetActive(false);
			}
			else
			{
				bottomTabs[i].SetActive(true);
				topTabs[i].SetActive(false);
			}
		}
		
		GetComponent<UIPanel>().Refresh();
		
		currentTab = tabNumber;

		// A tab index outside 0 to 5 leaves the title unchanged.
		switch(currentTab)
		{
			case 0:
				survivalKitWindowTitle.text = Localization.instance.Get("survival_allitems");
				break;
			case 1:
				survivalKitWindowTitle.text = Localization.instance.Get("survival_weapons");
				break;
			case 2:
				survivalKitWindowTitle.text = Localization.instance.Get("survival_armors");
				break;
			case 3:
				survivalKitWindowTitle.text = Localization.instance.Get("survival_throwables");
				break;
			case 4:
				survivalKitWindowTitle.text = Localization.instance.Get("survival_guns");
				break;
			case 5:
				survivalKitWindowTitle.text = Localization.instance.Get("survival_companions");
				break;
		}

		UpdateWindow();
	}

	void ShowWindow ()
	{
		UpdateWindow ();
		HubSurvivalKitWindow.SetActive(true);
	}
	
	void UpdateWindow()
	{
		if(GameObject.FindGameObjectWithTag ("MetaGameData") == null)
		{
			return;
		}

		metaGameData = GameObject.FindGameObjectWithTag ("MetaGameData").GetComponent<MetaGameData>();

		targetGrid.GetComponent<UIGrid>().Reposition();

		// Children are collected into a list before destroying them, so the transform is not
		// modified while it is being enumerated.
		List<GameObject> children = new List<GameObject>();
		foreach(Transform child in targetGrid.transform)
		{
			children.Add(child.gameObject);
		}
		
		children.ForEach(child => NGUITools.Destroy(child));

		itemList.Clear();

		foreach(ItemInstance itemStack in metaGameData.metaInventory)
		{
			ItemType type = ItemType.None;
			switch(currentTab)
			{
				case 0:
					// Tab 0 adds every stack and leaves type as None, so the check below does not
					// add it a second time.
					AddItem(itemStack);
					break;
				case 1:
					type = ItemType.Weapon;
					break;
				case 2:
					type = ItemType.Armor;
					break;
				case 3:
					type = ItemType.Potion;
					break;
				case 4:
					type = ItemType.Gun;
					// On the gun tab, the stored gun stacks themselves are refilled; AddItem then
					// sets turnsTilCharge to 0 for every gun it shows.
					if(itemStack.itemData.itemType == type)
					{
						itemStack.currentCharges = itemStack.itemData.maxCharges;
						itemStack.turnsTilCharge = itemStack.itemData.turnsBetweenCharges;
					}
					break;
				case 5:
					type = ItemType.Pet;
					break;
			}
			
			if(type != ItemType.None && itemStack.itemData.itemType == type)
			{
				AddItem(itemStack);
			}
		}

		targetGrid.GetComponent<UIGrid>().repositionNow = true;
		targetGrid.GetComponent<UIGrid>().Reposition();

		// Springs the scroll panel back to its origin so the rebuilt list starts at the top.
		SpringPanel.Begin(targetGrid.transform.parent.gameObject, new Vector3(0, 0, 0), 100);
	}

	private void CloseWindow ()
	{
		itemInfoWindow.SetActive(false);
		HubSurvivalKitWindow.SetActive(false);

		if(TutorialManagerLogic.instance != null)
		{
			if(TutorialManagerLogic.CheckForHUBFinished())
			{
				GameObject.FindGameObjectWithTag("Teleporter").GetComponent<TeleportLogic>().SetActive(true);
				TutorialManagerLogic.ShowTutorialMessage("HUBLevel_TeleporterOn");
			}
		}
	}

	void SelectItem (ItemInstance item)
	{
		itemInfoWindow.SetActive(true);
		itemInfoWindow.SendMessage("SetSelectedMetaItem", item, SendMessageOptions.DontRequireReceiver);
	}
	
	private void RemoveHighlights()
	{
		foreach(UIInventoryItem inventoryItem in itemList)
		{
			inventoryItem.highlight.gameObject.SetActive(false);
			inventoryItem.background.color = new Color(inventoryItem.background.color.r, inventoryItem.background.color.g, inventoryItem.background.color.b, .6f);
		}
	}

	void AddItem (ItemInstance itemStack)
	{
		spawnedItem = (GameObject)Instantiate (itemPrefab, targetGrid.transform.position, Quaternion.identity);
		spawnedItem.transform.parent = targetGrid.transform;
		targetGrid.GetComponent<UIGrid>().Reposition();

		// The scale is reset to 1 after parenting the entry under the grid.
		spawnedItem.transform.localScale = new Vector3(1, 1, 1);
		UIInventoryItem itemScript = spawnedItem.GetComponent<UIInventoryItem>();

		if(itemStack.itemData.itemType == ItemType.Gun)
		{
			itemStack.turnsTilCharge = 0;
			itemStack.currentCharges = itemStack.itemData.maxCharges;
		}

		itemScript.UpdateItem(itemStack);
		itemScript.target = this.gameObject;
		itemList.Add(itemScript);
	}

	void OnHeroInventoryChanged (int itemIndex)
	{
		UpdateWindow();
	}
}
