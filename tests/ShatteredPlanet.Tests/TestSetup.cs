using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one global state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the player does, in a fresh save folder, and drives it with the player's commands.
public static class Play
{
	/// <summary>
	/// FreshProcess runs before the GamePlayer, so the scene starts on reset statics.
	/// </summary>
	public static GamePlayer Start(string scene, int seed = 1, string dataDir = null, string server = null)
	{
		if (dataDir == null) dataDir = NewDir();
		FreshProcess();
		// Set on every start, null included, so one test's server never reaches the next.
		Application.server = server;                   // the player's --server
		return new GamePlayer(dataDir, seed, scene);
	}

	// A save folder of its own (for a test that writes a save or PlayerPrefs before the start).
	public static string NewDir() { return Path.Combine(Path.GetTempPath(), "sp-test-" + Guid.NewGuid().ToString("N")); }

	// What the game logs (Debug.Log goes to Console.Out) while the action runs.
	public static string Log(Action action)
	{
		StringWriter log = new StringWriter();
		TextWriter console = Console.Out;
		// Console.Out is put back in the finally, so a failing action still restores the output;
		// its exception passes through and the log is lost.
		Console.SetOut(log);
		try { action(); }
		finally { Console.SetOut(console); }
		return log.ToString();
	}

	// The global vars the last online start saved (globalvars.sav, which an offline start reads): the shipped ones with a Gekko event.
	public static void SaveGekkoEvent(string dir, string gekkoEvent, DateTime end)
	{
		string vars = File.ReadAllText(Path.Combine(Engine.DataRoot, "Assets", "Resources", "globalvars.txt"));
		// Only text that is exactly "gekkoEventOn : no" is replaced; the end date uses the "s"
		// format, yyyy-MM-ddTHH:mm:ss in local time with no offset.
		vars = vars.Replace("gekkoEventOn : no", "gekkoEventOn : " + gekkoEvent + ", gekkoEventEndDate : " + end.ToString("s"));
		Directory.CreateDirectory(dir);
		File.WriteAllText(Path.Combine(dir, "globalvars.sav"), StringCipher.Encrypt(vars, "SAVE_CIPHER_KEY_PLACEHOLDER"));
	}

	// The hero of the loaded scene.
	public static HeroInstance Hero { get { return GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>(); } }

	// A real start of the player is a new process: the game's statics that an earlier test changed go back to
	// their initial values (objects they point to are already gone with Engine.Reset; the Singletones and the
	// billing stand-in's owned items go with their objects).
	public static void FreshProcess()
	{
		UIRootManager.CoverUIOpen = false;             // a window left open blocks every tap (InputHandler)
		CheatManager.MenuOpen = false;
		Blight.Active = true;                          // a blight freeze potion turns it off
		MissionSelectorManager.currentMissionInfo = new MissionInfo(); // the hub's Go button picks it
		SceneLoader.currentSpecialEvent = "None";      // read from the global data file
		SceneLoader.gekkoEventOn = "no";               // read from the global data file too
		SceneLoader.gekkoEventEndDate = DateTime.Now;
		SceneLoader.giftItemInfo = new GiftInfo();
		IAPShopHandler.purchasedPermanentItems = new List<string>(); // paid IAP items
		IAPShopHandler.languageChanged = false;
		DataLogUI.languageChanged = false;
		NewDataEntryBannerAnimation.justLeveledUpResearch = false;
		DataLogManager.researchLevels = new List<ResearchLevelInfo>(); // each DataLogManager start adds the levels again
		DataLogManager.allConsumables = new Dictionary<string, ItemData>();
		DataLogManager.totalEntries = 0;
		DataLogManager.instance = null;                // its entry lists are made when it loads
		// Nulled so the next DataLogManager builds its lists afresh.
		DataLogManager.enemyList = DataLogManager.companionsList = DataLogManager.themesList = DataLogManager.eventsList = null;
		DataLogManager.weaponsList = DataLogManager.armorList = DataLogManager.consumablesList = DataLogManager.gunsList = null;
		TutorialManagerLogic.instance = null;
		// Sound parameters set by an earlier test are cleared.
		AkSoundEngine.RTPCValues.Clear();
	}
}
