/*
 * Tracks one held item: its stack count and a turn-based recharge cycle, where UpdateByTurn
 * refills the charges that UseItemAbility-style callers spend. CheckIfItemUsable decides by item
 * type whether it can be used now. SerializeToString writes the item's fields as a flat "{key :
 * value, ...}" text, and DeserializeFromString rebuilds it through JSONHelper and ResourceCache.
 * The field order and the ", " separators must stay in step with JSONHelper's parser.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class ItemInstance
{
    public ItemData itemData;
    public int amount = 1;
    public int turnsTilCharge;
    public int currentCharges;
    [HideInInspector]
    public bool init;

    /// <summary>
    /// Counts down turnsTilCharge only while the charges are empty, and refills them to maxCharges
    /// when the count reaches zero. For example, with turnsBetweenCharges = 2 and no charges, the
    /// first call sets 3 and drops it to 2, the second call drops it to 1, and the third call
    /// reaches 0 and refills. If maxCharges is 0, the count stays at 0 and nothing is refilled.
    /// </summary>
    public void UpdateByTurn()
    {
        // Lazy first-turn setup; deserialized items come back with init already true, so their
        // saved countdown is not reset.
        if(!init)
        {
            turnsTilCharge = this.itemData.turnsBetweenCharges + 1;
            init = true;
        }

        if (currentCharges > 0 && currentCharges != -1)
        {
            //Charges are already filled, no need to do anything
            return;
        }

        //Charges are not filled. 
        if (turnsTilCharge > 0)
        {
            turnsTilCharge--;
        }

        if (turnsTilCharge == 0 && currentCharges < this.itemData.maxCharges)
        {
            //This item is about to recharge, apply all effects to it here
            currentCharges = this.itemData.maxCharges;
            turnsTilCharge = itemData.turnsBetweenCharges + 1;
        }
    }

    /**
     *  Checks if the item has uses left. This returns true if:
     *  
     *  1. This item has infinite charges and uses
     *  2. This item still has charges/uses left
     **/
    public bool CheckIfItemUsable()
    {
        // Potions and throwables fail when a consumable stack is empty or when they use charges
        // and have none. A gun with charges returns true only while currentCharges > 0. Weapons,
        // armor, key items and pets pass, and any other type returns false.
        switch (itemData.itemType)
        {
            case ItemType.Potion:
            case ItemType.Throwable:
                if (itemData.isConsumable && amount <= 0)
                {
                    return false;
                }

                if (itemData.maxCharges > 0 && currentCharges <= 0)
                {
                    return false;
                }
                break;
            case ItemType.Weapon:
                break;
            case ItemType.Armor:
                break;
            case ItemType.Gun:
                if(itemData.maxCharges > 0)
                {
                    if (currentCharges > 0)
                        return true;
                    else
                        return false;
                }
                break;
            case ItemType.KeyItem:
                break;
            case ItemType.Pet:
                break;
            default:
                return false;
        }
        return true;
    }

    #region save/load
    public string SerializeToString()
    {
        // The output looks like "{itemData : sword01, amount : 1, turnsTilCharge : 3,
        // currentCharges : 0}". The ", " after each pair is what JSONHelper skips with its +2
        // step.
        string itemSerialized = "{";

        itemSerialized = itemSerialized + "itemData : " + itemData.refID + ", ";
        itemSerialized = itemSerialized + "amount : " + amount.ToString() + ", ";
        itemSerialized = itemSerialized + "turnsTilCharge : " + turnsTilCharge.ToString() + ", ";
        itemSerialized = itemSerialized + "currentCharges : " + currentCharges.ToString();
        
        itemSerialized += "}";
        
        return itemSerialized;
    }

    public static ItemInstance DeserializeFromString(string serializedItem)
    {
        ItemInstance item = new ItemInstance();

        Dictionary<string, string> serializedItemDict = JSONHelper.ConvertStringToDict(serializedItem);
        // Each dictionary lookup throws KeyNotFoundException if the saved text lacks that key, and
        // Convert.ToInt32 throws on non-numeric text.
        item.itemData = ResourceCache.GetItemData(serializedItemDict["itemData"]);
        item.amount = System.Convert.ToInt32(serializedItemDict["amount"]);
        item.turnsTilCharge = System.Convert.ToInt32(serializedItemDict["turnsTilCharge"]);
        item.currentCharges = System.Convert.ToInt32(serializedItemDict["currentCharges"]);
        // Marks the item as set up, so UpdateByTurn keeps the loaded turnsTilCharge.
        item.init = true;

        if(item.itemData.isMysterious)
        {
            item.itemData.AssignSprite();
        }
        
        return item;
    }
    #endregion
}
