/*
 * Drives the title screen, its settings window and the credits as the player does, then checks the
 * results. Each test starts a scene through the local Start and advances time with wait. Buttons
 * are fired with send … OnClick, or keys are pressed. The tests then check scene objects,
 * PlayerPrefs, the loaded level and log text captured by Log. Tests about persistence start twice
 * with the same NewDir folder, so the second start reads what the first saved. Settings and Window
 * are the path prefixes of the title screen's settings panel and its window.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using static Play;

// The title screen (TitleMenuManager), its settings window (SettingsPanelHandler) and the credits (CreditsScreenManager), driven as the player does.
public class TitleScreenTests
{
	const string Settings = "UI Root (2D)/Settings Panel";
	const string Window = "UI Root (2D)/Settings Panel/Settings Window";

	static GamePlayer Start(string scene = "titlescreen", string dataDir = null)
	{
		// Every test here uses seed 1; only the scene and the save folder vary.
		return Play.Start(scene, 1, dataDir);
	}

	static T Get<T>(string path) where T : Component
	{
		// GameObject.Find returns null for a missing or inactive object, so a wrong path fails
		// with an exception rather than an assertion.
		return GameObject.Find(path).GetComponent<T>();
	}


	[Fact]
	public void IntroFadesTheTitleInSlidesTheButtonsAndPlaysTheTitleMusic()
	{
		GamePlayer p = Start();
		string log = Log(() => p.Execute("wait 3"));

		// After the intro the planet is fully faded out and the title fully in.
		Assert.True(Get<tk2dSprite>("Planet").color.a <= 0f);
		Assert.True(Get<tk2dSprite>("Title").color.a >= 1f);
		Assert.True(Get<UIPanel>("UI Root (2D)/Tap To Continue").alpha > 0.9f);
		// The buttons end 400 units either side of the centre, 260 below it.
		Assert.Equal(new Vector3(-400, -260, 0), GameObject.Find("UI Root (2D)/Settings Button").transform.localPosition);
		Assert.Equal(new Vector3(400, -260, 0), GameObject.Find("UI Root (2D)/Credits Button").transform.localPosition);
		Assert.Contains("Wwise: Play_MusicTitle", log);

		// With no window open, Escape quits and the player reports Finished.
		p.Execute("key Escape");
		Assert.True(p.Finished);
	}

	[Fact]
	public void TitleStartsMobileAppTrackingThroughItsNativeLibrary()
	{
		GamePlayer p = Start();
		string log = Log(() => p.Execute("wait"));
		Assert.Contains("----- Triggering Install event -----", log);
		Assert.DoesNotContain("Error", log);
	}

	[Fact]
	public void EscapeClosesTheOpenSettingsWindowInsteadOfQuitting()
	{
		GamePlayer p = Start();
		p.Execute("wait 2");
		p.Execute("send \"UI Root (2D)/Settings Button\" OnClick");
		Assert.NotNull(GameObject.Find(Window));
		Assert.True(UIRootManager.CoverUIOpen);

		// Escape first closes the open window and clears CoverUIOpen instead of quitting.
		p.Execute("key Escape");
		Assert.False(p.Finished);
		Assert.Null(GameObject.Find(Window));
		Assert.False(UIRootManager.CoverUIOpen);

		// The window's close button must close it too.
		p.Execute("send \"UI Root (2D)/Settings Button\" OnClick");
		p.Execute("send \"" + Window + "/Close Button\" OnClick");
		Assert.Null(GameObject.Find(Window));
	}

	/// <summary>
	/// Tutorial unfinished goes to loadscreen; finished with a saved level also goes to loadscreen;
	/// finished with no save goes to hubloadscreen.
	/// </summary>
	[Theory]
	[InlineData(0, 0, "loadscreen")]
	[InlineData(1, 1, "loadscreen")]
	[InlineData(1, 0, "hubloadscreen")]
	public void TapToContinueLoadsTheTutorialTheSavedLevelOrTheHub(int finishedTutorial, int gamePlaySave, string scene)
	{
		GamePlayer p = Start();
		// Set after Start and before the tap that chooses the next scene.
		PlayerPrefs.SetInt("FinishedTutorialMap", finishedTutorial);
		PlayerPrefs.SetInt("GamePlaySave", gamePlaySave);
		p.Execute("wait 2");
		p.Execute("send \"UI Root (2D)/Tap To Continue\" OnClick");
		p.Execute("wait");
		Assert.Equal(scene, Application.loadedLevelName);
	}

	[Fact]
	public void MusicAndSoundTogglesAreKeptAcrossRuns()
	{
		string dir = NewDir();
		GamePlayer p = Start("titlescreen", dir);
		p.Execute("wait 2");
		p.Execute("send \"UI Root (2D)/Settings Button\" OnClick");
		string log = Log(() =>
		{
			// Each click turns its sound type off and sends the matching mute event.
			p.Execute("send \"" + Window + "/Music Checkbox\" OnClick");
			p.Execute("send \"" + Window + "/SFX Checkbox\" OnClick");
		});
		Assert.Contains("Wwise: Mute_Music", log);
		Assert.Contains("Wwise: Mute_SFX", log);
		Assert.False(Get<SettingsCheckbox>(Window + "/Music Checkbox").isChecked);
		// The first Escape closes the settings window and the second quits.
		p.Execute("key Escape");
		p.Execute("key Escape");
		Assert.True(p.Finished);

		// Same folder, so the second start must read the saved toggles.
		p = Start("titlescreen", dir);
		p.Execute("wait 2");
		Assert.False(AudioManager.MusicOn);
		Assert.False(AudioManager.SFXOn);
		p.Execute("send \"UI Root (2D)/Settings Button\" OnClick");
		Assert.False(Get<SettingsCheckbox>(Window + "/Music Checkbox").isChecked);
		Assert.False(Get<SettingsCheckbox>(Window + "/SFX Checkbox").isChecked);
		// An unchecked box shows no active checkmark child.
		Assert.Null(GameObject.Find(Window + "/Music Checkbox/Checkmark"));
	}

	[Fact]
	public void PushNotificationToggleFlipsItsPreferenceWhileItsCheckboxStaysHidden()
	{
		GamePlayer p = Start();
		p.Execute("wait 2");
		p.Execute("send \"UI Root (2D)/Settings Button\" OnClick");
		// The push checkbox is not active, so it cannot be clicked; the toggle is sent to the
		// panel directly.
		Assert.Null(GameObject.Find(Window + "/Push Checkbox"));

		p.Execute("send \"" + Settings + "\" TogglePushNotifs");
		// The first toggle sets the preference to 1 and the second back to 0.
		Assert.Equal(1, PlayerPrefs.GetInt("CanShowPushNotification"));
		p.Execute("send \"" + Settings + "\" TogglePushNotifs");
		Assert.Equal(0, PlayerPrefs.GetInt("CanShowPushNotification"));
	}

	[Fact]
	public void SettingsLanguageButtonRelabelsTheScreenAndRebuildsTheDataLog()
	{
		GamePlayer p = Start();
		p.Execute("wait 2");
		p.Execute("send \"UI Root (2D)/Settings Button\" OnClick");
		p.Execute("wait");
		Assert.Equal("Settings", Get<UILabel>(Window + "/Header").text);
		// Cleared first, so the asserts below show that the French click itself rebuilt the list
		// and set the flag.
		DataLogManager.weaponsList = null;
		DataLogUI.languageChanged = false;

		string log = Log(() => p.Execute("send \"" + Window + "/French Button\" OnClick"));

		Assert.DoesNotContain("Error", log);
		Assert.Equal("French", PlayerPrefs.GetString("Language"));
		Assert.Equal("Options", Get<UILabel>(Window + "/Header").text);
		Assert.Equal("Crédits", Get<UILabel>("UI Root (2D)/Credits Button/Label").text);
		Assert.Equal("flag_french_on", Get<UISprite>(Window + "/French Button").spriteName);
		Assert.Equal("flag_english_off", Get<UISprite>(Window + "/English Button").spriteName);
		Assert.NotNull(DataLogManager.weaponsList);
		Assert.True(DataLogUI.languageChanged);
	}

	[Fact]
	public void SettingsSignOutAndSignInSwapTheirButtons()
	{
		GamePlayer p = Start();
		p.Execute("wait 2");
		p.Execute("send \"UI Root (2D)/Settings Button\" OnClick");
		// The title's social sub-window starts signed in, so Sign Out shows and the sign-in button
		// does not.
		string social = Window + "/Social Platform Window";
		Assert.NotNull(GameObject.Find(social + "/Sign Out Button"));
		Assert.Null(GameObject.Find(social + "/Google Plus Button"));

		p.Execute("send \"" + social + "/Sign Out Button\" OnClick");
		p.Execute("wait 1");
		Assert.False(GooglePlayConnection.CheckState());
		Assert.Equal(0, PlayerPrefs.GetInt("UseSocialPlatform"));
		Assert.Null(GameObject.Find(social + "/Sign Out Button"));

		p.Execute("send \"" + social + "/Google Plus Button\" OnClick");
		Assert.True(GooglePlayConnection.CheckState());
		Assert.Equal(1, PlayerPrefs.GetInt("UseSocialPlatform"));
		Assert.NotNull(GameObject.Find(social + "/Sign Out Button"));
	}

	// Signed out, the leaderboards and achievements buttons sign in first, then show the Google Play screen.
	[Theory]
	[InlineData("Social Platform Window/Leaderboards Button", "Google Play: leaderboards UI")]
	[InlineData("Social Platform Window/Achievements Button", "Google Play: achievements UI")]
	[InlineData("Forum Button", "OpenURL http://www.forums.example/forums/viewforum.php?f=2")]
	public void SettingsLinksOpenTheirScreens(string button, string expected)
	{
		GamePlayer p = Start();
		p.Execute("wait 2");
		p.Execute("send \"UI Root (2D)/Settings Button\" OnClick");
		// Signing out first makes the leaderboards and achievements buttons take the sign-in path
		// before their screen.
		p.Execute("send \"" + Window + "/Social Platform Window/Sign Out Button\" OnClick");
		p.Execute("wait 1");

		string log = Log(() => p.Execute("send \"" + Window + "/" + button + "\" OnClick"));
		Assert.Contains(expected, log);
	}

	// In a level, the settings window of the UI Root restores purchases through the IAP shop panel: billing owns nothing.
	[Fact]
	public void RestorePurchasesInALevelRestoresNothingAndSaysItIsDone()
	{
		// hubloadscreen leads into a level whose UI root is the cloned one used in the paths
		// below.
		GamePlayer p = Start("hubloadscreen");
		p.Execute("wait 3");
		string options = "UI Root (2D)(Clone)/Camera/Options Panel";
		p.Execute("send \"" + options + "/Settings Button\" OnClick");
		p.Execute("wait");

		string log = Log(() => p.Execute("send \"" + options + "/Settings Window/Restore Purchases\" OnClick"));

		Assert.Contains("Restoring purchases", log);
		// The list is empty after the restore because FreshProcess emptied it and billing reports
		// nothing owned.
		Assert.Empty(IAPShopHandler.purchasedPermanentItems);
		Assert.Equal("Your purchases have been restored.", Get<UILabel>("UI Root (2D)(Clone)/Camera/IAPShopPanel/Message Window/Label").text);
	}

	// The hub's settings window shows one of its sign-in and sign-out buttons (here signed out: sign in).
	[Fact]
	public void HubSettingsShowSignInOrSignOutNotBoth()
	{
		GamePlayer p = Start("hubscene");
		p.Execute("wait 3");
		// The hub names its social children differently from the title screen.
		string social = "UI Root (2D)(Clone)/Camera/Options Panel/Settings Window/Social Platform";
		p.Execute("send \"UI Root (2D)(Clone)/Camera/Options Panel/Settings Button\" OnClick");
		Assert.NotNull(GameObject.Find(social + "/Google Plus"));
		Assert.Null(GameObject.Find(social + "/Sign Out"));
	}

	[Fact]
	public void TitleSignInButtonSignsOutAndBackIn()
	{
		GamePlayer p = Start();
		p.Execute("wait 2");
		// A fresh start signs in by default, so only the sign-out button is present.
		Assert.True(GooglePlayConnection.CheckState());
		Assert.Equal(1, PlayerPrefs.GetInt("UseSocialPlatform"));
		Assert.Null(GameObject.Find("UI Root (2D)/Google Plus Button"));

		p.Execute("send \"UI Root (2D)/Sign Out Button\" OnClick");
		Assert.False(GooglePlayConnection.CheckState());
		Assert.NotNull(GameObject.Find("UI Root (2D)/Google Plus Button"));
		Assert.Null(GameObject.Find("UI Root (2D)/Sign Out Button"));

		p.Execute("send \"UI Root (2D)/Google Plus Button\" OnClick");
		Assert.True(GooglePlayConnection.CheckState());
		Assert.NotNull(GameObject.Find("UI Root (2D)/Sign Out Button"));
	}

	[Fact]
	public void NoAutomaticSignInOnceThePlayerSignedOut()
	{
		string dir = NewDir();
		GamePlayer p = Start("titlescreen", dir);
		p.Execute("wait 2");
		p.Execute("send \"UI Root (2D)/Settings Button\" OnClick");
		p.Execute("send \"" + Window + "/Social Platform Window/Sign Out Button\" OnClick");
		p.Execute("wait 1");
		p.Execute("key Escape");
		p.Execute("key Escape");

		// The sign-out saved in the shared folder keeps the second start from signing in.
		p = Start("titlescreen", dir);
		p.Execute("wait 2");
		Assert.False(GooglePlayConnection.CheckState());
		Assert.NotNull(GameObject.Find("UI Root (2D)/Google Plus Button"));
	}

	[Fact]
	public void TitleLanguageButtonSwitchesBetweenEnglishAndFrench()
	{
		GamePlayer p = Start();
		p.Execute("wait 2");
		// The label shows the current language in capitals, and each click switches between
		// English and French.
		Assert.Equal("ENGLISH", Get<UILabel>("UI Root (2D)/Language Button/Label").text);

		p.Execute("send \"UI Root (2D)/Language Button\" OnClick");
		Assert.Equal("FRENCH", Get<UILabel>("UI Root (2D)/Language Button/Label").text);
		Assert.Equal("Touchez pour continuer", Get<UILabel>("UI Root (2D)/Tap To Continue/Label").text);

		p.Execute("send \"UI Root (2D)/Language Button\" OnClick");
		Assert.Equal("English", Localization.instance.currentLanguage);
		Assert.Equal("Tap to continue", Get<UILabel>("UI Root (2D)/Tap To Continue/Label").text);
	}

	[Fact]
	public void MoreGamesButtonRequestsPlayHavenContent()
	{
		GamePlayer p = Start();
		p.Execute("wait 2");
		string log = Log(() => p.Execute("send \"UI Root (2D)/More Games Button\" OnClick"));
		Assert.Contains("PlayHaven: content request \"more_games\"", log);
	}

	[Fact]
	public void CreditsScrollReadTheSavesAndGoBackToTheTitle()
	{
		string dir = NewDir();
		Directory.CreateDirectory(dir);
		// The global data save gives scrap 120 and level 4 and the data log save gives crystal 33,
		// and all three appear in the credits analytics event.
		File.WriteAllText(Path.Combine(dir, SceneLoader.globalDataFileName), StringCipher.Encrypt("{scrap : 120, level : 4}", "x"));
		File.WriteAllText(Path.Combine(dir, DataLogManager.SaveFileName), StringCipher.Encrypt("{crystal : 33}", "x"));
		GamePlayer p = Start("titlescreen", dir);
		p.Execute("wait 2");

		string log = Log(() =>
		{
			p.Execute("send \"UI Root (2D)/Credits Button\" OnClick");
			p.Execute("wait 1");
		});
		// The comparison ignores the letter case of the level name.
		Assert.Equal("creditsscreen", Application.loadedLevelName.ToLowerInvariant());
		Assert.Contains("Wwise: Play_MusicCredits", log);
		Assert.Contains("Flurry: event \"Credits Viewed\" Scrap=120 Crystals=33 Hero Level=4", log);

		Transform panel = GameObject.Find("UI Root (2D)/Credits Window/Credits Panel").transform;
		float y = panel.localPosition.y;
		p.Execute("wait 2");
		// Over wait 2 the credits panel rises by about 200 units; the 190–210 range allows for
		// frame steps.
		Assert.InRange(panel.localPosition.y - y, 190f, 210f);

		p.Execute("send \"UI Root (2D)/Credits Window/Back Button\" OnClick");
		p.Execute("wait 1");
		Assert.Equal("titlescreen", Application.loadedLevelName);
		p.Execute("wait 2");
		// The round trip through the credits keeps the sign-in state.
		Assert.NotNull(GameObject.Find("UI Root (2D)/Sign Out Button"));	// still signed in
	}

	[Theory]
	[InlineData(0, "titlescreen")]
	[InlineData(1, "hubscene")]
	public void CreditsEscapeGoesBackToTheTitleOrTheHubAfterFinishingTheGame(int justFinishedGame, string scene)
	{
		GamePlayer p = Start("creditsscreen");
		// JustFinishedGame, read when Escape is pressed, picks the hub over the title.
		PlayerPrefs.SetInt("JustFinishedGame", justFinishedGame);
		p.Execute("wait 1");
		p.Execute("key Escape");
		p.Execute("wait 1");
		Assert.Equal(scene, Application.loadedLevelName);
	}
}
