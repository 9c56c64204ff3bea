/*
 * Sets up a level or the hub when the scene starts. It spawns the game's handler objects, restores
 * or generates the map, fog, hero and enemies, and links them to each other. It then starts
 * coroutines that check the connection, load tuning values and show start-up popups. State carries
 * over between scenes in encrypted files under Application.persistentDataPath (hero, level, global
 * progress, meta inventory, data log) and in PlayerPrefs flags. Init must run before anything
 * reads the accessors. The coroutines share checkingConnection and thereIsConnection, and
 * ShowStartUpWindows waits on globalDataLoaded, which LoadGlobalVariables sets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;

[AddComponentMenu("Shattered Planet/Scene Loader")]
public class SceneLoader : MonoBehaviour {
	/// <summary>
	/// The name of the save file
	/// </summary>
	public static string globalDataFileName = "globalDataEnc.sav";
	/// <summary>
	/// When assigned, Init reads the map, fog, hero location and enemies from this asset's text; it
	/// takes precedence over loadPath even when loadPath is also set.
	/// </summary>
	public TextAsset HubMapFile;
	/// <summary>
	/// Used to pick the level theme by depth when a new map is generated; replaced by the mission's
	/// own selector when the mission has one.
	/// </summary>
	public MapThemeSelector themeSelector;
	public MissionInfo missionInfo;
	public ItemInstance betaBonusItem;
    public ItemInstance gekkoCurrencyItem;
	
	/// <summary>
	/// Each reference below is assigned in Init and exposed read-only through the matching
	/// property; before Init runs, the properties return null.
	/// </summary>
	private MapInstance mapInstance;
	private MapRenderer mapRenderer;
	private FogSystem fogSystem;
	private HeroInstance heroInstance;
	private TurnHandler turnHandler;
	private EventHandler eventHandler;
	private EnemyHandler enemyHandler;
	private InGameFXHandler fxHandler;
	private PathRenderer pathRenderer;
	private SocialPlatformManager socialPlatformManager;
	private ScreenshotManager screenshotManager;
	private CheatManager cheatManager;
	
	public MapInstance Map
	{
		get { return mapInstance; }
	}
	
	public FogSystem Fog
	{
		get { return fogSystem; }
	}
	
	public HeroInstance Hero
	{
		get { return heroInstance; }
	}
	
	public TurnHandler TurnHandler
	{
		get { return turnHandler; }
	}
	
	public EventHandler EventHandler
	{
		get { return eventHandler; }
	}
	
	public EnemyHandler EnemyHandler
	{
		get { return enemyHandler; }
	}

	public InGameFXHandler FXHandler {
		get { return fxHandler; }
	}
	
	public PathRenderer PathRenderer
	{
		get { return pathRenderer; }
	}
	
	public SocialPlatformManager SocialPlatformManager
	{
		get { return socialPlatformManager; }	
	}
	
	public ScreenshotManager ScreenshotManager
	{
		get { return screenshotManager; }
	}
	
	public CheatManager CheatManager
	{
		get { return cheatManager; }
	}
	
	/// <summary>
	/// A file name relative to persistentDataPath; a non-empty value makes Init deserialize a saved
	/// level from it instead of generating a new map.
	/// </summary>
	public string loadPath;
	/// <summary>
	/// The attribute applies to nextLevelName on the following line; Init resets that field to
	/// "loadscreen" each time it runs.
	/// </summary>
	[HideInInspector]
	
	public string nextLevelName = "loadscreen";
	
	/// <summary>
	/// Switches every hub-specific rule in this class: no fog regeneration on load, an inventory
	/// cap of 3, the clone and mission-select UI, GamePlaySave set to 0, and FinishLevel returning
	/// to the load screen.
	/// </summary>
	public bool HUBMap;
	
	public MapGenerator mapGenerator;
	
	public LootTable NPCShopLootTable;
	
	public LootTable MysteryItemLootTable;
	
	/// <summary>
	/// Depth of the last level. Init overrides it with missionInfo.finalLevel when the mission has
	/// a theme selector. FinishLevel treats levelDepth - 1 == FinalLevel as mission complete, so
	/// with 13 that fires when levelDepth is 14.
	/// </summary>
	public int FinalLevel = 13;
	
	private GameObject uiObject;
	private GameObject levelEndUIObject;
	public GameObject cloneUIObject;
	private GameObject missionSelectObject;
	
	public ItemSpriteTable ItemSpriteTable;

    public BackgroundHandler BackgroundHandler;
	
	[HideInInspector]
	public static float version;
	
	/// <summary>
	/// Cleared and then set by LoadGlobalVariables; ShowStartUpWindows waits on it before choosing
	/// a popup.
	/// </summary>
	private bool globalDataLoaded;
	/// <summary>
	/// True while a TestConnection run is in progress; InitializeNetwork, LoadGlobalVariables and
	/// ShowStartUpWindows each wait on it.
	/// </summary>
	private bool checkingConnection;
	
	public static bool isHD = false;

    public static string currentSpecialEvent = "None";

    /// <summary>
    /// "no" means no event. Any other value, trimmed, names the event: it builds the PlayerPrefs
    /// key that records the message as shown and the localization key of that message.
    /// </summary>
    public static string gekkoEventOn = "no";

    /// <summary>
    /// Compared with DateTime.Now in ShowStartUpWindows; once this time has passed, gekkoEventOn is
    /// switched back to "no".
    /// </summary>
    public static DateTime gekkoEventEndDate=DateTime.Now;

    /// <summary>
    /// Static, so a gift read in one scene remains until LoadGlobalVariables finds another gift
    /// entry.
    /// </summary>
    public static GiftInfo giftItemInfo = new GiftInfo();
	
	/// <summary>
	/// Outcome of the most recent TestConnection; it keeps its default of false until a test
	/// succeeds.
	/// </summary>
	public bool thereIsConnection;
	
	/// <summary>
	/// Drops the references to the handler objects that Init spawned, so the matching accessors
	/// return null afterwards.
	/// </summary>
	void OnDestroy()
	{	
		fogSystem = null;
		heroInstance = null;
		turnHandler = null;
		eventHandler = null;
		fxHandler = null;
		pathRenderer = null;
		screenshotManager = null;
		socialPlatformManager = null;
		cheatManager = null;
	}
	
	/// <summary>
	/// Closes any open analytics session and opens one keyed by build type. Then it runs Init, logs
	/// either level-start or hub-entry events, connects to the social platform if the player opted
	/// in, and releases unused assets.
	/// </summary>
	void Start () {
		

		FlurryAndroid.onEndSession();
            if (BuildInfo.isReleaseBuild)
            {
                Debug.Log("Release build");
                FlurryAndroid.onStartSession("YOUR_FLURRY_RELEASE_API_KEY", false, false);
            }
            else
            {
                Debug.Log("Dev build");
                FlurryAndroid.onStartSession("YOUR_FLURRY_DEV_API_KEY", false, true);
            }
		
		
		// Must run before the logging below, because every event value reads heroInstance or
		// mapInstance, which Init assigns.
		Init ();
		if (!HUBMap) {
			Dictionary<string, string> eventArgsLog=new Dictionary<string, string>();
			eventArgsLog.Add("Distance", heroInstance.levelDepth.ToString());
			eventArgsLog.Add("Crystals", heroInstance.Crystal.ToString());
			eventArgsLog.Add("Theme", mapInstance.theme);
			eventArgsLog.Add("Scrap", heroInstance.scrap.ToString());
			eventArgsLog.Add("MaxHealth", heroInstance.MaxHealth.ToString());
			eventArgsLog.Add("Current Health", heroInstance.Health.ToString());
			eventArgsLog.Add("Gameplay Time", Time.realtimeSinceStartup.ToString());
			// Reads the mission title through the object tagged SceneLoader rather than through
			// this instance's field.
			eventArgsLog.Add("Mission Name",GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().missionInfo.title);
			eventArgsLog.Add("GlobalVarsVersion", version.ToString());
			FlurryReporter.LogEvent("Level Start Info", eventArgsLog);
			
			Dictionary<string, string> eventArgsLogHeroLoadout=new Dictionary<string, string>();
			eventArgsLogHeroLoadout.Add("Level", heroInstance.level.ToString());
			// Armor is logged only when it is present and its amount is above zero; otherwise
			// "None" is logged, and the weapon follows the same rule.
			if(heroInstance.armor!=null && heroInstance.armor.amount>0)
			{
				eventArgsLogHeroLoadout.Add("Armor",heroInstance.armor.itemData.refID);
			}
			else
			{
				eventArgsLogHeroLoadout.Add("Armor","None");
			}
			if(heroInstance.weapon!=null && heroInstance.weapon.amount>0)
			{
				eventArgsLogHeroLoadout.Add("Weapon",heroInstance.weapon.itemData.refID);
			}
			else
			{
				eventArgsLogHeroLoadout.Add("Weapon","None");
			}
			eventArgsLogHeroLoadout.Add("Strength", heroInstance.strength.ToString());
			eventArgsLogHeroLoadout.Add("Wits", heroInstance.wits.ToString());
			eventArgsLogHeroLoadout.Add("Fate", heroInstance.fate.ToString());
			eventArgsLogHeroLoadout.Add("GlobalVarsVersion", version.ToString());
			// Logs the first three inventory slots as Item1 to Item3. A hero holding two items
			// logs their refIDs as Item1 and Item2, and "None" as Item3.
			for(int i=0;i<3;i++)
			{
				if(heroInstance.inventory.Count>i)
				{
					eventArgsLogHeroLoadout.Add("Item"+(i+1).ToString(),heroInstance.inventory[i].itemData.refID);
				}
				else
				{
					eventArgsLogHeroLoadout.Add("Item"+(i+1).ToString(),"None");
				}
			}
			FlurryReporter.LogEvent("Level Start Hero Loadout", eventArgsLogHeroLoadout);
		} else {
			Dictionary<string, string> eventArgsEnterHUB=new Dictionary<string, string>();
			eventArgsEnterHUB.Add("Crystals", heroInstance.Crystal.ToString());
			eventArgsEnterHUB.Add("GlobalVarsVersion", version.ToString());
			eventArgsEnterHUB.Add("HeroLevel", heroInstance.level.ToString());
			FlurryReporter.LogEvent("Hub entered", eventArgsEnterHUB);
		}
		
		 // A UseSocialPlatform pref above zero means the player opted in; connect is called only
		 // when CheckState reports no active connection.
		 if(PlayerPrefs.GetInt("UseSocialPlatform") > 0) {
	        if(!GooglePlayConnection.CheckState()) {
	            Singletone<GooglePlayConnection>.instance.connect();
	        }
	     }
	
		// Clears the suspended-in-play flag once the scene has loaded, then frees assets and
		// memory left over from the previous scene.
		PlayerPrefs.SetInt ("GameSuspendedInPlay", 0);
		Resources.UnloadUnusedAssets();
		GC.Collect();//Trigger for manual Garbage Collection
	}
	
	/// <summary>
	/// Pausing only logs a message. Resuming opens a new analytics session; unlike Start, the
	/// dev-build call here passes false as its third argument.
	/// </summary>
	void OnApplicationPause(bool p) {
		if(p) {
			Debug.Log ("App Suspended");
			Debug.Log("Pausing all");
		}else {
			Debug.Log ("App Unsuspended");
            if(BuildInfo.isReleaseBuild) {
                Debug.Log("Release build");
                FlurryAndroid.onStartSession("YOUR_FLURRY_RELEASE_API_KEY", false, false);
            }else {
                Debug.Log("Dev build");
                FlurryAndroid.onStartSession("YOUR_FLURRY_DEV_API_KEY", false, false);
            }
		}		
	}
	
	//	Loads the scene from disk
	public void Init () {
		// Builds the scene in order: spawn handlers, resolve the mission, read the hero save, then
		// either deserialize a map from HubMapFile or loadPath or generate a new one. It then
		// applies hub rules, links all references, sets up the shop, enters the hero's tile, marks
		// mission objectives and starts the popups.
		Debug.Log("Save path" + Application.persistentDataPath + "/" + HeroInstance.heroSaveFileName);
		// Each handler is a new instance of a cached prefab; the linking further down assumes that
		// every GetComponent call here finds its component.
		turnHandler = ((GameObject)Instantiate(ResourceCache.GetTurnHandlerPrefab())).GetComponent<TurnHandler>();
		eventHandler = ((GameObject)Instantiate(ResourceCache.GetEventHandlerPrefab())).GetComponent<EventHandler>();
		fxHandler = ((GameObject) Instantiate(ResourceCache.GetFXHandlerPrefab())).GetComponent<InGameFXHandler>();
		pathRenderer = ((GameObject) Instantiate(ResourceCache.GetPathRendererPrefab())).GetComponent<PathRenderer>();
		socialPlatformManager = ((GameObject) Instantiate(ResourceCache.GetSocialPlatformManagerPrefab())).GetComponent<SocialPlatformManager>();
		screenshotManager = ((GameObject) Instantiate(ResourceCache.GetScreenshotManagerPrefab())).GetComponent<ScreenshotManager>();
		cheatManager = ((GameObject) Instantiate(ResourceCache.GetCheatManagerPrefab())).GetComponent<CheatManager>();
		
		// The mission comes from the static current mission. If that is missing or has an empty
		// refID, a temporary mission selector is spawned only to find the mission whose refID
		// equals the CurrentMissionIndex pref, and is then destroyed. With no match, an empty
		// MissionInfo is used, so missionInfo is never null after this block.
		missionInfo = MissionSelectorManager.currentMissionInfo;
		if(missionInfo==null || missionInfo.refID==string.Empty){
			GameObject missionSelector=(GameObject)Instantiate(Resources.Load("UI/MissionSelectorPrefab"));
			missionInfo=missionSelector.GetComponent<MissionSelectorManager>().missions.Find(mission=>mission.refID==PlayerPrefs.GetString("CurrentMissionIndex"));
			MissionSelectorManager.currentMissionInfo=missionInfo;
			if(missionInfo==null){
				missionInfo=new MissionInfo();	
			}
			DestroyImmediate(missionSelector);
		}		
		
		Instantiate(ResourceCache.GetDataLogManagerPrefab());
		
		// The tutorial manager is spawned on every load until the FinishedTutorial pref equals 1.
		if( PlayerPrefs.GetInt("FinishedTutorial") != 1 ){
			Instantiate(ResourceCache.GetTutorialManagerPrefab());
		}
		
		// The decrypted hero save parsed into keys; LoadFromFile returns null when the file does
		// not exist, and the branches below test loadedState for null before they use the saved
		// hero.
		Dictionary<string, string> loadedState = JSONHelper.ConvertStringToDict(LoadFromFile(HeroInstance.heroSaveFileName));
		
		string heroString;
		
		Environment environment = Environment.Exterior;
		
		nextLevelName = "loadscreen";
		
		// Loads an existing level. HubMapFile is used whenever it is set; otherwise the encrypted
		// file named by loadPath is used. Either source must contain the keys map, fog,
		// enemyHandler and, for the branch that places a new hero, hero.
		if(loadPath != string.Empty || HubMapFile!=null)
		{
			Dictionary<string, string> loadedObject = HubMapFile!=null ?JSONHelper.ConvertStringToDict( HubMapFile.text) :JSONHelper.ConvertStringToDict( LoadFromFile(loadPath));
			
			mapInstance = MapInstance.DeserializeFromString(loadedObject["map"]);
			mapRenderer = mapInstance.GetComponent<MapRenderer>();
			environment = mapInstance.environment;
			
			fogSystem = FogSystem.DeserializeFromString(loadedObject["fog"]);
			// Map and fog reference each other, and the fog needs the renderer; all three links
			// are set before GenerateFog or DrawFog runs.
			mapInstance.fog = fogSystem;
			fogSystem.mapInstance = mapInstance;
			fogSystem.mapRenderer = mapRenderer;
				
			// Outside the hub the fog is regenerated on top of the deserialized one; the hub keeps
			// the fog exactly as it was stored.
			if(!HUBMap) fogSystem.GenerateFog();
			
			// The saved hero is used only when a save was read, this is not the hub, and the
			// tutorial map is finished. For example, on a first tutorial run FinishedTutorialMap
			// is not 1, so the else branch places a hero at the level's own hero location.
			if(loadedState!=null && !HUBMap && PlayerPrefs.GetInt("FinishedTutorialMap")==1)
			{
				heroInstance = HeroInstance.DeserializeFromString(loadedState["hero"]);
			}
			else
			{
				heroString = loadedObject["hero"];
				
				Dictionary<string, string> heroDictionary = JSONHelper.ConvertStringToDict(heroString);
				// In the hub, a hero save file on disk is reused so the hero's progress carries
				// over; otherwise a new hero is spawned from the prefab. In both cases the
				// position comes from the level data.
				if(HUBMap && File.Exists(Application.persistentDataPath + "/" + HeroInstance.heroSaveFileName))
				{
					heroInstance = HeroInstance.DeserializeFromString(loadedState["hero"]);
				}
				else
				{
					heroInstance = ((GameObject)Instantiate(ResourceCache.GetHeroPrefab())).GetComponent<HeroInstance>();
				}
				heroInstance.GetComponent<LocatableObject>().location = MapCoordinate.FromString(heroDictionary["location"]);
			}

			enemyHandler = EnemyHandler.DeserializeFromString(loadedObject["enemyHandler"]);
		} else
		{
			// Generates a new level: a fresh map prefab, the saved hero if a save was read, or
			// else a new level-1 hero with the Curious status.
			mapInstance = ((GameObject)Instantiate(ResourceCache.GetMapPrefab())).GetComponent<MapInstance>();
			mapRenderer = mapInstance.GetComponent<MapRenderer>();
						
			if(loadedState!=null)
			{
				heroInstance = HeroInstance.DeserializeFromString(loadedState["hero"]);
			}
			else
			{
				heroInstance = ((GameObject)Instantiate(ResourceCache.GetHeroPrefab())).GetComponent<HeroInstance>();
				heroInstance.startingLevel = heroInstance.level = 1;
				heroInstance.Status = new StatusInstance(ResourceCache.GetStatusData("Curious"));
			}
			// Lets components on the hero react to the loaded or created hero; DontRequireReceiver
			// avoids an error when nothing handles the message.
			heroInstance.SendMessage("OnHeroChanged", SendMessageOptions.DontRequireReceiver);
			enemyHandler = ((GameObject)Instantiate(ResourceCache.GetEnemyHandlerPrefab())).GetComponent<EnemyHandler>();

			// The mission's theme selector and final level replace the inspector values only when
			// the mission supplies a selector.
			if(missionInfo.themeSelector!=null)
			{
				themeSelector = missionInfo.themeSelector;
				FinalLevel = missionInfo.finalLevel;
			}
			
			// With FinalLevel 13, a hero at depth 13 gets the last entry of uniqueThemes, while
			// depth 5 gets GetTheme(5). The depth check of 0 keeps a FinalLevel of 0 from matching
			// a hero that has no depth yet.
			if(heroInstance.levelDepth == FinalLevel && heroInstance.levelDepth!=0) {
				mapGenerator.GenerateMap(mapInstance, enemyHandler, Hero, themeSelector.uniqueThemes[themeSelector.uniqueThemes.Count - 1].theme, ResourceCache.GetTilePrefab());
			} else {
				mapGenerator.GenerateMap(mapInstance, enemyHandler, Hero, themeSelector.GetTheme(Hero.levelDepth), ResourceCache.GetTilePrefab());
			}
			
			// Fog is created only after generation, because GenerateFog needs the finished map and
			// renderer linked first.
			fogSystem = ((GameObject)Instantiate(ResourceCache.GetFogPrefab())).GetComponent<FogSystem>();
			mapInstance.fog = fogSystem;
			fogSystem.mapInstance = mapInstance;
			fogSystem.mapRenderer = mapRenderer;
			fogSystem.GenerateFog();
			
			environment = mapInstance.environment;			
		}
		
		// The meta inventory is loaded here so the hub branch below can move overflow items into
		// it.
		MetaGameData metaGameData=GameObject.FindGameObjectWithTag("MetaGameData").GetComponent<MetaGameData>();
		metaGameData.LoadMetaInventory();
		
		Debug.Log ("2");
		// The result of the sound bank load is only logged; loading continues whatever it returns.
		AKRESULT loadSoundBank=AkInMemBankLoader.LoadNonLocalizedBank("ShatteredPlanet.bnk");
		Debug.Log(loadSoundBank);
		// Hub reset: the inventory cap becomes 3, the depth becomes 1, the status returns to
		// Curious, discovered items are forgotten, and the environment is forced to Hub for both
		// the map and the background choice.
		if(HUBMap) {
			heroInstance.maximumInventoryCapacity=3;
			heroInstance.HUBMap=true;
			heroInstance.levelDepth=1;
			heroInstance.Status=new StatusInstance(ResourceCache.GetStatusData("Curious"));
			heroInstance.discoveredItems.Clear();
			ItemSpriteTable.ResetAll();
			environment=mapInstance.environment=Environment.Hub;
			
			ItemSpriteTable.ResetAll();
			
			cloneUIObject = (GameObject) Instantiate(ResourceCache.GetCloneUIPrefab());
			// The Initialize message goes to the CloningVatPanel child, found by its path under
			// the clone UI's Camera.
			cloneUIObject.transform.Find("Camera/CloningVatPanel").SendMessage("Initialize", SendMessageOptions.DontRequireReceiver);
			
			missionSelectObject = (GameObject) Instantiate(ResourceCache.GetMissionSelectPrefab());
			
			AudioManager.TriggerEvent("Play_AmbientHub", AudioManager.instance.gameObject);
			
			// Items flagged discardInHub are collected first and removed in a second loop, so
			// removing them does not shift indices while the first loop scans.
			List<ItemInstance> itemsToDelete=new List<ItemInstance>();
			
			for(int i=0; i<heroInstance.inventory.Count;i++){
				if(heroInstance.inventory[i].itemData.discardInHub){
					itemsToDelete.Add(heroInstance.inventory[i]);
				}
			}
			
			for(int i=0; i<itemsToDelete.Count;i++){
				heroInstance.inventory.Remove(itemsToDelete[i]);
			}
			
			// The JustFinishedGame pref triggers a single achievement report and is cleared and
			// saved straight away, so the report is not sent again.
			if(PlayerPrefs.GetInt("JustFinishedGame")>0){
					Singletone<GooglePlayManager>.instance.reportAchievementById("YOUR_ACHIEVEMENT_ID");
				PlayerPrefs.SetInt("JustFinishedGame",0);
				PlayerPrefs.Save();
			}
			
			// Moves items from the end of the inventory into the meta inventory until the cap is
			// met. A stackable item that matches an existing meta entry adds its amount to that
			// entry; any other item is inserted at the front. With 5 items and a cap of 3, the
			// fifth and then the fourth are moved, and both files are saved.
			if(heroInstance.inventory.Count>heroInstance.maximumInventoryCapacity)
			{
				while(heroInstance.inventory.Count>heroInstance.maximumInventoryCapacity)
				{
					if(metaGameData.metaInventory.Find(it => it.itemData.refID==heroInstance.inventory[heroInstance.inventory.Count-1].itemData.refID)!=null 
					&& heroInstance.inventory[heroInstance.inventory.Count-1].itemData.canBeStacked)
					{
						metaGameData.metaInventory.Find(it => heroInstance.inventory[heroInstance.inventory.Count-1].itemData.refID==it.itemData.refID).amount+=heroInstance.inventory[heroInstance.inventory.Count-1].amount;
					}else
					{
						metaGameData.metaInventory.Insert(0, heroInstance.inventory[heroInstance.inventory.Count-1]);
					}
					heroInstance.inventory.RemoveAt(heroInstance.inventory.Count-1);
				}
				SaveMetaInventory(MetaGameData.metaGameDataFileName);
				SaveHero(HeroInstance.heroSaveFileName);
			}
			// Removes the hero save file in the hub after any overflow save; SaveHero at the end
			// of Init writes a new one.
			if(File.Exists(Application.persistentDataPath + "/" + HeroInstance.heroSaveFileName)) {
				File.Delete(Application.persistentDataPath + "/" + HeroInstance.heroSaveFileName);
			}
			
			// Temporary stat bonuses are cleared on entering the hub.
			heroInstance.tempStrength=0;
			heroInstance.tempWits=0;
			heroInstance.tempFate=0;
		} else {
			// Outside the hub the blight is switched on, which the ground-effect setup further
			// down depends on.
			Blight.Active = true;
			AudioManager.PlayAmbientSound();
		}
		
		Debug.Log ("3");
		// A hero loaded without a status gets Curious, so later code can read Status without a
		// null check.
		if(heroInstance.Status==null)heroInstance.Status=new StatusInstance(ResourceCache.GetStatusData("Curious"));
		// The background is the first entry whose environment matches; a prefab is spawned only
		// when that entry has one.
		GameObject backgroundPrefab = BackgroundHandler.backgrounds.Find(background => background.environment == environment).prefab;
		if(backgroundPrefab != null) {
			Instantiate(backgroundPrefab);
		}
		
		// The coroutines run until their first yield right here, and the rest of their work
		// happens over later frames. Both of them start their own TestConnection.
		StartCoroutine("InitializeNetwork");
		StartCoroutine("LoadGlobalVariables");
		// Runs synchronously, so the hero's name, research, stats and companion are restored
		// before the UI below is created.
		LoadGlobalData();
		
		uiObject = (GameObject) Instantiate(ResourceCache.GetUIPrefab());
		// The UI prefab is told whether this is the hub; DontRequireReceiver means no error is
		// raised if nothing listens.
		uiObject.SendMessage("HUBMap", HUBMap, SendMessageOptions.DontRequireReceiver);
		
		Debug.Log ("4");
		// Links the map, hero, input, turn and event handlers to each other; they are all assigned
		// here, before the tile OnEnter and before any turn is taken.
		mapInstance.enemyHandler = enemyHandler;
		mapInstance.eventHandler = eventHandler;
		mapInstance.hero = heroInstance;
		heroInstance.turnHandler = turnHandler;
		heroInstance.pathRenderer = pathRenderer;
		
		// The input handler sits on the hero's child named "Map Camera", so renaming that child
		// breaks this lookup.
		InputHandler inputHandler = heroInstance.transform.Find("Map Camera").GetComponent<InputHandler>();
		inputHandler.heroInstance = heroInstance;
		inputHandler.map = mapInstance;
		inputHandler.mapRenderer = mapRenderer;
		inputHandler.turnHandler = turnHandler;
		inputHandler.enemyHandler = enemyHandler;
		
		turnHandler.hero = heroInstance;
		turnHandler.eventHandler = eventHandler;
		turnHandler.enemyHandler = enemyHandler;
		turnHandler.groundEffectManager = mapInstance.GetComponent<GroundEffectManager>();
		
		eventHandler.turnHandler = turnHandler;
		eventHandler.hero = heroInstance;
		
		fxHandler.turnHandler = turnHandler;
		
		// The level-up panel is found by its scene name; the level-up effect's end event is aimed
		// at it, and the panel is given the hero and turn handler.
		GameObject levelUpPanel = GameObject.Find("Level Up Panel");
		fxHandler.FXLevelUp.GetComponent<DeactivateFXOnEnd>().triggerEventTarget = levelUpPanel;
		levelUpPanel.GetComponent<LevelUpPanelHandler>().hero = heroInstance;
		levelUpPanel.GetComponent<LevelUpPanelHandler>().turnHandler = turnHandler;
		
		ResourceCache.InitItemData();
		
		mapInstance.SendMessage("OnMapGenerated", SendMessageOptions.DontRequireReceiver);
		fogSystem.DrawFog();
		Debug.Log ("5");
		pathRenderer.Init();
		cheatManager.hero = heroInstance;
		cheatManager.map = mapInstance;
		cheatManager.turnHandler = turnHandler;
		// The debug menu collider is found by its full hierarchy path, which includes the
		// "(Clone)" suffix Unity gives the UI prefab instantiated above.
		cheatManager.menuCollider = GameObject.Find("UI Root (2D)(Clone)/Camera/Anchor(Top Left)/DebugMenuCollider");
		cheatManager.inputHandler = inputHandler;

		// Off the hub, a blight ground effect is added on the hero's starting tile. The first
		// entry of groundEffects is then cast to Blight and flagged as the origin, which relies on
		// the effect just added being at index 0.
		if(Blight.Active && !HUBMap) {
			TileInstance tile = mapInstance.GetTile(heroInstance.GetComponent<LocatableObject>().location);

			if(tile!=null)
			{
				turnHandler.groundEffectManager.AddGroundEffect(null, ((GameObject)Resources.Load("FX/Ground FX/blightGroundEffect")), heroInstance.GetComponent<LocatableObject>().location, 0f);
				((Blight)turnHandler.groundEffectManager.groundEffects[0]).isOrigin = true;
			}
		}

		// The shop offers the first item from each loot table. An amount at or below zero becomes
		// 1, and empty charges are refilled: amount 0 with charges 0 and maxCharges 3 becomes
		// amount 1 with charges 3.
		if(!HUBMap){
			List<ItemInstance> items=NPCShopLootTable.GetItems();
			
			if(items[0].amount<=0)items[0].amount=1;
			if(items[0].currentCharges<=0)items[0].currentCharges=items[0].itemData.maxCharges;
			
			List<ItemInstance> mysteryItem=MysteryItemLootTable.GetItems();
			
			if(mysteryItem[0].amount<=0)mysteryItem[0].amount=1;
			if(mysteryItem[0].currentCharges<=0)mysteryItem[0].currentCharges=mysteryItem[0].itemData.maxCharges;
			
			GameObject.Find("Shop Panel").GetComponent<ShopPanelManager>().normalItem=items[0];
			GameObject.Find("Shop Panel").GetComponent<ShopPanelManager>().mysteryItem=mysteryItem[0];
			GameObject.Find("Shop Panel").GetComponent<ShopPanelManager>().SetupShop(false);
		}
		Debug.Log ("6");
		// Runs the starting tile's enter logic for the hero, as though the hero had just stepped
		// onto it.
		mapInstance.GetTile(heroInstance.GetComponent<LocatableObject>().location).OnEnter(heroInstance.gameObject);
		
		// With the tutorial map finished, the theme is recorded as discovered and the level
		// message is shown. Otherwise the tutorial message and an analytics event go out, and the
		// map's theme string is overwritten with the grasslands biome after generation.
		if(!HUBMap){
			if(PlayerPrefs.GetInt("FinishedTutorialMap")==1){
				DataLogManager.DiscoverTheme(mapInstance.theme);
				MissionSelectorManager.ShowLevelMessage(heroInstance.levelDepth,0);
			}else{
				
				if(TutorialManagerLogic.instance!=null){
					TutorialManagerLogic.ShowTutorialMessage("TutorialLevel_Load");
				}
				
				Dictionary<string, string> eventArgsLogHeroLoadout=new Dictionary<string, string>();
				eventArgsLogHeroLoadout.Add("Gameplay Time", Time.realtimeSinceStartup.ToString());
				eventArgsLogHeroLoadout.Add("GlobalVarsVersion", version.ToString());
				FlurryReporter.LogEvent("Tutorial Level Has Loaded", eventArgsLogHeroLoadout);	
				
				mapInstance.theme="biome_grasslands";
			}
			
			SaveHero(HeroInstance.heroSaveFileName);	
		}else{
			// The hub restores full health. Both branches then save the hero, so the save file
			// reflects the state at the start of the scene.
			heroInstance.health=heroInstance.maxHealth;
			
			if(TutorialManagerLogic.instance!=null){
				TutorialManagerLogic.ShowTutorialMessage("HUBLevel_Load");
			}
			
			SaveHero(HeroInstance.heroSaveFileName);	
		}
		
		
		// Flags one target per objective. For KillEnemy it is the first enemy whose refID matches;
		// for AcquireDestroyItem it is the first placeable whose item refID matches, and the scan
		// stops there.
		for(int i=0; i<missionInfo.missionObjectives.Count;i++){
			if(missionInfo.missionObjectives[i].objectiveType==ObjectiveType.KillEnemy){
				EnemyInstance enemyTarget=enemyHandler.enemies.Find(e => e.refID==missionInfo.missionObjectives[i].refID);
				if(enemyTarget!=null){
					enemyTarget.isMissionObjective=true;
				}
			}else if(missionInfo.missionObjectives[i].objectiveType==ObjectiveType.AcquireDestroyItem){
				for(int j=0;j<mapInstance.placeableObjects.Count;j++){
					ItemPlaceable placeable=mapInstance.placeableObjects[j].GetComponent<ItemPlaceable>();
					if(placeable!=null && placeable.item.itemData.refID==missionInfo.missionObjectives[i].refID){
						placeable.isMissionObjective=true;
						break;
					}
				}
			}
		}
		// Hiding is set up first and visibility is then computed from the hero's location, so only
		// objects near the start are shown.
		mapInstance.setupMapHiding();
		mapInstance.updateVisibleObject(heroInstance.GetComponent<LocatableObject>().location);
		
		AudioManager.PlayExploreMusic();
		
		// Started last, so the popups see a fully built scene; it still waits on its own flags
		// before showing anything.
		StartCoroutine("ShowStartUpWindows");
	}
		
	/// <summary>
	/// Starts a connection test and waits for it to finish; either way it then ends without doing
	/// more.
	/// </summary>
	public IEnumerator InitializeNetwork()
	{
		StartCoroutine("TestConnection");
		while(checkingConnection)
		{
			yield return null;
		}
		if(!thereIsConnection || Application.internetReachability == NetworkReachability.NotReachable)
		{
			yield break;
		}
	}
	
	/// <summary>
	/// Fills the hero's cost charts, event settings and hub gift from global variables. Offline it
	/// uses the cached encrypted globalvars.sav, or the bundled globalvars resource if there is no
	/// cache. Online it downloads the release or dev URL and keeps the download only when it is
	/// newer, falling back to the cache or defaults otherwise.
	/// </summary>
	public IEnumerator LoadGlobalVariables()
	{
		string serializedString = string.Empty;
		
		StartCoroutine("TestConnection");
		while(checkingConnection)
		{
			yield return null;
		}
		// Cleared only after the connection wait, so ShowStartUpWindows keeps waiting until the
		// charts below have been parsed.
		globalDataLoaded = false;
		Dictionary<string, string> elements;
		
		if(!thereIsConnection)
		{
			Debug.Log ("No connection");
			//use the file saved downloaded last version
			if(!CheckIfFileExists(Application.persistentDataPath + "/" + "globalvars.sav"))
			{
				//create a new one with the default values
				Debug.Log ("no data found. Loading default variables");
				serializedString = (Resources.Load("globalvars") as TextAsset).text;
			}else{
				Debug.Log ("data found");
				//already exists
				serializedString = LoadFromFile("globalvars.sav");
			}
			
			elements=JSONHelper.ConvertStringToDict(serializedString);
		}else{
			
			string url=string.Empty;
			
			if(BuildInfo.isReleaseBuild){
				url="https://globalvars-cdn.example/globalvars.txt";
			}else{
				url="https://globalvars-dev.example/globalvars.txt";
			}
			WWW www = new WWW(url);
			
			yield return www;
			
			serializedString = www.data;
			// A request error gives an empty dictionary, so downloaded is false and the fallback
			// branch below loads the cache or the defaults.
			elements = www.error == null ? JSONHelper.ConvertStringToDict(serializedString) : new Dictionary<string, string>();
			// a failed download keeps the vars saved last, else the defaults, as with no connection
			bool downloaded = elements.ContainsKey("version");
			
			// Parsed with the invariant culture, so a value such as "1.5" reads the same on
			// devices whose locale uses a comma as the decimal separator.
			if(downloaded) SceneLoader.version=float.Parse(elements["version"], System.Globalization.CultureInfo.InvariantCulture);
			
			// The download is written to the cache only when no cache exists or it is newer than
			// the stored version. With 3.0 stored, a 3.1 download is written and stored as 3.1,
			// while a 3.0 download takes the else branch and reloads the cache.
			if(downloaded && (!CheckIfFileExists(Application.persistentDataPath + "/" + "globalvars.sav") || SceneLoader.version>PlayerPrefs.GetFloat("version")))
			{			
				System.IO.StreamWriter sw = new System.IO.StreamWriter(Application.persistentDataPath + "/" + "globalvars.sav");						
				sw.Write(StringCipher.Encrypt(serializedString,"SAVE_CIPHER_KEY_PLACEHOLDER"));	
				sw.Flush();
				sw.Close();	
				
				PlayerPrefs.SetFloat("version",SceneLoader.version);
				PlayerPrefs.Save();
			}else{
				serializedString=CheckIfFileExists(Application.persistentDataPath + "/" + "globalvars.sav") ? LoadFromFile("globalvars.sav") : (Resources.Load("globalvars") as TextAsset).text;
				elements=JSONHelper.ConvertStringToDict(serializedString);
				if(elements.ContainsKey("version"))
				PlayerPrefs.SetFloat("version",float.Parse(elements["version"], System.Globalization.CultureInfo.InvariantCulture));
			}
		}
		
		// Each chart is a nested object whose values are parsed as integers into a cost list. A
		// missing chart key or a non-integer value throws before globalDataLoaded is set back to
		// true.
		Dictionary<string, string> healthChart = JSONHelper.ConvertStringToDict(elements["healthChart"]); 
		heroInstance.healthCost = new List<int>();
		foreach(KeyValuePair<string, string> kvPair in healthChart)
		{
			heroInstance.healthCost.Add(int.Parse(kvPair.Value));
		}
		
		Dictionary<string, string> strChart = JSONHelper.ConvertStringToDict(elements["strChart"]); 
		heroInstance.strCost = new List<int>();
		foreach(KeyValuePair<string, string> kvPair in strChart)
		{
			heroInstance.strCost.Add(int.Parse(kvPair.Value));
		}			
		
		Dictionary<string, string> witsChart = JSONHelper.ConvertStringToDict(elements["witsChart"]); 
		heroInstance.witsCost = new List<int>();
		foreach(KeyValuePair<string, string> kvPair in witsChart)
		{
			heroInstance.witsCost.Add(int.Parse(kvPair.Value));
		}

        // Event keys are optional; when one is absent, the static value from earlier stays.
        if (elements.ContainsKey("CurrentSpecialEvent"))
        {
            currentSpecialEvent = elements["CurrentSpecialEvent"];
        }
        if (elements.ContainsKey("gekkoEventOn")) gekkoEventOn = elements["gekkoEventOn"];
        if (elements.ContainsKey("gekkoEventEndDate")) gekkoEventEndDate = DateTime.Parse(elements["gekkoEventEndDate"]);
		
		// The gift is read only in the hub. French and Russian prefer their own key and fall back
		// to the generic one, so French with only GiftItemEvent uses the generic gift; any other
		// language reads only the generic key.
		if(heroInstance.HUBMap)
		{
			string giftItemSerialized=string.Empty;
			switch(Localization.instance.currentLanguage)
			{
				case "French":
				{
					if(elements.ContainsKey("GiftItemEventFR"))
					{
						giftItemSerialized = elements["GiftItemEventFR"];
					}else if(elements.ContainsKey("GiftItemEvent"))
					{
						giftItemSerialized = elements["GiftItemEvent"];
					}
					break;
				}
				case "Russian":
				{
					if(elements.ContainsKey("GiftItemEventRU"))
					{
						giftItemSerialized = elements["GiftItemEventRU"];
					}else if(elements.ContainsKey("GiftItemEvent"))
					{
						giftItemSerialized = elements["GiftItemEvent"];
					}
					break;
				}
				default:
				{
					if(elements.ContainsKey("GiftItemEvent")){ giftItemSerialized = elements["GiftItemEvent"]; }					
					break;
				}
			}

			// giftItemInfo is replaced only when gift text was found; otherwise the earlier static
			// value remains.
			if(giftItemSerialized!=string.Empty)
			{
				giftItemInfo = GiftInfo.DeserializeFromString(giftItemSerialized);
			}
		}
		
		globalDataLoaded = true;
	}
	
	/// <summary>
	/// Waits for the connection test and, when online, for the server time check. In the hub after
	/// the hub tutorial, it also waits for the daily reward check and the global data, then shows
	/// at most one popup. The priority is the event message, then the beta bonus, then an unclaimed
	/// gift, and otherwise the level-up window.
	/// </summary>
	public IEnumerator ShowStartUpWindows () {
		
		while(checkingConnection)
		{
			yield return null;
		}
		
		ServerTimeChecker serverTimeChecker=GetComponent<ServerTimeChecker>();
		
		if(Application.internetReachability != NetworkReachability.NotReachable && thereIsConnection){
			serverTimeChecker.CheckServerTime();
		
			while(serverTimeChecker.isCheckingCurrentTime){
				yield return null;
			}
		}
		
        if(HUBMap && TutorialManagerLogic.CheckForHUBFinished())
		{
			DailyRewardManager dailyRewardManager=GetComponent<DailyRewardManager>();
			
			if(Application.internetReachability != NetworkReachability.NotReachable && thereIsConnection){
				dailyRewardManager.CheckDailyLogin();
				
				while(dailyRewardManager.isCheckingDailyReward){
					yield return null;
				}
			}
			// These checks only log which part of the UI root is missing; the code after them
			// still looks the root up again.
			if(GameObject.FindGameObjectWithTag("UIRoot") == null)
			{
				Debug.Log ("UI root is null");
			} else if(GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRootManager>() == null)
			{
				Debug.Log ("UI root manager is null");
			} else if(GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRootManager>().levelUpPanel==null){
				Debug.Log ("level up panel is null");
			}
			
			while(!globalDataLoaded) yield return null;

            // An event whose end time has passed is switched off in the static field, so it counts
            // as off for the rest of the session.
            if (gekkoEventOn.Trim() != "no")
            {
                Debug.Log("Gekko event on!");
                TimeSpan span = gekkoEventEndDate.Subtract(DateTime.Now);
                if (span.TotalSeconds <= 0)
                {
                    gekkoEventOn = "no";
                }
            }

            // Each event's message is shown once; "<event>_messageShown" set to 1 in PlayerPrefs
            // blocks it on later loads.
            if ((gekkoEventOn.Trim() != "no") && PlayerPrefs.GetInt(gekkoEventOn.Trim() + "_messageShown") != 1)
            {
                PlayerPrefs.SetInt(gekkoEventOn.Trim() + "_messageShown", 1);
                IncomingMessageInfo messageInf = new IncomingMessageInfo(null, Localization.instance.Get("event_message_" + gekkoEventOn.Trim().ToLower()));
                GameObject.FindGameObjectWithTag("UIRoot").SendMessage("ShowIncomingMessage", messageInf, SendMessageOptions.DontRequireReceiver);

            }
            else if (PlayerPrefs.GetInt("BetaBonus") == 1)
            {
                if (betaBonusItem != null)
                {
                    UIRootManager uiRootScript = GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRootManager>();
                    List<IncomingMessageInfo> newMessage = new List<IncomingMessageInfo>();
                    newMessage.Add(new IncomingMessageInfo(null, Localization.Localize("betabonus_line_1").Replace("[HeroName]", heroInstance.heroName)));
                    newMessage.Add(new IncomingMessageInfo(null, Localization.Localize("betabonus_line_2")));
                    uiRootScript.ShowIncomingMessage(newMessage);
                    MetaGameData metaGameData = GameObject.FindGameObjectWithTag("MetaGameData").GetComponent<MetaGameData>();
                    if (metaGameData.metaInventory.Find(x => x.itemData.refID == betaBonusItem.itemData.refID) != null)
                    {
                        metaGameData.metaInventory.Find(x => x.itemData.refID == betaBonusItem.itemData.refID).amount += 3;
                    }
                    else
                    {
                        ItemInstance giftItem = new ItemInstance();
                        betaBonusItem.amount = 3;
                        metaGameData.metaInventory.Insert(0, betaBonusItem);
                    }
                    metaGameData.SaveMetaInventory();
                }
                PlayerPrefs.SetInt("BetaBonus", 0);
            }
            else if (giftItemInfo.giftID != string.Empty && PlayerPrefs.GetInt(giftItemInfo.giftID) != 1)
            {
                UnityEngine.Object[] assets = Resources.LoadAll("Items", typeof(ItemData));
                ItemInstance giftItem = new ItemInstance();
                MetaGameData metaGameData = GameObject.FindGameObjectWithTag("MetaGameData").GetComponent<MetaGameData>();
                giftItem.amount = 0;

                // Searches every ItemData under Resources/Items for the gift's refID. When none
                // matches, amount stays 0 and nothing is added, but the gift ID is still marked as
                // received below.
                for (int i = 0; i < assets.Length; i++)
                {
                    if (((ItemData)assets[i]).refID == giftItemInfo.giftedItemRefID)
                    {
                        giftItem.itemData = (ItemData)assets[i];
                        giftItem.amount = giftItemInfo.amount;
                        break;
                    }
                }

                if (giftItem.amount != 0)
                {
                    metaGameData.metaInventory.Insert(0, giftItem);
                    metaGameData.SaveMetaInventory();
                    GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRootManager>().ShowGiftWindow(giftItemInfo, giftItem.itemData.spriteName);
                }

                PlayerPrefs.SetInt(giftItemInfo.giftID, 1);
            }
            else{
                // When no other popup applies, the level-up window is shown.
                GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRootManager>().levelUpPanel.SendMessage("ShowLevelUpWindow", SendMessageOptions.DontRequireReceiver);
            }
        }
    }
	
	/// <summary>
	/// Without reachability the result is false at once. Otherwise it pings a fixed address and
	/// adds up deltaTime each frame: more than 2 seconds means no connection, and a ping that
	/// finishes within 2 seconds counts as a connection. The outer loop runs only once because of
	/// the yield break.
	/// </summary>
	public IEnumerator TestConnection()
	{
		checkingConnection=true;
		if(Application.internetReachability==NetworkReachability.NotReachable)
		{
			thereIsConnection=false;
			checkingConnection=false;
			yield break;
		}
		float timeTaken = 0.0f;
		float maxTime=2.0f;
		while(true)
		{				
			Ping testPing=new Ping("74.125.224.72");
			timeTaken = 0.0f;
			while (!testPing.isDone)
			{
				timeTaken += 
		                Time.deltaTime;
		 
				if (timeTaken > maxTime) 
				{
					thereIsConnection=false;
					checkingConnection=false;
					break;
				}
				yield return null;
			}
			if (timeTaken <= maxTime)
			{
				thereIsConnection=true;
				checkingConnection=false;
			}
			yield break;
		}
	}
	
	/// <summary>
	/// Wraps the hero's serialized form under a "hero" key, which is the key Init reads from
	/// loadedState. It is encrypted and overwrites the file under persistentDataPath, and
	/// GamePlaySave is set to 0 in the hub and to 1 in a level.
	/// </summary>
	public void SaveHero(string path)
	{
		string serializedString = "{";
		serializedString = serializedString + "hero : " + heroInstance.SerializeToString();
		serializedString += "}";
		
		Debug.Log(Application.persistentDataPath + "/" + path);
		
		System.IO.StreamWriter sw = new System.IO.StreamWriter(Application.persistentDataPath + "/" + path);		
        sw.Write(StringCipher.Encrypt(serializedString,"SAVE_CIPHER_KEY_PLACEHOLDER"));
        sw.Flush();
        sw.Close();
		
		if(HUBMap) {
			PlayerPrefs.SetInt("GamePlaySave", 0);
		}else {
			PlayerPrefs.SetInt("GamePlaySave", 1);
		}
	}
	
	//saves hero data and other stuff
	public void SaveGlobalData()
	{
		// Writes hero progress as key : value pairs. The companion is written only if present, and
		// the animation manager's own fragment is appended, followed by the purchased item list.
		// With items a and b the list text "[a, b, " is trimmed to "[a, b" before "]" is added. It
		// is then encrypted to globalDataFileName and the data log is saved.
		Debug.Log ("Saving global data");
		string serializedString = "{";
		
		if(heroInstance!=null)
		{
			serializedString = serializedString + "heroName : " + heroInstance.heroName.ToString() + ", ";
			serializedString = serializedString + "researchLevel : " + heroInstance.researchLevel.ToString() + ", ";
			serializedString = serializedString + "researchXP : " + heroInstance.researchXP.ToString() + ", ";
			serializedString = serializedString + "scrap : " + heroInstance.scrap + ", ";
			
			//saves the current companion
			if(heroInstance.companion != null) {
				serializedString = serializedString + "companion" + " : " + heroInstance.companion.SerializeToString() + ", ";
			}
			
			serializedString = serializedString + "strength : " + heroInstance._strength + ", ";
			serializedString = serializedString + "wits : " + heroInstance._wits + ", ";
			serializedString = serializedString + "fate : " + heroInstance._fate + ", ";
			serializedString = serializedString + "maxHealth : " + heroInstance.maxHealth + ", ";
			serializedString = serializedString + "level : " + heroInstance.level + ", ";
			serializedString = serializedString + "crystalStandardMultiplier : " + heroInstance.crystalStandardMultiplier + ", ";
			
			HeroAnimationManager heroAnimationManager=heroInstance.GetComponent<HeroAnimationManager>();
			
			if(heroAnimationManager!=null){
				serializedString = serializedString + heroInstance.GetComponent<HeroAnimationManager>().SerializeToString() + ", ";
			}
		}else
		{
			// Without a hero, no hero keys are written, and LoadGlobalData then keeps the hero's
			// current values for them.
			Debug.LogError("It's trying to save hero data when there is no hero instance!");
		}
		
		//purchased items
		serializedString+="purchasedItems"+":[";
		foreach(string itemRefID in IAPShopHandler.purchasedPermanentItems)
		{
			serializedString+=itemRefID+", ";
		}
		serializedString=serializedString.TrimEnd(new char[] {',', ' '});
		serializedString+="]";
		serializedString += "}";
		
		System.IO.StreamWriter sw = new System.IO.StreamWriter(Application.persistentDataPath + "/" + globalDataFileName);				
		sw.Write(StringCipher.Encrypt(serializedString,"SAVE_CIPHER_KEY_PLACEHOLDER"));				
		sw.Flush();
		sw.Close();
		SaveDataLog(DataLogManager.SaveFileName);
	}
	
	//loads from file saved global data
	public void LoadGlobalData()
	{
		// Sets up the data log and empties the purchased list before refilling it, so repeated
		// loads do not add duplicates. Each key is applied only when present. When the file is
		// missing, the hero gets the name "Clone 001", research level 1 and XP 0.
		DataLogManager.SetupDataLog();
		IAPShopHandler.purchasedPermanentItems.Clear();
		// The text is read before the existence check; it is parsed only inside the File.Exists
		// branch, where LoadFromFile has returned the decrypted content.
		string serializedString = LoadFromFile(globalDataFileName);
		string globalDataFilePathAndName = Application.persistentDataPath + "/" + globalDataFileName;
		HeroAnimationManager heroAnimManager=heroInstance.GetComponent<HeroAnimationManager>();
		
		if(File.Exists(globalDataFilePathAndName))
		{
			Dictionary<string, string> elements = JSONHelper.ConvertStringToDict(serializedString); 
			
			if(elements.ContainsKey("heroName"))heroInstance.heroName = elements["heroName"];
            // The research level and XP are also copied to the starting fields, which Init does
            // not otherwise set.
            if (elements.ContainsKey("researchLevel")) heroInstance.researchLevel = heroInstance.startingResearchLevel = System.Convert.ToInt32(elements["researchLevel"]);
            if (elements.ContainsKey("researchXP")) heroInstance.researchXP = heroInstance.startingResearchXP = System.Convert.ToInt32(elements["researchXP"]); 
			if(elements.ContainsKey("scrap")) heroInstance.scrap = System.Convert.ToInt32(elements["scrap"]);
			if(elements.ContainsKey("companion")) heroInstance.companion = CompanionInstance.DeserializeFromString(elements["companion"]);
			
			if(elements.ContainsKey("strength")) heroInstance._strength = System.Convert.ToInt32(elements["strength"]);
			if(elements.ContainsKey("wits"))heroInstance._wits = System.Convert.ToInt32(elements["wits"]);
			if(elements.ContainsKey("fate"))heroInstance._fate = System.Convert.ToInt32(elements["fate"]);
			
			if(elements.ContainsKey("maxHealth"))heroInstance.maxHealth = System.Convert.ToInt32(elements["maxHealth"]);
			if(elements.ContainsKey("level"))heroInstance.level = System.Convert.ToInt32(elements["level"]);
			// The multiplier is parsed as a decimal and then cast to float.
			if(elements.ContainsKey("crystalStandardMultiplier"))heroInstance.crystalStandardMultiplier = (float)Convert.ToDecimal(elements["crystalStandardMultiplier"]);
			
			if(elements.ContainsKey("purchasedItems")){
				List<string> items=JSONHelper.ConvertStringToList(elements["purchasedItems"]);
				foreach(string itemRefID in items){
					IAPShopHandler.purchasedPermanentItems.Add(itemRefID);
				}
			}
			// The animation manager is given the whole global data string, not a single key,
			// through a static call.
			HeroAnimationManager.DeserializeFromString(serializedString);
		}
		else
		{
			heroInstance.heroName = "Clone 001";
            heroInstance.researchLevel = heroInstance.startingResearchLevel = 1;
            heroInstance.researchXP = heroInstance.startingResearchXP = 0;
		}
	}
	
	/// <summary>
	/// Serializes the MetaGameData found by its tag and writes it encrypted to the given name under
	/// persistentDataPath, replacing any earlier file.
	/// </summary>
	public void SaveMetaInventory(string path)
	{
		MetaGameData metaGameData=GameObject.FindGameObjectWithTag("MetaGameData").GetComponent<MetaGameData>();
		string serializedString = metaGameData.SerializeToString();
		
		System.IO.StreamWriter sw = new StreamWriter(Application.persistentDataPath + "/" + path);
        sw.Write(StringCipher.Encrypt(serializedString,"SAVE_CIPHER_KEY_PLACEHOLDER"));
        sw.Flush();
        sw.Close();
	}
	
	/// <summary>
	/// Returns the decrypted meta inventory text, or null if the file does not exist.
	/// </summary>
	public string LoadMetaInventory(string path)
	{		
		return LoadFromFile(path);
	}
	
	/// <summary>
	/// Writes the data log encrypted; SaveGlobalData calls this each time it saves.
	/// </summary>
	public void SaveDataLog(string path)
	{
		string serializedString = DataLogManager.SerializeToString();
		
		System.IO.StreamWriter sw = new StreamWriter(Application.persistentDataPath + "/" + path);
        sw.Write(StringCipher.Encrypt(serializedString,"SAVE_CIPHER_KEY_PLACEHOLDER"));
        sw.Flush();
        sw.Close();
	}
	
	/// <summary>
	/// Returns the decrypted data log text, or null if the file does not exist.
	/// </summary>
	public string LoadDataLog(string path)
	{		
		return LoadFromFile(path);
	}

    public void RemoveGlyph()
    {

        // Every glyph chunk is collected first and removed afterwards, so removing items does not
        // disturb the search through the inventory.
        List<ItemInstance> glyphsToBeRemoved = heroInstance.inventory.FindAll(tempItem => tempItem.itemData.refID == "item_glyph_chunk");

        foreach (ItemInstance glyph in glyphsToBeRemoved)
        {
            heroInstance.RemoveFromInventory(glyph);
        }
    }

    /// <summary>
    /// In the hub it logs the loadout, stops the hub sounds and loads the load screen. In a level
    /// it stops the music. Past the final level it plays the completion animation, resets the depth
    /// to 0 and saves global data; otherwise it shows the level-end UI and hides the main UI.
    /// </summary>
    public void FinishLevel() {
		if(HUBMap) {
			Dictionary<string, string> eventArgsLogHeroLoadout=new Dictionary<string, string>();
			eventArgsLogHeroLoadout.Add("Level", heroInstance.level.ToString());
			if(heroInstance.armor!=null && heroInstance.armor.amount>0)
			{
				eventArgsLogHeroLoadout.Add("Armor",heroInstance.armor.itemData.refID);
			}
			else
			{
				eventArgsLogHeroLoadout.Add("Armor","None");
			}
			if(heroInstance.weapon!=null && heroInstance.weapon.amount>0)
			{
				eventArgsLogHeroLoadout.Add("Weapon",heroInstance.weapon.itemData.refID);
			}
			else
			{
				eventArgsLogHeroLoadout.Add("Weapon","None");
			}
			eventArgsLogHeroLoadout.Add("Strength", heroInstance.strength.ToString());
			eventArgsLogHeroLoadout.Add("Wits", heroInstance.wits.ToString());
			eventArgsLogHeroLoadout.Add("Fate", heroInstance.fate.ToString());
			eventArgsLogHeroLoadout.Add("GlobalVarsVersion", version.ToString());
			for(int i=0;i<3;i++)
			{
				if(heroInstance.inventory.Count>i)
				{
					eventArgsLogHeroLoadout.Add("Item"+(i+1).ToString(),heroInstance.inventory[i].itemData.refID);
				}
				else
				{
					eventArgsLogHeroLoadout.Add("Item"+(i+1).ToString(),"None");
				}
			}
			FlurryReporter.LogEvent("HUB Left Player Info", eventArgsLogHeroLoadout);
			AudioManager.TriggerEvent("Stop_AmbientHub", AudioManager.instance.gameObject);
			AudioManager.TriggerEvent("Stop_ZekIdle", AudioManager.instance.gameObject);
			Application.LoadLevel("loadscreen");
		} else {
			AudioManager.StopAmbientSound();
			AudioManager.StopExploreMusic();
			AudioManager.StopCombatMusic();
			
			if(heroInstance.levelDepth-1 == FinalLevel) {
				GameObject.FindGameObjectWithTag("UIRoot").SendMessage("MissionCompleteAnimation", SendMessageOptions.DontRequireReceiver);
				heroInstance.levelDepth=0;
				SaveGlobalData();
			} else {
				levelEndUIObject = (GameObject) Instantiate(Resources.Load("UI/LevelEndUI"), Vector3.zero, Quaternion.identity);
				uiObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Only the hub creates cloneUIObject, so elsewhere this does nothing. While the clone UI is
	/// open, turns are locked.
	/// </summary>
	public void ActivateCloneUI() {
		if(cloneUIObject) {
			turnHandler.lockTurn = true;
			cloneUIObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Unlocks turns and hides the clone UI, then asks the main UI to bring back its essential
	/// elements.
	/// </summary>
	public void DeactivateCloneUI() {
		if(cloneUIObject) {
			turnHandler.lockTurn = false;
			cloneUIObject.SetActive(false);
			uiObject.SendMessage("EnableEssentialUI", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// Writes the map, fog and enemyHandler keys that Init reads when loading a level from
	/// loadPath. The hero is not included; SaveHero stores it separately.
	/// </summary>
	public void SaveToFile(string path)
	{
		string serializedString = "{";
		serializedString = serializedString + "map : " + mapInstance.SerializeToString() + ", ";
		serializedString = serializedString + "fog : " + fogSystem.SerializeToString() + ", ";
		serializedString = serializedString + "enemyHandler : " + enemyHandler.SerializeToString();
		serializedString += "}";
		
		System.IO.StreamWriter sw = new System.IO.StreamWriter(Application.persistentDataPath + "/" + path);
        sw.Write(StringCipher.Encrypt(serializedString,"SAVE_CIPHER_KEY_PLACEHOLDER"));
        sw.Flush();
        sw.Close();
	}
	
	/// <summary>
	/// Takes a name relative to persistentDataPath and returns null when the file is missing. With
	/// encrypted true the content is decrypted with the same key the save methods use.
	/// </summary>
	public string LoadFromFile(string path, bool encrypted)
	{
		string target = Application.persistentDataPath + "/" + path;
		if(File.Exists(target))
		{
			StreamReader sr = new StreamReader(target);
			string loaded = sr.ReadToEnd();
			sr.Close();
			if(encrypted)
			{
				return StringCipher.Decrypt(loaded,"SAVE_CIPHER_KEY_PLACEHOLDER");
			}
			return loaded;
		}
		return null;
	}
	
	/// <summary>
	/// Shorthand for the encrypted read, which every save file in this class needs because each is
	/// written through StringCipher.Encrypt.
	/// </summary>
	public string LoadFromFile(string path)
	{
		return LoadFromFile(path, true);
	}
	
	/// <summary>
	/// Unlike LoadFromFile, this takes a full path, so callers add persistentDataPath themselves.
	/// </summary>
	public bool CheckIfFileExists(string path)
	{
		FileInfo fileInfo= new FileInfo(path);
		
		if(fileInfo==null || !fileInfo.Exists){
			return false;
		}else{
			return true;
		}
	}
	
	/// <summary>
	/// The path is relative to a Resources folder and given without an extension; Resources.Load
	/// returns null when nothing matches, and the ToString call then throws.
	/// </summary>
	public string LoadFromFileInResources(string path)
	{
		TextAsset serializedFile = (Resources.Load(path) as TextAsset); 
		
		return serializedFile.ToString();
	}
}
