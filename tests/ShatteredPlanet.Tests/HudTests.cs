/*
 * Loads the hub through Play.Start, changes HeroInstance fields or sends messages and keys through
 * GamePlayer.Execute commands, then reads the UI labels, sliders and sprites found by path under
 * the 2D UI root camera. Each test starts its own hub and waits before it searches, because
 * GameObject.Find only sees the UI root clone once the scene has run a few seconds. Assertions
 * come after further waits so the listeners, effects and timers have had frames in which to react.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using static Play;

// The HUD of the UI Root (2D) in the hub: the hero's listeners (health, scrap, crystal, level labels), the low-health pulse,
// the stat tooltips and the Back key of UIRootManager, driven as the player does.
public class HudTests
{
	/// <summary>
	/// Every UI path here is appended to this prefix, so a renamed root or camera breaks all the
	/// lookups at once.
	/// </summary>
	const string Cam = "UI Root (2D)(Clone)/Camera/";

	/// <summary>
	/// The 3-second wait lets the UI root and hero appear; before that, Find returns null and Text
	/// throws.
	/// </summary>
	static GamePlayer StartHub()
	{
		GamePlayer p = Play.Start("hubscene");
		p.Execute("wait 3");
		return p;
	}

	/// <summary>
	/// A wrong path throws here instead of failing an assertion, since neither the Find result nor
	/// GetComponent is checked.
	/// </summary>
	static string Text(string path) { return GameObject.Find(Cam + path).GetComponent<UILabel>().text; }

	[Fact]
	public void LabelsFollowTheHeroWhenItChanges()
	{
		GamePlayer p = StartHub();
		HeroInstance hero = Hero;
		Assert.Equal(hero.health + "/" + hero.maxHealth, Text("Hero Info Panel/Health/Label"));

		// The fields are set without calling OnHeroChanged; the test relies on the labels catching
		// up during the 2-second wait.
		hero.health = hero.maxHealth / 2;
		hero.level = 4;
		hero.Scrap = 42;
		hero.Crystal = 7;
		p.Execute("wait 2");

		Assert.Equal("42", Text("Currency Panel/Scrap"));
		Assert.Equal("7", Text("Currency Panel/Crystal"));
		Assert.Equal("4", Text("Hero Info Panel/Level"));
		Assert.Equal(hero.health + "/" + hero.maxHealth, Text("Hero Info Panel/Health/Label"));
		// Compared at two decimal places, since the slider holds the float ratio of health to
		// maxHealth.
		Assert.Equal(0.5f, GameObject.Find(Cam + "Hero Info Panel/Health/Slider").GetComponent<UISlider>().sliderValue, 2);
	}

	[Theory]
	[InlineData(2, true)]
	[InlineData(10, false)]
	public void LowHealthPulsesTheScreenEdges(int health, bool pulsing)
	{
		GamePlayer p = StartHub();
		HeroInstance hero = Hero;
		// With maxHealth 20, health 2 (10 %) must pulse and health 10 (50 %) must not;
		// OnHeroChanged is called so the indicator reacts within half a second.
		hero.maxHealth = 20;
		hero.health = health;
		hero.OnHeroChanged();
		p.Execute("wait 0.5");

		UISprite top = GameObject.Find(Cam + "Low Health Indicator/Top").GetComponent<UISprite>();
		// Only the Top edge sprite is checked, and any alpha above zero counts as pulsing.
		Assert.Equal(pulsing, top.alpha > 0f);

		// Back at full health the pulse must stop and the alpha return to exactly zero, not merely
		// fade.
		hero.health = 20;
		hero.OnHeroChanged();
		p.Execute("wait");
		Assert.Equal(0f, top.alpha);
	}

	// An item collect started on the effect while it still flies plays once the first is done.
	[Fact]
	public void AnItemCollectEffectAskedWhileBusyPlaysAfterTheFirst()
	{
		GamePlayer p = StartHub();
		ItemCollectFXLogic fx = GameObject.Find(Cam + "UIFXHandler").GetComponent<UIFXHandler>().itemCollectFX[0];
		fx.destinationObject = GameObject.Find(Cam + "Currency Panel/Scrap");
		fx.gameObject.SetActive(true);
		fx.StartFX(Vector3.zero);
		fx.StartFX(Vector3.zero);
		// Checking activeSelf at 0.3 s and again at 0.8 s brackets the end of the queued second
		// play.
		p.Execute("wait 0.3");
		Assert.True(fx.gameObject.activeSelf);
		p.Execute("wait 0.5");
		Assert.False(fx.gameObject.activeSelf);
	}

	[Fact]
	public void StatTooltipOpensOnClickAndHidesAfterThreeSeconds()
	{
		GamePlayer p = StartHub();
		// The Stats Panel is clicked open before the Strength entry inside it gets its click.
		p.Execute("send \"" + Cam + "Stats Panel\" OnClick");
		p.Execute("send \"" + Cam + "Stats Panel/Mini Info/Strength\" OnClick");
		p.Execute("wait");
		Assert.NotNull(GameObject.Find(Cam + "Stats Panel/Mini Info/Strength/Tooltip"));
		Assert.Contains("Strength", Text("Stats Panel/Mini Info/Strength/Tooltip/Label"));

		// 3.2 s gives the 3-second hide timer a margin of a few frames.
		p.Execute("wait 3.2");
		Assert.Null(GameObject.Find(Cam + "Stats Panel/Mini Info/Strength/Tooltip"));
	}

	[Fact]
	public void BackKeyClosesOpenWindowsThenAsksBeforeQuitting()
	{
		GamePlayer p = StartHub();
		p.Execute("send \"" + Cam + "Level Up Panel\" ShowLevelUpWindow");
		Assert.NotNull(GameObject.Find(Cam + "Level Up Panel/Level Up Windows"));

		// The first Escape only closes the open level-up window, so no quit question may appear
		// yet.
		p.Execute("key Escape");
		p.Execute("wait 1");
		Assert.Null(GameObject.Find(Cam + "Level Up Panel/Level Up Windows"));
		Assert.Null(GameObject.Find(Cam + "Question Panel"));

		// With nothing left open, Escape asks to quit, and Yes ends the play session, which
		// p.Finished reports.
		p.Execute("key Escape");
		Assert.Equal("Quit the game?", Text("Question Panel/Label"));
		p.Execute("send \"" + Cam + "Question Panel/Yes\" OnClick");
		p.Execute("wait");
		Assert.True(p.Finished);
	}
}
