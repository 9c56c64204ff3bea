/*
 * Each test starts its own scene with ItemPlay.Start, changes the hero or the data log directly or
 * through UI messages, then reads labels, sprites and statics back by object path.
 * DataLogManager's lists and counts and UIRootManager.CoverUIOpen are static game state, so every
 * test starts a scene before it touches them. The discovery test closes by starting the hub again
 * from Application.persistentDataPath, which shows that entry statuses are written out and read
 * back. The research-level theory sets statuses by hand across all eight entry lists and checks
 * the counts derived from them.
 */
using UnityEngine;
using Xunit;

// The data log (discoveries, their reward and banner, the window's tabs and entries, saved and read back),
// levelling up from XP, and the HUD pieces around them (buff icons, messages, start banner, minimap, stat labels).
public class DataLogTests
{
	/// <summary>
	/// Every data-log path below is built on this prefix; being a const concatenation, it needs
	/// ItemPlay.Cam to be a constant too.
	/// </summary>
	const string Log = ItemPlay.Cam + "DataLogUI/";
	/// <summary>
	/// Read on each use, so it always follows the hero of the scene started last.
	/// </summary>
	static HeroInstance Hero { get { return ItemPlay.Hero; } }

	/// <summary>
	/// Looks up the live entry in weaponsList, so a status read through it shows every change the
	/// game has made since the scene started.
	/// </summary>
	static DataLogEntry Weapon(string refID) { return DataLogManager.weaponsList.Find(e => e.refID == refID); }

	[Fact]
	public void ADiscoveryPaysCrystalsShowsItsBannerAndIsReadInTheWindowThenKept()
	{
		GamePlayer p = ItemPlay.Start("hubscene");
		int crystals = Hero.Crystal;
		// The first discovery of an entry pays 5 crystals and puts its name on the banner.
		DataLogManager.DiscoverWeapon("item_wrench");
		Assert.Equal(crystals + 5, Hero.Crystal);
		Assert.Equal("Wrench", ItemPlay.Text(Log + "New Entry Banner/Name"));
		Assert.Equal(DataLogEntry.DataEntryStatus.newlyDiscovered, Weapon("item_wrench").status);
		// A second discovery of the same entry pays nothing.
		DataLogManager.DiscoverWeapon("item_wrench");
		Assert.Equal(crystals + 5, Hero.Crystal);   // once only

		// The tab icon glows while an entry is newly discovered; opening the window switches it
		// back to the plain sprite.
		UISprite tabIcon = GameObject.Find(ItemPlay.Cam + "Data Log Panel/Data Log Button/Icon").GetComponent<UISprite>();
		Assert.Equal("TabDatalogGlowIcon", tabIcon.spriteName);
		ItemPlay.Send(p, ItemPlay.Cam + "Data Log Panel/Data Log Button");
		Assert.True(UIRootManager.CoverUIOpen);
		Assert.Equal("TabDatalogIcon", tabIcon.spriteName);
		// StartsWith lets the label carry more text after the count.
		Assert.StartsWith("Entries: " + DataLogManager.countDiscoveredEntries() + " / " + DataLogManager.totalEntries, ItemPlay.Text(Log + "Progress Total"));
		// Tab4 fills the grid with one child per weaponsList entry, in list order, so a list index
		// is also a child index.
		ItemPlay.Send(p, Log + "Data Log Window/Tab4");
		Transform grid = GameObject.Find(Log + "Data Log Window/Scroll Panel/Grid").transform;
		Assert.Equal(DataLogManager.weaponsList.Count, grid.childCount);

		int wrench = DataLogManager.weaponsList.FindIndex(e => e.refID == "item_wrench");
		// Reading an entry turns newlyDiscovered into discovered.
		grid.GetChild(wrench).SendMessage("IconClicked");
		Assert.Equal("Wrench", ItemPlay.Text(Log + "Data Log Window/Title"));
		// The wrench shows a first star and no second one.
		Assert.True(GameObject.Find(Log + "Data Log Window/Stars/Star1") != null);
		Assert.Null(GameObject.Find(Log + "Data Log Window/Stars/Star2"));
		Assert.Equal(DataLogEntry.DataEntryStatus.discovered, Weapon("item_wrench").status);

		// An undiscovered entry keeps its title hidden.
		grid.GetChild(DataLogManager.weaponsList.FindIndex(e => e.refID == "item_flame_blade")).SendMessage("IconClicked");
		Assert.Equal("?????", ItemPlay.Text(Log + "Data Log Window/Title"));

		ItemPlay.Send(p, Log + "Data Log Window/Close");
		Assert.False(UIRootManager.CoverUIOpen);
		Assert.Null(GameObject.Find(Log + "Data Log Window"));

		// The restarted hub shows the read wrench still discovered, while the flame blade, never
		// found, stays undiscovered.
		Play.Start("hubscene", 1, Application.persistentDataPath).Execute("wait 2");
		Assert.Equal(DataLogEntry.DataEntryStatus.discovered, Weapon("item_wrench").status);
		Assert.Equal(DataLogEntry.DataEntryStatus.undiscovered, Weapon("item_flame_blade").status);
	}

	[Fact]
	public void TheDataLogStaysShutWhileTheTurnIsLocked()
	{
		GamePlayer p = ItemPlay.Start("levelscene");
		// The lock is set directly; a click on the button then has to leave the window closed.
		Hero.turnHandler.lockTurn = true;
		ItemPlay.Send(p, ItemPlay.Cam + "Data Log Panel/Data Log Button");
		Assert.Null(GameObject.Find(Log + "Data Log Window"));
		Assert.False(UIRootManager.CoverUIOpen);
	}

	/// <summary>
	/// The asserted numbers fit per-level spans: with 0 found, 10 are needed; with 5 found, 5 are
	/// left and half of the 10 is done; with 12 found, 3 are left and 2 of a 5-entry span are done,
	/// giving 0.4.
	/// </summary>
	[Theory]
	[InlineData(0, 10, 0f)]
	[InlineData(5, 5, 0.5f)]
	[InlineData(12, 3, 0.4f)]
	public void ResearchLevelsNeedMoreEntriesEachTime(int discovered, int needed, float progress)
	{
		ItemPlay.Start("levelscene");
		int n = 0;
		// One counter runs through all eight lists in this order, so the first `discovered`
		// entries overall become discovered and every later one undiscovered.
		foreach (var list in new[] { DataLogManager.weaponsList, DataLogManager.armorList, DataLogManager.consumablesList, DataLogManager.gunsList, DataLogManager.enemyList, DataLogManager.eventsList, DataLogManager.companionsList, DataLogManager.themesList })
		{
			foreach (DataLogEntry e in list)
			{
				e.status = n++ < discovered ? DataLogEntry.DataEntryStatus.discovered : DataLogEntry.DataEntryStatus.undiscovered;
			}
		}
		Assert.Equal(discovered, DataLogManager.countDiscoveredEntries());
		Assert.Equal(needed, DataLogManager.EntriesNeededForNextLevel());
		// Compared to two decimal places, because the percentage is a float.
		Assert.Equal(progress, DataLogManager.PercentageToNextLevel(), 2);
	}

	[Fact]
	public void EnoughXPOpensTheLevelUpWindowWhichHoldsTheTurnsUntilClosed()
	{
		GamePlayer p = ItemPlay.Start("levelscene");
		// 30 XP alone does not open the level-up window.
		Hero.XP += 30;
		Assert.Null(GameObject.Find(ItemPlay.Cam + "Level Up Panel/Level Up Windows"));
		// After 30 and then 80 more, 10 XP remain and the window is open, so the level-up used up
		// the rest.
		Hero.XP += 80;

		Assert.Equal(10, Hero.XP);
		Assert.True(Hero.isLevelingUp);
		Assert.True(Hero.turnHandler.lockTurn);
		Assert.NotNull(GameObject.Find(ItemPlay.Cam + "Level Up Panel/Level Up Windows"));

		ItemPlay.Send(p, ItemPlay.Cam + "Level Up Panel/Level Up Windows/Close");
		// The wait lets the closing finish before the window and the turn lock are checked.
		p.Execute("wait");
		Assert.Null(GameObject.Find(ItemPlay.Cam + "Level Up Panel/Level Up Windows"));
		Assert.False(Hero.isLevelingUp);
		Assert.False(Hero.turnHandler.lockTurn);
	}

	[Fact]
	public void ABuffShowsAnIconWithItsTurnsAndATapExplainsIt()
	{
		GamePlayer p = ItemPlay.Start("levelscene");
		BuffData strong = ResourceCache.GetBuffData("buff_strong");
		// The hero both gives and receives the buff.
		Hero.AddBuff(new BuffInstance(strong, Hero.gameObject, Hero.gameObject));
		p.Execute("wait");

		UIBuffIcon icon = GameObject.Find(ItemPlay.Cam + "Buff Icons").GetComponentInChildren<UIBuffIcon>();
		Assert.Equal("BuffStrong", icon.icon.spriteName);
		// Right after it is added, the label shows the buff's full duration in turns.
		Assert.Equal(strong.duration.ToString(), icon.label.text);
		// A tap opens the info window, which names the buff with its localized name.
		icon.SendMessage("OnTapped");
		Assert.Equal(Localization.instance.Get("buff_strong_name"), ItemPlay.Text(ItemPlay.Cam + "Buff Icons/Buff Info Window/Name"));
		ItemPlay.Send(p, ItemPlay.Cam + "Buff Icons/Buff Info Window/Close");
		Assert.Null(GameObject.Find(ItemPlay.Cam + "Buff Icons/Buff Info Window"));
	}

	[Fact]
	public void TheLevelHudShowsTheStartBannerMinimapMessagesAndStats()
	{
		GamePlayer p = ItemPlay.Start("levelscene");
		// The start banner's distance text contains the hero's level depth.
		Assert.Contains(Hero.levelDepth.ToString(), ItemPlay.Text(ItemPlay.Cam + "Start Text/Distance"));
		Assert.NotNull(GameObject.Find(ItemPlay.Cam + "HUB Hero Disable Items/MiniMap").GetComponent<UITexture>().mainTexture);

		// Messages go through the UIRootManager on the object tagged UIRoot.
		GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRootManager>().ShowMessage("Hello", Hero.transform.position);
		Assert.Equal("Hello", ItemPlay.Text(ItemPlay.Cam + "Message Panel/MessageLabel"));

		Hero.tempFate = 2;
		Hero._strength = 4;
		// OnHeroChanged is called by hand because the two fields above were set directly.
		Hero.OnHeroChanged();
		ItemPlay.Send(p, ItemPlay.Cam + "Stats Panel");
		// Clicking the Stats Panel opens its Mini Info; the wait gives it time to fill in.
		p.Execute("wait 1");
		// The temporary fate appears as a bonus ("+ 2") next to the stat.
		Assert.Contains("+ 2", ItemPlay.Text(ItemPlay.Cam + "Stats Panel/Mini Info/Fate"));
		Assert.Contains("4", ItemPlay.Text(ItemPlay.Cam + "Stats Panel/Mini Info/Strength"));
	}
}
