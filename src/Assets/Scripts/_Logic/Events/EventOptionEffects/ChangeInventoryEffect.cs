/*
 * Applies inventory changes to the hero found by tag and ignores target. It adjusts scrap,
 * randomly when a max is set, and crystal. It adds copies of the listed items, removes the first
 * held match for each listed ItemData, and adds the items from a loot table. Any item that finds
 * no inventory slot is dropped. The hero is then told its inventory changed.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChangeInventoryEffect : EventOptionEffect
{

    public int scrapChange;
    public int scrapChangeMax;
    public int crystalChange;
    public LootTable lootTableToAdd;
    public List<ItemInstance> itemsToAdd;
    public List<ItemData> itemsToRemove;

    public override void OnEffectApplied(GameObject target, GameObject src = null)
    {
        base.OnEffectApplied(target, src);
        HeroInstance hero = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>();
        if (scrapChangeMax > 0)
        {
            // The int overload excludes its max, hence the +1: scrapChange 2 with scrapChangeMax 5
            // adds 2 to 5 inclusive.
            hero.Scrap += Random.Range(scrapChange, scrapChangeMax + 1);
        }
        else
        {
            hero.Scrap += scrapChange;
        }
        hero.Crystal += crystalChange;
        foreach (ItemInstance item in itemsToAdd)
        {
            // A fresh copy goes into the inventory, so the effect's configured entries are never
            // handed to the hero.
            var newItemInstance = new ItemInstance();
            newItemInstance.itemData = item.itemData;
            newItemInstance.amount  = item.amount;
            newItemInstance.currentCharges = item.currentCharges;
            newItemInstance.turnsTilCharge = item.turnsTilCharge;
            int slot = hero.AddToInventory(newItemInstance, true);
            // A slot of -1 means the item did not fit, so it is dropped instead.
            if (slot == -1){
                hero.DropItem(newItemInstance);
            }
        }

        foreach (ItemData item in itemsToRemove)
        {
            // Only the first matching instance is removed, so an item listed twice removes two
            // instances.
            ItemInstance itemToRemove = hero.inventory.Find(delegate (ItemInstance heldItem) { return heldItem.itemData == item; });
            if (itemToRemove != null)
            {
                hero.inventory.Remove(itemToRemove);
            }
        }
        if (lootTableToAdd != null)
        {
            List<ItemInstance> items = lootTableToAdd.GetItems();
            foreach (ItemInstance item in items)
            {
                int slot = hero.AddToInventory(item, true);
                if (slot == -1)
                {
                    hero.DropItem(item);
                }
            }
        }

        hero.OnInventoryChanged(-1);
    }
}
