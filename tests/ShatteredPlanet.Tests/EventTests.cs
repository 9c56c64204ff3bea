/*
 * Each test places an event trigger next to the hero, gives its EventSpawner an EventData asset
 * from Resources/Events and taps it. It then sends the window's buttons the same messages a player
 * would, moving the event through question, stat test and results. The scene's EventHandler,
 * reached through the object tagged SceneLoader, is read for its state, test value and pass flag.
 * The hero's stats, scrap, crystals, inventory, status and companion show the effects afterwards.
 * The waits between steps give each stage of the window time to appear before its objects are
 * looked up.
 */
using UnityEngine;
using Xunit;

// Choice events: a tap on an event trigger opens the event window; its options test a stat (or none),
// and the success or failure effects and rewards go to the hero.
public class EventTests
{
	const string Win = ItemPlay.Cam + "Event Panel/Windows/";
	static HeroInstance Hero { get { return ItemPlay.Hero; } }
	/// <summary>
	/// Looked up on every use, since each test starts a new scene.
	/// </summary>
	static EventHandler Handler { get { return GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().EventHandler; } }

	// A level with an event trigger next to the hero, holding that event, tapped by the player
	static GameObject StartEvent(GamePlayer p, string eventName)
	{
		// The EventSpawner sits on the placed instance's object, while the tap below goes to that
		// object's parent.
		GameObject trigger = ItemPlay.Place("PlaceableObjects/PlaceableObject Prefabs/Event Triggers/Event Trigger").placeableObjectInstance.gameObject;
		p.Execute("wait");
		// A missing asset makes Resources.Load return null, and the cast keeps it null, so a wrong
		// name gives a trigger with no event.
		trigger.GetComponent<EventSpawner>().attachedEvent = (EventData)Resources.Load("Events/" + eventName, typeof(ScriptableObject));
		ItemPlay.Tap(p, trigger.transform.parent.gameObject);
		p.Execute("wait 1");
		return trigger;
	}

	[Fact]
	public void AnEventTriggerAsksItsQuestionAndItsAnswerIsTestedAndRewarded()
	{
		GamePlayer p = ItemPlay.Start("levelscene");
		// With wits at 10 the first option's test succeeds.
		Hero._wits = 10;
		GameObject trigger = StartEvent(p, "event_wreckage");
		Assert.Equal("Wreckage", ItemPlay.Text(Win + "questionObject/questionTitle"));
		Assert.Equal("Search it (Wits)", ItemPlay.Text(Win + "questionObject/Option1/option1Label"));
		Assert.Equal("Pry it open (Strength)", ItemPlay.Text(Win + "questionObject/Option2/option2Label"));
		// An open event window locks the turns until the event ends.
		Assert.True(Hero.turnHandler.lockTurn);

		ItemPlay.Send(p, Win + "questionObject/Option1");
		// The wait gives the stat test time to reach the stage where it waits for acknowledgement.
		p.Execute("wait 4");
		Assert.Equal(EventState.WaitingForTestAcknowledgement, Handler.state);
		// The total label shows the handler's test value.
		Assert.Equal(Handler.heroTestValue.ToString(), ItemPlay.Text(Win + "testObject/totalLabel"));
		Assert.Equal("Success!", ItemPlay.Text(Win + "testObject/totalDescLabel"));

		ItemPlay.Send(p, Win + "testObject/nextButton");
		p.Execute("wait");
		Assert.Equal("You find scrap and a flask of juice.", ItemPlay.Text(Win + "resultsObject/resultsDescription"));
		// The scrap reward is random, within 10 to 20.
		Assert.InRange(Hero.Scrap, 10, 20);
		// The flask lands in the first inventory slot, since a new level's hero carries nothing.
		Assert.Equal("item_juice", Hero.inventory[0].itemData.refID);
		Assert.True(GameObject.Find(Win + "resultsObject/Reward0/icon") != null);

		// Tapping a reward opens a window naming that item.
		ItemPlay.Send(p, Win + "resultsObject/Reward0");
		Assert.Equal("Juice", ItemPlay.Text(ItemPlay.Cam + "Event Panel/Reward Item Window/itemNameLabel"));

		// Crystals are counted before OK, because the data-log reward is paid when the event
		// closes.
		int crystals = Hero.Crystal;
		ItemPlay.Send(p, Win + "resultsObject/OK");
		p.Execute("wait 1");
		// Held messages are read so the handler can return to NoEvent.
		ItemPlay.ReadMessages(p);   // an enemy come into sight may have its message up (it holds the turns)
		Assert.Equal(EventState.NoEvent, Handler.state);
		Assert.False(Hero.turnHandler.lockTurn);
		Assert.Null(GameObject.Find(Win));
		// Unity's overloaded == counts a destroyed object as null; Assert.Null would compare
		// references and miss that.
		Assert.True(trigger == null);
		Assert.Equal(crystals + 5, Hero.Crystal);   // the event enters the data log
	}

	// A stat test passes when a roll of fate plus the stat beats the option's value
	[Theory]
	[InlineData("Option1", "wits", 10, true)]
	[InlineData("Option1", "wits", 1, false)]
	[InlineData("Option2", "strength", 10, true)]
	[InlineData("Option2", "strength", 1, false)]
	public void TheTestedStatDecidesBetweenSuccessAndFailureEffects(string option, string stat, int value, bool success)
	{
		GamePlayer p = ItemPlay.Start("levelscene");
		// Fate is kept at 1, so the stat of 10 or 1 decides the outcome.
		Hero._fate = 1;
		if (stat == "wits") Hero._wits = value; else Hero._strength = value;
		// With scrap at 10, success leaves 10 and failure leaves 5.
		Hero.Scrap = 10;
		int crystals = Hero.Crystal;
		StartEvent(p, "event_wreckage");
		ItemPlay.Send(p, Win + "questionObject/" + option);
		p.Execute("wait 4");
		ItemPlay.Send(p, Win + "testObject/nextButton");
		p.Execute("wait");

		Assert.Equal(success, Handler.passedTest);
		// For example, Option2 with strength 1 gives "event_wreckage_1_failure".
		string key = "event_wreckage_" + (option == "Option1" ? "0" : "1") + (success ? "_success" : "_failure");
		Assert.Equal(key, GameObject.Find(Win + "resultsObject/resultsDescription").GetComponent<UILocalize>().key);
		if (option == "Option1")
		{
			// Searching and failing lowers strength by 1 for now; success puts one item in the
			// inventory.
			Assert.Equal(success ? 0 : -1, Hero.tempStrength);
			Assert.Equal(success, Hero.inventory.Count == 1);
		}
		else
		{
			// Prying the wreck open and succeeding pays 3 crystals and costs no scrap.
			Assert.Equal(crystals + (success ? 3 : 0), Hero.Crystal);
			Assert.Equal(success ? 10 : 5, Hero.Scrap);
		}
	}

	[Fact]
	public void AnOptionWithoutATestGoesStraightToItsResult()
	{
		GamePlayer p = ItemPlay.Start("levelscene");
		StartEvent(p, "event_shrine");
		ItemPlay.Send(p, Win + "questionObject/Option2");
		p.Execute("wait");

		// An option without a test never creates the test stage.
		Assert.Null(GameObject.Find(Win + "testObject"));
		Assert.Equal("You learn a little from the sight.", ItemPlay.Text(Win + "resultsObject/resultsDescription"));
		// The result gives 5 XP to the new level's hero.
		Assert.Equal(5, Hero.XP);
	}

	[Fact]
	public void ASuccessfulPrayerChangesTheHerosStatusAndItsTitle()
	{
		GamePlayer p = ItemPlay.Start("levelscene");
		// Fate at 10 makes the prayer succeed.
		Hero._fate = 10;
		StartEvent(p, "event_shrine");
		ItemPlay.Send(p, Win + "questionObject/Option1");
		p.Execute("wait 4");
		ItemPlay.Send(p, Win + "testObject/nextButton");
		p.Execute("wait 1");

		// The prayer's success sets the Devout status, adds 1 temporary fate and 20 XP, and the
		// HUD shows the status as "The Devout".
		Assert.Equal("Devout", Hero.Status.statusData.statusName);
		Assert.Equal(1, Hero.tempFate);
		Assert.Equal(20, Hero.XP);
		Assert.Equal("The Devout", ItemPlay.Text(ItemPlay.Cam + "Hero Info Panel/Status"));
	}

	[Fact]
	public void AnEventCanSpawnAnEnemyWhereItsTriggerStood()
	{
		GamePlayer p = ItemPlay.Start("levelscene");
		GameObject trigger = StartEvent(p, "event_egg");
		// The location is taken before the option is chosen, while the trigger still exists.
		MapCoordinate where = trigger.GetComponent<LocatableObject>().location.Clone();
		EnemyHandler enemies = GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().EnemyHandler;
		Assert.Null(enemies.GetEnemy(where, false));

		ItemPlay.Send(p, Win + "questionObject/Option1");
		p.Execute("wait");
		// The enemy is created at the spot where the trigger stood.
		EnemyInstance spawned = enemies.GetEnemy(where, false);
		Assert.NotNull(spawned);
		Assert.Equal("enemy_crablet", spawned.refID);
	}

	[Fact]
	public void ABefriendedCreatureIsOfferedAsACompanionAndJoinsOnYes()
	{
		GamePlayer p = ItemPlay.Start("levelscene");
		StartEvent(p, "event_glowbug");
		ItemPlay.Send(p, Win + "questionObject/Option1");
		p.Execute("wait");
		ItemPlay.Send(p, Win + "resultsObject/OK");
		// A short wait is enough for the companion offer to appear.
		p.Execute("wait 0.2");
		Assert.Equal("Take Glowbug along as your companion?", ItemPlay.Text(ItemPlay.Cam + "Companion Panel/Label"));

		int crystals = Hero.Crystal;
		ItemPlay.Send(p, ItemPlay.Cam + "Companion Panel/Yes");
		p.Execute("wait");
		Assert.Equal("Glowbug", Hero.companion.enemyName);
		// The companion's instance is an enemy marked as a follower.
		Assert.True(Hero.companion.instance.GetComponent<EnemyInstance>().isFollower);
		Assert.Null(GameObject.Find(ItemPlay.Cam + "Companion Panel"));
		// Crystals are counted before Yes, because the new companion's data-log reward is paid on
		// joining.
		Assert.Equal(crystals + 5, Hero.Crystal);   // a new companion enters the data log
	}
}
