/*
 * Wraps an ItemData in a new ItemInstance with a weight, calling Init on the data and copying its
 * itemName.
 */
using UnityEngine;
using System;

[Serializable]
public class InventionTableElement {

	public string			name;
	public int				weight;
	public ItemInstance		item;
	
	public InventionTableElement (ItemData itemData, int weight) {
		item = new ItemInstance();
		item.itemData = itemData;
		item.itemData.Init();
		this.weight = weight;
		name = item.itemData.itemName;
	}

}
