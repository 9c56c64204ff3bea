using UnityEngine;
using Xunit;
public class ItemsScratch
{
	[Fact]
	public void LoadAllItems()
	{
		var p = Play.Start("nothing");
		var all = Resources.LoadAll("Items", typeof(ItemData));
		foreach (ItemData d in all) System.Console.WriteLine(d.refID + " " + d.itemType + " " + d.GetType().Name + " fx=" + d.effects.Count);
		Assert.Equal(18, all.Length);
		var lt = (LootTable)Resources.Load("Items/Loot Tables/Gear Loot", typeof(ScriptableObject));
		Assert.Equal(4, lt.elements.Count);
		Assert.Single(lt.elements[3].lootTables);
	}
}
