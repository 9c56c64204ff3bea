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

		int randomDraw = ((int)Random.Range(1,totalWeight+1));
		
		
		List<ItemInstance> tempList = new List<ItemInstance>();

		foreach(LootTableElement e in elements)
		{
			randomDraw-=e.weight;
			
			if(randomDraw <= 0)
			{
				tempList.AddRange(e.items);
				
				//Now go through lootTables
				
				foreach(LootTable t in e.lootTables)
				{
					
					if(t != null)
					{
						tempList.AddRange(t.GetItems());
						
					}
					
				}
				
				//---GEKKO ADDITION
				
				if(SceneLoader.gekkoEventOn!="no"){
					for(int j=0;j<e.items.Count;j++)
					{
                       
						if(tempList[j].itemData.refID == "item_scrap_small")
						{
							Debug.Log("REPLACE "+tempList[j].itemData.refID);
							if(UnityEngine.Random.Range(0,100)>49)
							{
								tempList[j]=(ItemInstance)(GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().gekkoCurrencyItem);
							}
							
						}else if(tempList[j].itemData.refID == "item_scrap_tiny")
						{
							if(UnityEngine.Random.Range(0,100)>89){
								tempList[j]=(ItemInstance)(GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().gekkoCurrencyItem);
								
							}
						}
					}
				}
				// Each item handed out is one of its own, not the table's
				for(int j=0;j<tempList.Count;j++)
				{
					ItemInstance generated = new ItemInstance();
					generated.itemData = tempList[j].itemData;
					generated.amount = tempList[j].amount;
					generated.currentCharges = tempList[j].currentCharges;
					generated.turnsTilCharge = tempList[j].turnsTilCharge;
					tempList[j] = generated;
				}
				itemsGenerated.AddRange(tempList);
				
				break;
			}
		}

		return itemsGenerated;
	}
}

[System.Serializable]
public class LootTableElement
{
	public int weight;
	
	public List<ItemInstance> items;
	public List<LootTable> lootTables;

}
