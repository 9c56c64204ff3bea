/*
 * Draws an in-game debug panel with Unity's immediate-mode GUI that edits the hero, the map, save
 * files, preferences and store purchases while the game runs. Start stores the release flag and
 * finds the scene loader once. OnGUI then rebuilds every button on each GUI event and handles a
 * click inside that same call. The one exception is purchase consumption, which is handed to a
 * coroutine that spaces its calls over time. The panel is drawn only when the build is not a
 * release build and debug is set, and it is hidden by disabling this component.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class CheatManager : MonoBehaviour {

    
    
    /// <summary>
    /// Copied from BuildInfo in Start; when true, OnGUI draws nothing whatever debug is set to.
    /// </summary>
    private bool isRelease;

    /// <summary>
    /// Inspector switch; together with a non-release build it gates both the Twitter lookup in
    /// Start and the whole panel in OnGUI.
    /// </summary>
    public bool debug;
    public HeroInstance hero;
    public MapInstance map;
    public InputHandler inputHandler;
    public TurnHandler turnHandler;
    public GameObject menuCollider;
    public SceneLoader sceneLoader;
    public Twitter twitter;

    /// <summary>
    /// Static, so every instance shares it; within this class it is only ever set to false, by the
    /// DEBUG button.
    /// </summary>
    public static bool MenuOpen = false;

    void Start(){
        isRelease = BuildInfo.isReleaseBuild;
        // FindGameObjectWithTag returns null when no object has the tag, and GetComponent would
        // then fail, so a SceneLoader-tagged object must exist before Start runs.
        sceneLoader = GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>();
        if (!isRelease)
        {
            if (debug)
            {
                twitter = Twitter.instance;
            }
        }
    }
	void OnGUI () {
        if (!isRelease)
        {
            if (debug)
            {
                // Immediate-mode layout needs each Begin matched by an End within the same call;
                // every button below sits inside this vertical group, with some rows nested in
                // horizontal groups.
                GUILayout.BeginVertical();
                if (GUILayout.Button("DEBUG", GUILayout.MinWidth(100), GUILayout.MinHeight(30)))
                {
                    MenuOpen = false;
                    // Disabling the component stops Unity from calling OnGUI, which is what hides
                    // the panel; CheatMenuActivator sets enabled back to true after a long press.
                    this.enabled = false;
                }
                if (GUILayout.Button("RESET CHARACTER", GUILayout.MinWidth(100), GUILayout.MinHeight(30)))
                {
                    // Removes the hero, global, data log and meta game save files from the
                    // persistent data folder; File.Delete does not throw for a missing file, so
                    // the reset can be pressed again on an already empty profile.
                    File.Delete(Application.persistentDataPath + "/" + HeroInstance.heroSaveFileName);
                    File.Delete(Application.persistentDataPath + "/" + SceneLoader.globalDataFileName);
                    File.Delete(Application.persistentDataPath + "/" + DataLogManager.SaveFileName);
                    File.Delete(Application.persistentDataPath + "/" + MetaGameData.metaGameDataFileName);
                    // PlayerPrefs are stored apart from these files, so this preference has to be
                    // cleared separately for it to match the emptied save data.
                    PlayerPrefs.SetInt("ConsumableDefaultsApplied", 0);

                    Debug.Log("Loading new level");
                    // Switches straight to the hub load screen, so play continues from the deleted
                    // save state instead of from the scene that was open.
                    Application.LoadLevel("hubloadscreen");
                }
                if (GUILayout.Button("LOAD NEXT LEVEL", GUILayout.MinWidth(100), GUILayout.MinHeight(30)))
                {   
                    hero.FinishLevel("loadscreen");
                }
                if (GUILayout.Button("HEAL", GUILayout.MinWidth(100), GUILayout.MinHeight(30)))
                {
                    hero.health = hero.maxHealth;
                }

                GUILayout.BeginHorizontal();
                // Each stat is raised only up to a floor and never lowered: a tempStrength of 55
                // stays 55, while a tempWits of 12 becomes 40.
                if (GUILayout.Button("ALL STATS MEDIUM", GUILayout.MinWidth(100), GUILayout.MinHeight(30)))
                {
                    if (hero.tempStrength < 40)
                        hero.tempStrength = 40;
                    if (hero.tempWits < 40)
                        hero.tempWits = 40;
                    // Health is changed only when max health is raised, and then it is filled to
                    // the new maximum; a hero with max health 120 keeps both max and current
                    // health. The check reads the maxHealth field but writes through the MaxHealth
                    // property.
                    if (hero.maxHealth < 100)
                    {
                        hero.MaxHealth = 100;
                        hero.health = 100;
                    }
                    if (hero.tempFate < 10)
                        hero.tempFate = 10;
                }
                if (GUILayout.Button("ALL STATS HIGH", GUILayout.MinWidth(100), GUILayout.MinHeight(30)))
                {
                    if (hero.tempStrength < 80)
                        hero.tempStrength = 80;
                    if (hero.tempWits < 80)
                        hero.tempWits = 80;
                    // Same floor rule as the medium button at 200: a hero with max health 150 ends
                    // with max health 200 and health 200, even if health was 10.
                    if (hero.maxHealth < 200)
                    {
                        hero.MaxHealth = 200;
                        hero.health = 200;
                    }
                        
                    if (hero.tempFate < 20)
                        hero.tempFate = 20;
                }
                // The label is rebuilt on every GUI event, so it always shows the current
                // invincibility state.
                if (GUILayout.Button("INVINCIBILITY " + (hero.isInvincible ? "ON" : "OFF"), GUILayout.MinWidth(100), GUILayout.MinHeight(30)))
                {
                    hero.isInvincible = !hero.isInvincible;
                }
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                if (GUILayout.Button("KILL ALL ENEMIES", GUILayout.MinWidth(100), GUILayout.MinHeight(30)))
                {
                    KillAllEnemies();
                }
                if (GUILayout.Button("KILL Player", GUILayout.MinWidth(100), GUILayout.MinHeight(30)))
                {
                    hero.Die(DeathType.Normal);
                }
                GUILayout.EndHorizontal();

                // Sets every entry in all eight DataLogManager lists to newly discovered,
                // including entries already seen; nothing is saved here, so whether this persists
                // depends on DataLogManager.
                if (GUILayout.Button("Complete Datalog", GUILayout.MinWidth(100), GUILayout.MinHeight(30)))
                {
                    foreach (DataLogEntry i in DataLogManager.armorList)
                    {
                        i.status = DataLogEntry.DataEntryStatus.newlyDiscovered;
                    }

                    foreach (DataLogEntry i in DataLogManager.weaponsList)
                    {
                        i.status = DataLogEntry.DataEntryStatus.newlyDiscovered;
                    }

                    foreach (DataLogEntry i in DataLogManager.consumablesList)
                    {
                        i.status = DataLogEntry.DataEntryStatus.newlyDiscovered;
                    }

                    foreach (DataLogEntry i in DataLogManager.enemyList)
                    {
                        i.status = DataLogEntry.DataEntryStatus.newlyDiscovered;
                    }

                    foreach (DataLogEntry i in DataLogManager.eventsList)
                    {
                        i.status = DataLogEntry.DataEntryStatus.newlyDiscovered;
                    }

                    foreach (DataLogEntry i in DataLogManager.themesList)
                    {
                        i.status = DataLogEntry.DataEntryStatus.newlyDiscovered;
                    }

                    foreach (DataLogEntry i in DataLogManager.gunsList)
                    {
                        i.status = DataLogEntry.DataEntryStatus.newlyDiscovered;
                    }

                    foreach (DataLogEntry i in DataLogManager.companionsList)
                    {
                        i.status = DataLogEntry.DataEntryStatus.newlyDiscovered;
                    }
                }

                GUILayout.BeginHorizontal();
                if (GUILayout.Button("1000 SCRAP", GUILayout.MinWidth(100), GUILayout.MinHeight(30)))
                    hero.Scrap += 1000;
                if (GUILayout.Button("100 Crystal", GUILayout.MinWidth(100), GUILayout.MinHeight(30)))
                    hero.Crystal += 100;
                GUILayout.EndHorizontal();

                // Scrap, Crystal and GekkoCredits are changed through their properties, so any
                // logic in those setters runs.
                if (GUILayout.Button("100 Gekko", GUILayout.MinWidth(100), GUILayout.MinHeight(30)))
                    hero.GekkoCredits += 100;

                if (GUILayout.Button("Get All items", GUILayout.MinWidth(100), GUILayout.MinHeight(30)))
                {
                    // Items are added to the meta inventory found on the object tagged
                    // MetaGameData, not to the hero.
                    MetaGameData m = GameObject.FindGameObjectWithTag("MetaGameData").GetComponent<MetaGameData>();
                    // Loads every ItemData asset under the Items resources folder, so the cast
                    // below yields an ItemData for each entry.
                    Object[] allItems = Resources.LoadAll("Items", typeof(ItemData));
                    foreach(UnityEngine.Object o in allItems)
                    {
                        ItemInstance newInstance = new ItemInstance();
                        ItemData newData = o as ItemData;

                        // Mysterious items and items that are not shippable are skipped. Every
                        // other item is added with full charges and an amount of 1, and nothing
                        // checks the existing inventory, so pressing the button twice adds each
                        // item twice.
                        if (newData.isMysterious)
                            continue;
                        if (!newData.ShippableItem)
                            continue;

                        newInstance.itemData = newData;
                        newInstance.currentCharges = newInstance.itemData.maxCharges;
                        newInstance.amount = 1;

                        m.metaInventory.Add(newInstance);
                    }

                    // Saved once after the loop, so the inventory is written a single time however
                    // many items were added.
                    m.SaveMetaInventory();
                }

                GUILayout.BeginHorizontal();
                GUILayout.Label("Delay ", GUILayout.MinWidth(60), GUILayout.MinHeight(30));
                if (GUILayout.Button("+", GUILayout.MinWidth(30), GUILayout.MinHeight(30)))
                {
                    // Nothing limits the value, so repeated presses of the minus button can take
                    // delayAmount below zero. Float steps of 0.1 also gather rounding error that
                    // shows in the label.
                    inputHandler.delayAmount += 0.1f;
                }
                GUILayout.Label(inputHandler.delayAmount.ToString());
                if (GUILayout.Button("-", GUILayout.MinWidth(30), GUILayout.MinHeight(30)))
                {
                    inputHandler.delayAmount -= 0.1f;
                }
                GUILayout.EndHorizontal();

                if (GUILayout.Button("BLIGHT " + (Blight.Active ? "ON" : "OFF"), GUILayout.MinWidth(100), GUILayout.MinHeight(30)))
                {
                    Blight.Active = !Blight.Active;
                }


                // GetInt returns 0 for a missing key, so a fresh install shows OFF and the first
                // press sets the value to 1.
                if (GUILayout.Button("FinishedTutorial " + (PlayerPrefs.GetInt("FinishedTutorial") == 1 ? "ON" : "OFF"), GUILayout.MinWidth(100), GUILayout.MinHeight(30)))
                {
                    if (PlayerPrefs.GetInt("FinishedTutorial") == 1)
                        PlayerPrefs.SetInt("FinishedTutorial", 0);
                    else
                        PlayerPrefs.SetInt("FinishedTutorial", 1);
                }


                if (GUILayout.Button("Pass Turn", GUILayout.MinWidth(100), GUILayout.MinHeight(30)))
                {
                    // Clears both turn flags directly on the TurnHandler instead of going through
                    // the normal turn flow; the asset unload that follows has nothing to do with
                    // the turn.
                    turnHandler.lockTurn = false;
                    turnHandler.turnStillProcessing = false;
                    Resources.UnloadUnusedAssets();
                }
                if (GUILayout.Button("Log in to Social platform", GUILayout.MinWidth(100), GUILayout.MinHeight(30)))
                {
                    // Connects to Google Play only when not already connected, then asks for the
                    // achievements UI within the same click.
                    if (!GooglePlayConnection.CheckState())
                    {
                        Singletone<GooglePlayConnection>.instance.connect();
                    }

                    Singletone<GooglePlayManager>.instance.showAchivmentsUI();
                }
                GUILayout.BeginHorizontal();
                if (GUILayout.Button("Show leaderboard", GUILayout.MinWidth(100), GUILayout.MinHeight(30)))
                {
                    if (!GooglePlayConnection.CheckState())
                    {
                        Singletone<GooglePlayConnection>.instance.connect();
                    }

                    Singletone<GooglePlayManager>.instance.showLeaderBoardsUI();
                    
                }
                if (GUILayout.Button("Report to leaderboard", GUILayout.MinWidth(100), GUILayout.MinHeight(30)))
                {
                    // Reports the hero's score first, then opens the leaderboard UI for the given
                    // id.
                    hero.ReportScore();
                    Singletone<GooglePlayManager>.instance.showLeaderBoardsUI("YOUR_LEADERBOARD_ID");
                }
                GUILayout.EndHorizontal();
                if (GUILayout.Button("Reset Playerprefs", GUILayout.MinWidth(100), GUILayout.MinHeight(30)))
                {
                    // Wipes every key, including FinishedTutorial and ConsumableDefaultsApplied,
                    // and Save writes the change to disk at once.
                    PlayerPrefs.DeleteAll();
                    PlayerPrefs.Save();
                }

                if (GUILayout.Button("Consume purchases", GUILayout.MinWidth(100), GUILayout.MinHeight(30)))
                {
                    // Started by name, so the string must match the coroutine method exactly.
                    StartCoroutine("ConsumeAllPermanentItems");   
                }
                GUILayout.EndVertical();
            }
        }
	}
    /// <summary>
    /// Consumes each purchase in the Android inventory by its SKU, waiting 0.2 seconds after each
    /// one. When the loop ends it sends a message to the IAP shop panel under the UI root. With
    /// three purchases the messages arrive after about 0.6 seconds.
    /// </summary>
    IEnumerator ConsumeAllPermanentItems()
    {
        AndroidInventory inventory = Singletone<AndroidInAppPurchaseManager>.instance.Inventory;
        foreach (GooglePurchaseTemplate purchase in inventory.purchases)
        {
            Debug.Log("Attempting to consume " + purchase.SKU);
            GPaymnetManagerExample.consume(purchase.SKU);
            yield return new WaitForSeconds(0.2f);
        }
        Debug.Log("Consuming finished");

        // DontRequireReceiver means nothing is logged when the shop panel has no method by that
        // name.
        GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRootManager>().IAPShopPanel.SendMessage("Consumign complete", 
            SendMessageOptions.DontRequireReceiver);
    }
    /// <summary>
    /// Calls Die with the normal death type on each non-null enemy in the map's enemy handler;
    /// Count is read again on every pass instead of being stored once.
    /// </summary>
    void KillAllEnemies()
    {
        Debug.Log(map.enemyHandler.enemies.Count);
        for (int i = 0; i < map.enemyHandler.enemies.Count; i++)
        {
            if (map.enemyHandler.enemies[i] != null)
            {
                map.enemyHandler.enemies[i].Die(DeathType.Normal);
            }
        }
    }
	
}
