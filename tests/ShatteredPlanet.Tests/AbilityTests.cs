/*
 * Drives the equipment ability buttons as a player would. Equip starts a generated level, gives an
 * item, presses the first inventory slot and then the info window's use button, and waits. The
 * armor test presses the cloak's button and checks the spent charge, the cloaked buff and the
 * greyed, disabled button counting 15. It then passes 15 turns in place and checks that a charge
 * returned. The weapon test selects the blade's ability, taps a nearby tile and checks the ground
 * effect there, then equips a wrench and checks that the weapon slot's button is gone.
 */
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

		Hero.MaxHealth = 999;    // the level's enemies may come meanwhile
		Hero.Health = 999;
		// Fifteen turns match the count the label showed; after them one charge is back, the
		// button takes clicks again and its counter label is hidden.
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
		// Crumble tiles are skipped; if no other empty tile lies within 4, Find gives null and the
		// tap on tile.gameObject fails.
		TileInstance tile = map.GetNeighbouringEmptyTiles(Hero.GetComponent<LocatableObject>().location, 4).Find(t => !t.terrainData.isCrumbleTile);
		ItemPlay.Tap(p, tile.gameObject);
		p.Execute("wait 2");
		Assert.Equal(1, Hero.weapon.currentCharges);
		Assert.NotNull(tile.groundEffect);
		Assert.True(GameObject.Find(Handler + "Weapon Slot/Ability").collider.enabled);

		ItemPlay.Give("item_wrench");
		ItemPlay.Send(p, Handler + "Grid/Inventory Item 0");
		ItemPlay.Send(p, ItemPlay.Inv + "Item Info Window/UseButton");
		Assert.Null(GameObject.Find(Handler + "Weapon Slot/Ability"));
	}
}
