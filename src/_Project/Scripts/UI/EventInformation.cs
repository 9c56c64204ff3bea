/*
 * Serializable event record holding a reference id, loot table, reward item and collectable list,
 * all set non-null by the constructor.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class EventInformation
{
    public string refID;
    public LootTable lootTable;
    public ItemInstance rewardItem;
    public List<ItemInstance> collectablList;

    public EventInformation()
    {
        refID = String.Empty;
        lootTable = new LootTable();
        rewardItem = new ItemInstance();
        collectablList = new List<ItemInstance>();
    }
}
