using UnityEngine;
using Xunit;

// The ability button by the equipped weapon's or armor's slot (UIEquipmentAbility): a turn that spends a charge, greyed with the turns left
public class AbilityTests
{
	const string Handler = ItemPlay.Inv + "UIItemHandler/";
	static HeroInstance Hero { get { return ItemPlay.Hero; } }

	static GamePlayer Equip(string refID)
	{
		GamePlayer p = ItemPlay.Start("levelscene");
		ItemPlay.Give(refID);
		ItemPlay.Send(p, Handler + "Grid/Inventory Item 0");
		ItemPlay.Send(p, ItemPlay.Inv + "Item Info Window/UseButton");
		p.Execute("wait");
		return p;
	}

	[Fact]
	public void TheArmorAbilitySpendsItsChargeAndTheButtonGreysUntilItRecharges()
	{
		GamePlayer p = Equip("item_blink_cloak");
		string button = Handler + "Armor Slot/Ability";
		Assert.True(GameObject.Find(button).collider.enabled);

		ItemPlay.Send(p, button);
		p.Execute("wait 2");
		Assert.Equal(0, Hero.armor.currentCharges);
		Assert.Contains(Hero.buffs, b => b.buffData.refID == "buff_cloaked");
		Assert.False(GameObject.Find(button).collider.enabled);
		Assert.Equal("AbilityButtonDisabled", GameObject.Find(button + "/BackgroundSprite").GetComponent<UISprite>().spriteName);
		Assert.Equal("15", ItemPlay.Text(button + "/Label"));

		Hero.MaxHealth = Hero.Health = 999;    // the level's enemies may come meanwhile
		for (int turn = 0; turn < 15; turn++)
		{
			ItemPlay.Tap(p, Hero.gameObject);   // a turn in place
			p.Execute("wait 1");
		}
		Assert.Equal(1, Hero.armor.currentCharges);
		Assert.True(GameObject.Find(button).collider.enabled);
		Assert.False(GameObject.Find(button + "/Label").GetComponent<UILabel>().enabled);
	}

	[Fact]
	public void AWeaponAbilityGoesOnTheTileTappedNextAndAnItemWithoutChargesHasNoButton()
	{
		GamePlayer p = Equip("item_flame_blade");
		ItemPlay.Send(p, Handler + "Weapon Slot/Ability");
		Assert.Same(Hero.weapon, Hero.SelectedItem);
		MapInstance map = GameObject.FindGameObjectWithTag("Map").GetComponent<MapInstance>();
		TileInstance tile = map.GetNeighbouringEmptyTiles(Hero.GetComponent<LocatableObject>().location, 1)[0];
		string pre = "lock " + Hero.turnHandler.lockTurn + " proc " + Hero.turnHandler.turnStillProcessing + " cover " + UIRootManager.CoverUIOpen + " sel " + (Hero.SelectedItem != null) + " valid " + Hero.weapon.itemData.IsValidTarget(tile.gameObject, true) + " msg " + (GameObject.Find(ItemPlay.Cam + "Incoming Messages/Message Window") != null);
		string o2 = Play.Log(() => System.Console.WriteLine(ItemPlay.Tap(p, tile.gameObject)));
		pre += " after tap: sel " + (Hero.SelectedItem != null) + " act " + Hero.actionType + " lock " + Hero.turnHandler.lockTurn;
		o2 += p.Execute("wait 2");
		System.IO.File.AppendAllText("/tmp/ab4.log", pre + " hero " + Hero.GetComponent<LocatableObject>().location + " tile " + tile.coordinates + " charges " + Hero.weapon.currentCharges + "\n" + o2 + "\n====\n");
		Assert.Equal(1, Hero.weapon.currentCharges);
		Assert.NotNull(tile.groundEffect);
		Assert.True(GameObject.Find(Handler + "Weapon Slot/Ability").collider.enabled);

		ItemPlay.Give("item_wrench");
		ItemPlay.Send(p, Handler + "Grid/Inventory Item 0");
		ItemPlay.Send(p, ItemPlay.Inv + "Item Info Window/UseButton");
		Assert.Null(GameObject.Find(Handler + "Weapon Slot/Ability"));
	}
}
