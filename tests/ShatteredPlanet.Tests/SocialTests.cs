/*
 * Checks social features, the share screenshot, the hub's start-up windows and the cheat menu.
 * Each test starts a scene through ShopTests.Start or Play.Start and sends it GamePlayer commands.
 * It then checks hero values, GooglePlayManager's recorded achievements and scores, files under
 * the persistent data path, and log text captured with Log. The offline tests write an encrypted
 * globalvars.sav and a PlayerPrefs.json into a fresh folder before the start. One test also serves
 * a local HTTP endpoint that answers 404. Cheat-menu tests pass a start callback that sets
 * BuildInfo.isReleaseBuild to false.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;
using static Play;

// Google Play achievements and leaderboards through the sign-in stand-in, the death screen's screenshot and share,
// the hub's start-up windows (gift, Gekko event, daily reward) on the code's offline path, and the cheat menu.
public class SocialTests
{
	/// <summary>
	/// Path of the incoming message window; the Gekko test expects it absent when no event is
	/// announced.
	/// </summary>
	const string Messages = "UI Root (2D)(Clone)/Camera/Incoming Messages/Message Window";

	// The long press on the debug corner (CheatMenuActivator): the button held down for 1.2 s.
	static void OpenCheatMenu(GamePlayer p)
	{
		// OnPress starts the press on the corner collider; the loop below keeps the mouse down at
		// that corner.
		p.Execute("send \"UI Root (2D)(Clone)/Camera/Anchor(Top Left)/DebugMenuCollider\" OnPress");
		// The mouse state is set again before each of the 36 waits, so the button stays held for
		// every one of those frames.
		for (int frame = 0; frame < 36; frame++)
		{
			Input.SetMouse(true, new Vector3(10, 630, 0));
			p.Execute("wait");
		}
		p.Execute("wait");
	}

	[Theory]
	[InlineData(1, true)]
	[InlineData(0, false)]
	public void InventingReportsItsAchievementOnlyWhenSignedIn(int useSocialPlatform, bool reported)
	{
		// The extra text carries UseSocialPlatform as 1 or 0, the only difference between the two
		// cases.
		GamePlayer p = ShopTests.Start("hubscene", ", \"UseSocialPlatform\": " + useSocialPlatform);
		ShopTests.Hero().Crystal = 50;
		p.Execute("tap 192 96"); // the inventor
		p.Execute("wait 2");
		string log = Log(() =>
		{
			p.Execute("send \"HUB Inventor Panel\" BronzeClicked");
			p.Execute("wait 8");
		});

		// The analytics event is logged in both cases; only the achievement depends on the sign-in
		// flag.
		Assert.Contains("Flurry: event \"Invented Item\"", log);
		Assert.Equal(reported, GooglePlayManager.instance.unlockedAchievements.Contains("achv_inventor"));
	}

	[Fact]
	public void DeathSubmitsTheScoresAndTheDeathScreenSharesAScreenshot()
	{
		// The cheat menu's KILL: a development build, set by the test's own call
		GamePlayer p = ShopTests.Start("hubscene", ", \"UseSocialPlatform\": 1", () => BuildInfo.isReleaseBuild = false);
		// The 75 scrap set here is the value expected on the scrap leaderboard after the KILL.
		ShopTests.Hero().Scrap = 75;
		OpenCheatMenu(p);
		p.Execute("gui KILL Player");
		p.Execute("wait 3");
		Assert.Equal(75, GooglePlayManager.instance.leaderboardScores["YOUR_LEADERBOARD_ID_SCRAP"]);
		Assert.NotNull(GameObject.Find("UI Root (2D)(Clone)/Camera/Death Panel"));

		string log = Log(() =>
		{
			p.Execute("send \"UI Root (2D)(Clone)/Camera/Death Panel/Share\" OnClick");
			p.Execute("wait 2");
		});

		byte[] png = File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "Screenshot.png"));
		// A PNG stores the IHDR width at bytes 16 to 19 and the height at bytes 20 to 23,
		// big-endian; 960 is bytes 0, 0, 3, 192.
		Assert.Equal(960, (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19]);
		Assert.Equal(640, (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23]);
		Assert.Contains("Twitter: authorize", log);
		Assert.Contains("Finished screenshot", log);
	}

	// The screenshot key pressed again while the first capture waits on Twitter's authorization: the cameras come back.
	[Fact]
	public void TheScreenshotKeyPressedDuringACaptureLeavesNoCameraDisabled()
	{
		GamePlayer p = Play.Start("hubscene");
		p.Execute("wait 3");
		int cameras = Camera.allCameras.Length;
		try
		{
			// With authorization pending, the first capture stays unfinished while K is pressed a
			// second time; the finally clears the flag even if a command throws.
			Twitter.instance.isAuthorizing = true;
			p.Execute("key K");
			p.Execute("wait");
			p.Execute("key K");
			p.Execute("wait");
		}
		finally { Twitter.instance.isAuthorizing = false; }
		p.Execute("wait");
		// A zero count would make the equality below pass trivially.
		Assert.True(cameras > 0);
		Assert.Equal(cameras, Camera.allCameras.Length);
	}

	[Fact]
	public void OfflineTheGlobalVarsSavedFromTheLastOnlineStartAreUsedForTheGift()
	{
		string dir = NewDir();
		Directory.CreateDirectory(dir);
		string vars = "{version : 2, healthChart : {h0 : 25}, strChart : {s0 : 20}, witsChart : {w0 : 20}, "
			+ "GiftItemEvent : [giftID : gift_launch, title : Welcome, giftedItemRefID : item_grenade, description : Thanks, amount : 2]}";
		// Written before the start, so the offline start reads these vars in place of the shipped
		// defaults.
		File.WriteAllText(Path.Combine(dir, "globalvars.sav"), StringCipher.Encrypt(vars, "SAVE_CIPHER_KEY_PLACEHOLDER"));
		File.WriteAllText(Path.Combine(dir, "PlayerPrefs.json"), "{\"ints\": {\"FinishedTutorial\": 1, \"FinishedTutorialMap\": 1}}");
		GamePlayer p = Play.Start("hubscene", 1, dir);
		p.Execute("wait 3");

		MetaGameData vault = GameObject.FindGameObjectWithTag("MetaGameData").GetComponent<MetaGameData>();
		// The gift's amount 2 lands in the stored inventory, and its healthChart h0 of 25 becomes
		// healthCost[0].
		Assert.Equal(2, vault.metaInventory.Find(i => i.itemData.refID == "item_grenade").amount);
		Assert.Equal("Grenade", GameObject.Find("UI Root (2D)(Clone)/Camera/Gift Window/Item Name").GetComponent<UILabel>().text);
		// The gift's giftID is used as a PlayerPrefs key, set to 1 once the gift is given.
		Assert.Equal(1, PlayerPrefs.GetInt("gift_launch"));
		Assert.Equal(25, ShopTests.Hero().healthCost[0]);
	}

	// The ping finds the host, but its global vars' download fails (404): the start goes on with the vars saved last, else the defaults
	[Theory]
	[InlineData(true, "item_grenade", 1)]
	[InlineData(false, "item_wrench", 6)]
	public void AFailedGlobalVarsDownloadKeepsTheSavedOrDefaultVars(bool saved, string gift, int healthPrices)
	{
		// Binding to port 0 lets the OS choose a free port; the listener is stopped so
		// HttpListener can take that port.
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		int port = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		HttpListener server = new HttpListener();
		server.Prefixes.Add("http://127.0.0.1:" + port + "/");
		server.Start();
		// Every request gets a 404 until the server is stopped in the finally.
		_ = Task.Run(async () => { while (server.IsListening) { HttpListenerContext c = await server.GetContextAsync(); c.Response.StatusCode = 404; c.Response.Close(); } });
		try
		{
			string dir = NewDir();
			Directory.CreateDirectory(dir);
			if (saved)
				File.WriteAllText(Path.Combine(dir, "globalvars.sav"), StringCipher.Encrypt("{version : 2, healthChart : {h0 : 25}, strChart : {s0 : 20}, witsChart : {w0 : 20}, "
					+ "GiftItemEvent : [giftID : gift_launch, title : Welcome, giftedItemRefID : item_grenade, description : Thanks, amount : 2]}", "SAVE_CIPHER_KEY_PLACEHOLDER"));
			File.WriteAllText(Path.Combine(dir, "PlayerPrefs.json"), "{\"ints\": {\"FinishedTutorial\": 1, \"FinishedTutorialMap\": 1}}");
			Play.Start("hubscene", 1, dir, "http://127.0.0.1:" + port).Execute("wait 3");

			MetaGameData vault = GameObject.FindGameObjectWithTag("MetaGameData").GetComponent<MetaGameData>();
			// With the saved vars, the gift is item_grenade and the single h0 entry gives one
			// health price; without them, the defaults give item_wrench and six prices.
			Assert.Equal(gift, vault.metaInventory[0].itemData.refID);
			Assert.Equal(healthPrices, ShopTests.Hero().healthCost.Count);
		}
		finally { server.Stop(); }
	}

	[Fact]
	public void AGekkoEventPastItsEndDateIsOffAndNotAnnounced()
	{
		// The saved event ended one minute before the start.
		ShopTests.Start("hubscene", "", () => SaveGekkoEvent(Application.persistentDataPath, "gekko_spring", DateTime.Now.AddMinutes(-1)));
		Assert.Equal("no", SceneLoader.gekkoEventOn);
		Assert.Null(GameObject.Find("Gekko Shop(Clone)")); // the map's kiosk removes itself
		Assert.Null(GameObject.Find(Messages));
		// The announcement flag for the event stays at 0 because no message was shown.
		Assert.Equal(0, PlayerPrefs.GetInt("gekko_spring_messageShown"));
	}

	[Fact]
	public void DuringValentinesTheCrystalShopShowsItsHeartsAndTheGekkoKioskStillLeaves()
	{
		// the event an earlier start of the run read from the global vars
		ShopTests.Start("hubscene", "", () => SceneLoader.currentSpecialEvent = "vday");
		Assert.True(GameObject.Find("Crystal Shop(Clone)").transform.Find("Hearts").gameObject.activeSelf);
		Assert.Null(GameObject.Find("Gekko Shop(Clone)"));	// no Gekko event
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void TheCheatMenuOpensOnALongPressInADevelopmentBuildOnly(bool releaseBuild)
	{
		try
		{
			// The shipped scenes are release builds; the development build is the test's own call
			GamePlayer p = ShopTests.Start("hubscene", "", releaseBuild ? null : (Action)(() => BuildInfo.isReleaseBuild = false));
			HeroInstance hero = ShopTests.Hero();
			MetaGameData vault = GameObject.FindGameObjectWithTag("MetaGameData").GetComponent<MetaGameData>();
			int scrap = hero.Scrap, crystals = hero.Crystal, gekkos = hero.GekkoCredits, stored = vault.metaInventory.Count;
			hero.Health = 1;
			OpenCheatMenu(p);
			foreach (string button in new[] { "1000 SCRAP", "100 Crystal", "100 Gekko", "HEAL", "INVINCIBILITY OFF", "Get All items" })
				p.Execute("gui " + button);

			Assert.Equal(releaseBuild ? scrap : scrap + 1000, hero.Scrap);
			Assert.Equal(releaseBuild ? crystals : crystals + 100, hero.Crystal);
			Assert.Equal(releaseBuild ? gekkos : gekkos + 100, hero.GekkoCredits);
			Assert.Equal(releaseBuild ? 1 : hero.MaxHealth, hero.Health);
			Assert.Equal(!releaseBuild, hero.isInvincible);
			// In a development build, Get All items adds more than five stored items.
			Assert.Equal(!releaseBuild, vault.metaInventory.Count > stored + 5);
		}
		finally { BuildInfo.isReleaseBuild = false; }
	}
}
