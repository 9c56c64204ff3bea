/*
 * Drives the data log window: eight tabs (themes, enemies, events, companions, weapons, armor,
 * consumables, guns), each backed by one static list on DataLogManager, with the tab index
 * doubling as the entry-type code. TabClicked destroys and respawns the grid icons for the chosen
 * tab, and ResetIcons later re-pushes current statuses into those icons in the same order.
 * IconClicked fills the detail pane and moves entries from newlyDiscovered to discovered, while
 * EntryDiscovered moves undiscovered entries to newlyDiscovered, grants crystals and plays the
 * banner. ShowWindow and CloseWindow toggle the window against the inventory window and the shared
 * UIRootManager.CoverUIOpen flag, and Update animates the progress bar and handles Escape.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class DataLogUI : MonoBehaviour
{
    /// <summary>
    /// Each tab object must have children named "green tab" and "white tab"; the selected tab shows
    /// white, all others green.
    /// </summary>
    public List<GameObject> tabList;
    public GameObject targetGrid;

    public UILabel titleLabel;
    public UILabel descriptionLabel;

    public tk2dSprite spriteIconLarge;
    public UISprite spriteIconLarge2;

    /// <summary>
    /// Set from outside this class; when true, the next ShowWindow rebuilds tab 0 before opening
    /// and then clears it.
    /// </summary>
    public static bool languageChanged = false;

    public GameObject dataLogWindow;

    public GameObject DataLogIconPrefab;
    /// <summary>
    /// Scratch reference reused for each icon spawned in TabClicked; only the last spawned icon
    /// remains referenced.
    /// </summary>
    private GameObject spawnedIcon;

    /// <summary>
    /// Index 0 to 7 of the shown tab; IconClicked and ResetIcons use it to choose which
    /// DataLogManager list to read.
    /// </summary>
    int currentTab;

    public GameObject newDataDiscoveredAni;

    public GameObject springPanel;
    public GameObject animationPosition;

    /// <summary>
    /// IconClicked and UnknownDataLogEntry index stars 0 to 4, so this list needs at least five
    /// entries.
    /// </summary>
    public List<GameObject> rarityStars;

    public GameObject inventoryWindow;

    public UILabel progressTotal;
    public UILabel progressNext;
    public UISlider progressBar;

    /// <summary>
    /// Time.time when ShowWindow opened the window; CloseWindow subtracts it to report how long the
    /// log was open.
    /// </summary>
    float timeDataLogOpened;

    /// <summary>
    /// On first activation Unity runs OnEnable before Start, so tab 0 (currentTab's default) is
    /// built twice at startup.
    /// </summary>
    void Start()
    {
        TabClicked(0);
    }

    /// <summary>
    /// Rebuilds whichever tab was last shown each time the object is re-enabled, so icons reflect
    /// any discoveries made while hidden.
    /// </summary>
    void OnEnable()
    {
        TabClicked(currentTab);
    }

    /// <summary>
    /// Fully rebuilds the grid for one tab: clears old preview objects and icons, restyles the tab
    /// headers, spawns one icon per entry of the matching list, then re-lays out, scrolls the panel
    /// and selects the first icon.
    /// </summary>
    void TabClicked(int tabIndex)
    {
        currentTab = tabIndex;
        targetGrid.GetComponent<UIGrid>().Reposition();
        
        List<GameObject> children = new List<GameObject>();
        // Children are gathered into a list first and destroyed afterwards, so the walk over the
        // transform is not disturbed by the removals.
        foreach (Transform child in animationPosition.transform)
        {
            children.Add(child.gameObject);
        }
        children.ForEach(child => Destroy(child));
        
        for (int i = 0; i < tabList.Count; i++)
        {
            if (i == tabIndex)
            {
                tabList[i].transform.FindChild("green tab").gameObject.SetActive(false);
                tabList[i].transform.FindChild("white tab").gameObject.SetActive(true);
            }
            else
            {
                tabList[i].transform.FindChild("green tab").gameObject.SetActive(true);
                tabList[i].transform.FindChild("white tab").gameObject.SetActive(false);
            }
        }

        children = new List<GameObject>();
        foreach (Transform child in targetGrid.transform)
        {
            children.Add(child.gameObject);
        }
        // Old icons go through NGUITools.Destroy, while the preview objects above use Unity's
        // Destroy.
        children.ForEach(child => NGUITools.Destroy(child));

        // Case numbers must match the entryType codes in EntryDiscovered and the currentTab cases
        // in IconClicked and ResetIcons; an index outside 0 to 7 leaves the grid empty.
        switch (tabIndex)
        {
            case 0:
                foreach (DataLogEntry currEntry in DataLogManager.themesList)
                {
                    // Each icon is spawned at the grid's position and then reparented; the scale
                    // is forced back to one after parenting.
                    spawnedIcon = (GameObject)Instantiate(DataLogIconPrefab, targetGrid.transform.position, Quaternion.identity);
                    spawnedIcon.transform.parent = targetGrid.transform;
                    spawnedIcon.transform.localScale = new Vector3(1f, 1f, 1f);
                    // Themes, enemies and companions pass the trailing true argument to SetIcon,
                    // with ItemType.None.
                    spawnedIcon.GetComponent<DataLogIconPrefabManager>().SetIcon(currEntry.status, ItemType.None, currEntry.spriteName, false, currEntry.refID, true);
                }
                break;
            case 1:
                foreach (DataLogEntry currEntry in DataLogManager.enemyList)
                {
                    spawnedIcon = (GameObject)Instantiate(DataLogIconPrefab, targetGrid.transform.position, Quaternion.identity);
                    spawnedIcon.transform.parent = targetGrid.transform;
                    spawnedIcon.transform.localScale = new Vector3(1f, 1f, 1f);
                    spawnedIcon.GetComponent<DataLogIconPrefabManager>().SetIcon(currEntry.status, ItemType.None, currEntry.spriteName, false, currEntry.refID, true);
                }
                break;
            case 2:
                foreach (DataLogEntry currEntry in DataLogManager.eventsList)
                {
                    spawnedIcon = (GameObject)Instantiate(DataLogIconPrefab, targetGrid.transform.position, Quaternion.identity);
                    spawnedIcon.transform.parent = targetGrid.transform;
                    spawnedIcon.transform.localScale = new Vector3(1f, 1f, 1f);
                    // Events are the only tab where the trailing true argument depends on the
                    // entry's animated flag rather than being fixed.
                    if (currEntry.animated == true)
                    {
                        spawnedIcon.GetComponent<DataLogIconPrefabManager>().SetIcon(currEntry.status, ItemType.None, currEntry.spriteName, false, currEntry.refID, true);
                    }
                    else
                    {
                        spawnedIcon.GetComponent<DataLogIconPrefabManager>().SetIcon(currEntry.status, ItemType.None, currEntry.spriteName, false, currEntry.refID);
                    }
                }
                break;
            case 3:
                foreach (DataLogEntry currEntry in DataLogManager.companionsList)
                {
                    spawnedIcon = (GameObject)Instantiate(DataLogIconPrefab, targetGrid.transform.position, Quaternion.identity);
                    spawnedIcon.transform.parent = targetGrid.transform;
                    spawnedIcon.transform.localScale = new Vector3(1f, 1f, 1f);
                    spawnedIcon.GetComponent<DataLogIconPrefabManager>().SetIcon(currEntry.status, ItemType.None, currEntry.spriteName, false, currEntry.refID, true);
                }
                break;
            case 4:
                foreach (DataLogEntry currEntry in DataLogManager.weaponsList)
                {
                    spawnedIcon = (GameObject)Instantiate(DataLogIconPrefab, targetGrid.transform.position, Quaternion.identity);
                    spawnedIcon.transform.parent = targetGrid.transform;
                    spawnedIcon.transform.localScale = new Vector3(1f, 1f, 1f);
                    // Item tabs pass their ItemType (Weapon, Armor, Potion, Gun) and omit the
                    // trailing argument.
                    spawnedIcon.GetComponent<DataLogIconPrefabManager>().SetIcon(currEntry.status, ItemType.Weapon, currEntry.spriteName, false, currEntry.refID);
                }
                break;
            case 5:
                foreach (DataLogEntry currEntry in DataLogManager.armorList)
                {
                    spawnedIcon = (GameObject)Instantiate(DataLogIconPrefab, targetGrid.transform.position, Quaternion.identity);
                    spawnedIcon.transform.parent = targetGrid.transform;
                    spawnedIcon.transform.localScale = new Vector3(1f, 1f, 1f);
                    spawnedIcon.GetComponent<DataLogIconPrefabManager>().SetIcon(currEntry.status, ItemType.Armor, currEntry.spriteName, false, currEntry.refID);
                }
                break;
            case 6:
                foreach (DataLogEntry currEntry in DataLogManager.consumablesList)
                {
                    spawnedIcon = (GameObject)Instantiate(DataLogIconPrefab, targetGrid.transform.position, Quaternion.identity);
                    spawnedIcon.transform.parent = targetGrid.transform;
                    spawnedIcon.transform.localScale = new Vector3(1f, 1f, 1f);
                    spawnedIcon.GetComponent<DataLogIconPrefabManager>().SetIcon(currEntry.status, ItemType.Potion, currEntry.spriteName, false, currEntry.refID);
                }
                break;
            case 7:
                foreach (DataLogEntry currEntry in DataLogManager.gunsList)
                {
                    spawnedIcon = (GameObject)Instantiate(DataLogIconPrefab, targetGrid.transform.position, Quaternion.identity);
                    spawnedIcon.transform.parent = targetGrid.transform;
                    spawnedIcon.transform.localScale = new Vector3(1f, 1f, 1f);
                    spawnedIcon.GetComponent<DataLogIconPrefabManager>().SetIcon(currEntry.status, ItemType.Gun, currEntry.spriteName, false, currEntry.refID);
                }
                break;
        }

        // After respawning, the scroll position is reset, the grid is laid out immediately and
        // also flagged for relayout, and contents are clamped to bounds; both messages are
        // optional for the receiver.
        targetGrid.transform.parent.SendMessage("ResetPosition", SendMessageOptions.DontRequireReceiver);
        targetGrid.GetComponent<UIGrid>().repositionNow = true;
        targetGrid.GetComponent<UIGrid>().Reposition();
        targetGrid.SendMessage("RestrictWithinBounds", true, SendMessageOptions.DontRequireReceiver);
        // Springs the scroll panel back toward local position (0, 299, 0) with strength 200, the
        // starting view for a freshly built list.
        SpringPanel.Begin(springPanel, new Vector3(0, 299, 0), 200f);
        // Requires the tab's list to have produced at least one icon, since SelectFirstItem reads
        // child 0.
        SelectFirstItem();
    }

    /// <summary>
    /// Logs an analytics event with play time, GlobalVars version, seconds the log was open and
    /// hero level, then hides the log and brings back the inventory window.
    /// </summary>
    void CloseWindow()
    {
        Debug.Log("Close Datalog");
        // Clearing this shared flag is what lets ShowWindow, and any other cover UI using it, open
        // again.
        UIRootManager.CoverUIOpen = false;
        Dictionary<string, string> flurryParameters = new Dictionary<string, string>();
        flurryParameters.Add("Gameplay Time", Time.realtimeSinceStartup.ToString());
        flurryParameters.Add("GlobalVarsVersion", SceneLoader.version.ToString());
		// For example, opened at Time.time 120.5 and closed at 150.0 reports "29.5".
		flurryParameters.Add("Length Datalog Was Open", (Time.time - timeDataLogOpened).ToString());
        // Expects exactly one object tagged "Hero" carrying a HeroInstance.
        flurryParameters.Add("HeroLevel", GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>().level.ToString());
        FlurryReporter.LogEvent("Datalog Use Info", flurryParameters, false);
        dataLogWindow.SetActive(false);
        inventoryWindow.SetActive(true);
    }

    /// <summary>
    /// Opens the log unless another cover UI is open or the hero's turn is locked; the order of
    /// checks means a pending language rebuild still happens even when the turn lock then blocks
    /// opening.
    /// </summary>
    void ShowWindow()
    {
        if(UIRootManager.CoverUIOpen == true)
        {
            return;
        }
        if (languageChanged == true)
        {
            TabClicked(0);
            languageChanged = false;
        }
        if (GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>().turnHandler.lockTurn == true)
        {
            return;
        }
        // Claims the shared cover flag before anything else so a second ShowWindow call returns
        // early.
        UIRootManager.CoverUIOpen = true;
        timeDataLogOpened = Time.time;
        GameObject.FindGameObjectWithTag("UIRoot").SendMessage("CloseNonEssentialUI", SendMessageOptions.DontRequireReceiver);
		GameObject.FindGameObjectWithTag("UIRoot").SendMessage("DataViewed", SendMessageOptions.DontRequireReceiver);
        inventoryWindow.SetActive(false);
        // Builds the "discovered / total" text, e.g. 12 discovered of 40 gives "12 / 40", which
        // replaces the [Entries] token in the localized string.
        string discoveredOutOfTotal = (DataLogManager.countDiscoveredEntries().ToString() + " / " + DataLogManager.totalEntries.ToString());
        progressTotal.text = Localization.instance.Get(progressTotal.GetComponent<UILocalize>().key).Replace("[Entries]", discoveredOutOfTotal);
        // The same [Entries] token in the second label is replaced by the count still needed for
        // the next level.
        progressNext.text = Localization.instance.Get(progressNext.GetComponent<UILocalize>().key).Replace("[Entries]", DataLogManager.EntriesNeededForNextLevel().ToString());
        StartProgressBarAni();
        dataLogWindow.SetActive(true);
        // Icons may be stale since TabClicked spawned them, so statuses are refreshed and all
        // selections cleared before the first icon is reselected.
        ResetIcons();
        SelectFirstItem();
    }

    /// <summary>
    /// Selects the icon at grid child 0 by invoking its own click handler, which in turn fills the
    /// detail pane.
    /// </summary>
    private void SelectFirstItem()
    {
        targetGrid.transform.GetChild(0).GetComponent<DataLogIconPrefabManager>().IconClicked();
    }

    /// <summary>
    /// Restarts the bar from zero and records the target and start time; Update then advances it
    /// each frame until it reaches the target.
    /// </summary>
    public void StartProgressBarAni()
    {
        progressBar.sliderValue = 0f;
        progMax = DataLogManager.PercentageToNextLevel();
        progStartTime = Time.time;
        animatingProgress = true;
    }

    /// <summary>
    /// Progress animation state shared between StartProgressBarAni and Update.
    /// </summary>
    bool animatingProgress = false;
    float progMax = 0;
    float progStartTime;
    float progSpeed = 0.2f;

    public void Update()
    {
        if (animatingProgress == true)
        {
            // The fill rate grows linearly with time since start: 0.2 per second plus 0.8 per
            // second for each elapsed second, so the bar covers 0.2t + 0.4t² after t seconds;
            // reaching 0.6 takes one second.
            progressBar.sliderValue += (progSpeed + ((Time.time - progStartTime) * 0.8f)) * (Time.deltaTime);
            // The overshoot of the last step is clamped to the target, and animation stops; a
            // target of 0 stops after the first frame.
            if(progressBar.sliderValue >= progMax)
            {
                progressBar.sliderValue = progMax;
                animatingProgress = false;
            }
        }
        if (dataLogWindow.activeSelf == true)
        {
            // Escape closes the log only while its window is active.
            if (Input.GetKeyDown(KeyCode.Escape) == true)
            {
                CloseWindow();
            }
        }
    }

    /// <summary>
    /// Called when an entry of the given type is found; entryType uses the tab order (0 themes to 7
    /// guns).
    /// </summary>
    public void EntryDiscovered(string chosenRefID, int entryType)
    {
        // Placeholder only: for types 0 to 7 it is replaced by whatever List.Find returns, so it
        // survives only for an out-of-range entryType.
        DataLogEntry chosenDataEntry = new DataLogEntry(string.Empty, string.Empty, string.Empty, string.Empty, 0);
        switch (entryType)
        {
            case 0:
                chosenDataEntry = DataLogManager.themesList.Find((DataLogEntry ent) => ent.refID == chosenRefID);
                break;
            case 1:
                chosenDataEntry = DataLogManager.enemyList.Find((DataLogEntry ent) => ent.refID == chosenRefID);
                break;
            case 2:
                chosenDataEntry = DataLogManager.eventsList.Find((DataLogEntry ent) => ent.refID == chosenRefID);
                break;
            case 3:
                chosenDataEntry = DataLogManager.companionsList.Find((DataLogEntry ent) => ent.refID == chosenRefID);
                break;
            case 4:
                chosenDataEntry = DataLogManager.weaponsList.Find((DataLogEntry ent) => ent.refID == chosenRefID);
                break;
            case 5:
                chosenDataEntry = DataLogManager.armorList.Find((DataLogEntry ent) => ent.refID == chosenRefID);
                break;
            case 6:
                chosenDataEntry = DataLogManager.consumablesList.Find((DataLogEntry ent) => ent.refID == chosenRefID);
                break;
            case 7:
                chosenDataEntry = DataLogManager.gunsList.Find((DataLogEntry ent) => ent.refID == chosenRefID);
                break;
        }

        // Only undiscovered entries trigger the reward and banner; entries already newlyDiscovered
        // or discovered fall through with no effect.
        if (chosenDataEntry.status == DataLogEntry.DataEntryStatus.undiscovered)
        {
            NewDataEntryBannerAnimation.DataEntryInfo newData = new NewDataEntryBannerAnimation.DataEntryInfo();
            newData.spriteName = chosenDataEntry.spriteName;
            newData.refID = chosenDataEntry.refID;
            newData.animated = chosenDataEntry.animated;
            if (chosenDataEntry.animated == true)
            {
                newData.aniPrefab = chosenDataEntry.entryPrefab;
            }
            else
            {
                newData.aniPrefab = null;
            }
            // Each discovery grants a fixed 5 crystals, shown in the banner and added to the hero,
            // with OnHeroChanged called after the change.
            newData.crystalAmount = 5;
            GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>().Crystal += 5;
            GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>().OnHeroChanged();
            SceneLoader sceneLoader = GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>();
            // Global data and meta inventory are saved here only on the hub map.
            if (sceneLoader.HUBMap == true)
            {
                sceneLoader.SaveGlobalData();
                sceneLoader.SaveMetaInventory(MetaGameData.metaGameDataFileName);
            }
            newData.itemName = chosenDataEntry.name;
            newData.type = entryType;
            newData.rarity = chosenDataEntry.rating;
            newData.description = chosenDataEntry.description;
            // The banner object is activated before the messages are sent, then gets its data,
            // then is told to start.
            newDataDiscoveredAni.SetActive(true);
            newDataDiscoveredAni.SendMessage("SetupDataEntry", newData, SendMessageOptions.DontRequireReceiver);
            newDataDiscoveredAni.SendMessage("StartAnimation", SendMessageOptions.DontRequireReceiver);

            // Status moves to newlyDiscovered; IconClicked later promotes it to discovered and
            // saves the log.
            chosenDataEntry.status = DataLogEntry.DataEntryStatus.newlyDiscovered;
        }
    }

    /// <summary>
    /// Fills the detail pane for the entry with this refID in the current tab's list, and finalizes
    /// newly discovered entries.
    /// </summary>
    void IconClicked(string chosenRefID)
    {
        // Replaced by the Find result for any currentTab from 0 to 7.
        DataLogEntry chosenDataEntry = new DataLogEntry(string.Empty, string.Empty, string.Empty, string.Empty, 0);

        switch (currentTab)
        {
            case 0:
                chosenDataEntry = DataLogManager.themesList.Find((DataLogEntry ent) => ent.refID == chosenRefID);
                break;
            case 1:
                chosenDataEntry = DataLogManager.enemyList.Find((DataLogEntry ent) => ent.refID == chosenRefID);
                break;
            case 2:
                chosenDataEntry = DataLogManager.eventsList.Find((DataLogEntry ent) => ent.refID == chosenRefID);
                break;
            case 3:
                chosenDataEntry = DataLogManager.companionsList.Find((DataLogEntry ent) => ent.refID == chosenRefID);
                break;
            case 4:
                chosenDataEntry = DataLogManager.weaponsList.Find((DataLogEntry ent) => ent.refID == chosenRefID);
                break;
            case 5:
                chosenDataEntry = DataLogManager.armorList.Find((DataLogEntry ent) => ent.refID == chosenRefID);
                break;
            case 6:
                chosenDataEntry = DataLogManager.consumablesList.Find((DataLogEntry ent) => ent.refID == chosenRefID);
                break;
            case 7:
                chosenDataEntry = DataLogManager.gunsList.Find((DataLogEntry ent) => ent.refID == chosenRefID);
                break;
        }

        // Animated entries use the UISprite view and static ones the tk2dSprite view; only one of
        // the two is left active.
        if (chosenDataEntry.animated == true)
        {
            spriteIconLarge.transform.gameObject.SetActive(false);
            spriteIconLarge2.transform.gameObject.SetActive(true);

            spriteIconLarge2.spriteName = chosenDataEntry.spriteName;
            // The sprite is sized to its pixel size first and then halved, so repeated clicks do
            // not compound the scale.
            spriteIconLarge2.MakePixelPerfect();
            spriteIconLarge2.transform.localScale *= 0.5f;
        }
        else
        {
            spriteIconLarge2.transform.gameObject.SetActive(false);
            spriteIconLarge.transform.gameObject.SetActive(true);

            spriteIconLarge.SetSprite(chosenDataEntry.spriteName);
        }

        titleLabel.text = chosenDataEntry.name;
        descriptionLabel.text = chosenDataEntry.description;

        // Shows the first rating stars out of five; a rating of 3 turns on stars 0 to 2 and hides
        // 3 and 4, and ratings of 5 or more show all.
        for (int i = 0; i < 5; i++)
        {
            if (i < chosenDataEntry.rating)
            {
                rarityStars[i].SetActive(true);
            }
            else
            {
                rarityStars[i].SetActive(false);
            }
        }

        // Reading a newly discovered entry is what marks it discovered, and the log is saved right
        // away.
        if (chosenDataEntry.status == DataLogEntry.DataEntryStatus.newlyDiscovered)
        {
            chosenDataEntry.status = DataLogEntry.DataEntryStatus.discovered;
            DataLogManager.SaveDataLog();
        }

        // Undiscovered entries overwrite the name, description and stars set above and draw the
        // sprite in black; any other status restores a white tint.
        if (chosenDataEntry.status == DataLogEntry.DataEntryStatus.undiscovered)
        {
            UnknownDataLogEntry();
        }
        else
        {
            spriteIconLarge.color = new Color(1f, 1f, 1f);
            spriteIconLarge2.color = new Color(1f, 1f, 1f);
        }
    }

    /// <summary>
    /// Masks the detail pane for an unknown entry: question marks for text, no stars, and both
    /// sprites tinted black as a silhouette.
    /// </summary>
    void UnknownDataLogEntry()
    {
        titleLabel.text = "?????";
        descriptionLabel.text = "?????";

        for (int i = 0; i < 5; i++)
        {
            rarityStars[i].SetActive(false);
        }

        spriteIconLarge.color = new Color(0f, 0f, 0f);
        spriteIconLarge2.color = new Color(0f, 0f, 0f);
    }

    /// <summary>
    /// Re-applies each list entry's current status to the existing grid icons and deselects them,
    /// without respawning.
    /// </summary>
    void ResetIcons()
    {
        switch (currentTab)
        {
            case 0:
                // Grid child order is paired with list index, so the grid must still hold the
                // icons TabClicked spawned for this tab, one per entry in the same order.
                int themeIndex = 0;
                foreach (Transform child in targetGrid.transform)
                {
                    child.GetComponent<DataLogIconPrefabManager>().SetIcon(DataLogManager.themesList[themeIndex].status, ItemType.None, DataLogManager.themesList[themeIndex].spriteName, false, DataLogManager.themesList[themeIndex].refID, true);
                    child.SendMessage("Selected",false,SendMessageOptions.DontRequireReceiver);
                    themeIndex++;
                }
                break;
            case 1:
                int enemyIndex = 0;
                foreach (Transform child in targetGrid.transform)
                {
                    child.GetComponent<DataLogIconPrefabManager>().SetIcon(DataLogManager.enemyList[enemyIndex].status, ItemType.None, DataLogManager.enemyList[enemyIndex].spriteName, false, DataLogManager.enemyList[enemyIndex].refID, true);
                    child.SendMessage("Selected", false, SendMessageOptions.DontRequireReceiver);
                    enemyIndex++;
                }
                break;
            case 2:
                int eventIndex = 0;
                foreach (Transform child in targetGrid.transform)
                {
                    // As in TabClicked, event icons pass the trailing true argument only for
                    // animated entries.
                    if (DataLogManager.eventsList[eventIndex].animated == true)
                    {
                        child.GetComponent<DataLogIconPrefabManager>().SetIcon(DataLogManager.eventsList[eventIndex].status, ItemType.None, DataLogManager.eventsList[eventIndex].spriteName, false, DataLogManager.eventsList[eventIndex].refID, true);
                    }
                    else
                    {
                        child.GetComponent<DataLogIconPrefabManager>().SetIcon(DataLogManager.eventsList[eventIndex].status, ItemType.None, DataLogManager.eventsList[eventIndex].spriteName, false, DataLogManager.eventsList[eventIndex].refID);
                    }
                    child.SendMessage("Selected", false, SendMessageOptions.DontRequireReceiver);
                    eventIndex++;
                }
                break;
            case 3:
                int companionIndex = 0;
                foreach (Transform child in targetGrid.transform)
                {
                    child.GetComponent<DataLogIconPrefabManager>().SetIcon(DataLogManager.companionsList[companionIndex].status, ItemType.None, DataLogManager.companionsList[companionIndex].spriteName, false, DataLogManager.companionsList[companionIndex].refID, true);
                    child.SendMessage("Selected", false, SendMessageOptions.DontRequireReceiver);
                    companionIndex++;
                }
                break;
            case 4:
                int weaponIndex = 0;
                foreach (Transform child in targetGrid.transform)
                {
                    // Item tabs reuse the same ItemType values that TabClicked passed when
                    // spawning these icons.
                    child.GetComponent<DataLogIconPrefabManager>().SetIcon(DataLogManager.weaponsList[weaponIndex].status, ItemType.Weapon, DataLogManager.weaponsList[weaponIndex].spriteName, false, DataLogManager.weaponsList[weaponIndex].refID);
                    child.SendMessage("Selected", false, SendMessageOptions.DontRequireReceiver);
                    weaponIndex++;
                }
                break;
            case 5:
                int armorIndex = 0;
                foreach (Transform child in targetGrid.transform)
                {
                    child.GetComponent<DataLogIconPrefabManager>().SetIcon(DataLogManager.armorList[armorIndex].status, ItemType.Armor, DataLogManager.armorList[armorIndex].spriteName, false, DataLogManager.armorList[armorIndex].refID);
                    child.SendMessage("Selected", false, SendMessageOptions.DontRequireReceiver);
                    armorIndex++;
                }
                break;
            case 6:
                int consumableIndex = 0;
                foreach (Transform child in targetGrid.transform)
                {
                    child.GetComponent<DataLogIconPrefabManager>().SetIcon(DataLogManager.consumablesList[consumableIndex].status, ItemType.Potion, DataLogManager.consumablesList[consumableIndex].spriteName, false, DataLogManager.consumablesList[consumableIndex].refID);
                    child.SendMessage("Selected", false, SendMessageOptions.DontRequireReceiver);
                    consumableIndex++;
                }
                break;
            case 7:
                int gunIndex = 0;
                foreach (Transform child in targetGrid.transform)
                {
                    child.GetComponent<DataLogIconPrefabManager>().SetIcon(DataLogManager.gunsList[gunIndex].status, ItemType.Gun, DataLogManager.gunsList[gunIndex].spriteName, false, DataLogManager.gunsList[gunIndex].refID);
                    child.SendMessage("Selected", false, SendMessageOptions.DontRequireReceiver);
                    gunIndex++;
                }
                break;
        }
    }
}
