/*
 * Opens a loot container when a hero-tagged source triggers it. Each rolled item goes into the
 * target hero's inventory, and items that find no slot are dropped.
 */
using UnityEngine;
using System.Collections.Generic;

public class Container : Effect
{
	public LootTable lootTable;

	public override void OnEffectApplied(GameObject target, GameObject src)
	{
		base.OnEffectApplied(target, src);
		if(src.tag == "Hero")
		{
			HeroInstance hero = target.GetComponent<HeroInstance>();

			List<ItemInstance> loot = lootTable.GetItems();
			foreach(ItemInstance item in loot)
			{
				int targetSlot = hero.AddToInventory(item, true);
				// A return of -1 means no inventory slot was found for the item.
				if(targetSlot != -1)
				{
					GameObject.Find("UIFXHandler").GetComponent<UIFXHandler>().CollectItemFromWorldPos(targetSlot,false, hero.transform.position);
				}
				else
				{
					hero.DropItem(item);
				}
			}
		}
	}
}
