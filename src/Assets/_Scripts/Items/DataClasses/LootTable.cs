/*
 * Weighted random loot draw. GetItems picks one element with probability weight over total weight.
 * It returns that element's items plus one recursive draw from each nested table, each copied into
 * a fresh ItemInstance. While the Gekko event is on, small and tiny scrap among the element's own
 * items may be swapped for the scene's Gekko currency item.
 */
using UnityEngine;
using System.Collections.Generic;

public class LootTable : ScriptableObject 
{
	public List<LootTableElement> elements;

	public List<ItemInstance> GetItems()
	{
		List<ItemInstance> itemsGenerated = new List<ItemInstance>();
		int totalWeight = 0;
		foreach(LootTableElement e in elements)
		{
			totalWeight+=e.weight;
		}

		// Weights 3, 1, 6 give a total of 10 and a draw of 1..10. A draw of 4 becomes 1 after the
		// first element and 0 after the second, so the second is chosen. With no elements or a
		// zero total, no element is chosen and the list is empty.
		int randomDraw = Random.Range(1,totalWeight+1);
		
		
		List<ItemInstance> drawnItems = new List<ItemInstance>();

		foreach(LootTableElement e in elements)
		{
			randomDraw-=e.weight;
			
			if(randomDraw <= 0)
			{
				drawnItems.AddRange(e.items);
				
				//Now go through lootTables
				
				foreach(LootTable t in e.lootTables)
				{
					
					if(t != null)
					{
						drawnItems.AddRange(t.GetItems());
						
					}
					
				}
				
				//---GEKKO ADDITION
				
				if(SceneLoader.gekkoEventOn!="no"){
					// Only the first e.items.Count entries, the element's own items, are checked;
					// items from nested tables are never replaced. Values above 49 out of 0..99
					// give a 50% swap for small scrap, and above 89 a 10% swap for tiny scrap.
					for(int j=0;j<e.items.Count;j++)
					{
                       
						if(drawnItems[j].itemData.refID == "item_scrap_small")
						{
							Debug.Log("REPLACE "+drawnItems[j].itemData.refID);
							if(UnityEngine.Random.Range(0,100)>49)
							{
								drawnItems[j]=GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().gekkoCurrencyItem;
							}
							
						}else if(drawnItems[j].itemData.refID == "item_scrap_tiny")
						{
							if(UnityEngine.Random.Range(0,100)>89){
								drawnItems[j]=GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().gekkoCurrencyItem;
								
							}
						}
					}
				}
				// Each item handed out is one of its own, not the table's
				for(int j=0;j<drawnItems.Count;j++)
				{
					// Only data, amount, charges and turnsTilCharge are copied; any other
					// ItemInstance fields start at their defaults. The swapped-in Gekko item is
					// copied as well.
					ItemInstance generated = new ItemInstance();
					generated.itemData = drawnItems[j].itemData;
					generated.amount = drawnItems[j].amount;
					generated.currentCharges = drawnItems[j].currentCharges;
					generated.turnsTilCharge = drawnItems[j].turnsTilCharge;
					drawnItems[j] = generated;
				}
				itemsGenerated.AddRange(drawnItems);
				
				// Only one element is drawn per call.
				break;
			}
		}

		return itemsGenerated;
	}
}

[System.Serializable]
public class LootTableElement
{
	/// <summary>
	/// Relative weight: an element's chance is its weight over the sum of all weights.
	/// </summary>
	public int weight;
	
	public List<ItemInstance> items;
	public List<LootTable> lootTables;

}
