/*
 * Builds and maintains an in-game catalogue ("data log") of weapons, armor, consumables, guns,
 * enemies, companions, events and map themes, and tracks how many entries the player has
 * discovered. SetupDataLog must run first, after Awake has set the instance. It loads assets from
 * Resources, turns each qualifying asset into a DataLogEntry with localized text and a rarity,
 * restores saved statuses, and applies one-time defaults. Discover* methods notify the UI when an
 * undiscovered entry is met. The discovered count drives a research level read from the threshold
 * table in researchLevels. Saving and loading go through a string format and a SceneLoader object
 * found by tag.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;
using System.Linq;

/// <summary>
/// Almost all state is static, so one set of lists is shared by every caller; the MonoBehaviour
/// side only supplies the inspector-set rewardItems and the instance pointer used by
/// SetupResearchLevels.
/// </summary>
public class DataLogManager : MonoBehaviour {
	
	/// <summary>
	/// Reward items assigned in the inspector; SetupResearchLevels maps index n to research level
	/// n+1, so the order of this list matters.
	/// </summary>
	public List<ItemInstance> rewardItems = new List<ItemInstance>();
    /// <summary>
    /// Set in Awake; SetupResearchLevels dereferences it, so setup must not run before this
    /// component has awoken.
    /// </summary>
    public static DataLogManager instance;

    /// <summary>
    /// Each category list is replaced with a new list on every SetupDataLog call, so references
    /// held elsewhere from an earlier call go stale.
    /// </summary>
    public static List<DataLogEntry> enemyList;
    public static List<DataLogEntry> companionsList;
    public static List<DataLogEntry> themesList;
    public static List<DataLogEntry> eventsList;
    public static List<DataLogEntry> weaponsList;
    public static List<DataLogEntry> armorList;
    public static List<DataLogEntry> consumablesList;
    public static List<DataLogEntry> gunsList;

    /// <summary>
    /// File name used both to check for the save in persistentDataPath and as the argument passed
    /// to SceneLoader for reading and writing.
    /// </summary>
    public static string SaveFileName = "DataLogEnc.sav";

    /// <summary>
    /// Sum of all eight list counts, computed only at the end of SetupDataLog; it does not update
    /// if the lists change later.
    /// </summary>
    public static int totalEntries = 0;

    /// <summary>
    /// Upper bounds for rarity 1 to 4, ascending; null until SetupDataLog assigns it, so FindRarity
    /// throws if called earlier.
    /// </summary>
    static int[] rarityValues;

    /// <summary>
    /// Cumulative thresholds: each EntriesNeeded is the total discovered count for that level, not
    /// a per-level increment.
    /// </summary>
    public static List<ResearchLevelInfo> researchLevels = new List<ResearchLevelInfo>();

    /// <summary>
    /// Consumable-type ItemData keyed by refID; it is never cleared, so repeated setups keep old
    /// entries and the ContainsKey guard skips duplicates.
    /// </summary>
    public static Dictionary<string, ItemData> allConsumables = new Dictionary<string, ItemData>();
    
    public void Awake() {
        instance = this;
    }

    /// <summary>
    /// Maps a value to rarity 1–5 with inclusive upper bounds from rarityValues {40, 90, 150, 250}:
    /// 40 gives 1, 41 gives 2, 100 gives 3, 250 gives 4, and 251 or more gives 5. Values of zero or
    /// below give 1.
    /// </summary>
    public static int FindRarity(int baseValue) {
        if(baseValue <= rarityValues[0]) {
            return 1;
        } else if(baseValue <= rarityValues[1]) {
            return 2;
        } else if(baseValue <= rarityValues[2]) {
            return 3;
        } else if(baseValue <= rarityValues[3]) {
            return 4;
        }
        return 5;
    }

	/// <summary>
	/// Rebuilds the table of 20 levels with thresholds from 10 to 290. Level n uses
	/// rewardItems[n-1] when it exists and rewardItems[0] otherwise, so rewardItems needs at least
	/// one element or the index throws. Clearing first keeps repeated calls from appending
	/// duplicate levels.
	/// </summary>
	public static void SetupResearchLevels() {
		researchLevels.Clear();
		researchLevels.Add(new ResearchLevelInfo(10, instance.rewardItems.Count > 0 ? instance.rewardItems[0] : instance.rewardItems[0]));
		researchLevels.Add(new ResearchLevelInfo(15, instance.rewardItems.Count > 1 ? instance.rewardItems[1] : instance.rewardItems[0]));
		researchLevels.Add(new ResearchLevelInfo(25, instance.rewardItems.Count > 2 ? instance.rewardItems[2] : instance.rewardItems[0]));
		researchLevels.Add(new ResearchLevelInfo(35, instance.rewardItems.Count > 3 ? instance.rewardItems[3] : instance.rewardItems[0]));
		researchLevels.Add(new ResearchLevelInfo(46, instance.rewardItems.Count > 4 ? instance.rewardItems[4] : instance.rewardItems[0]));
		researchLevels.Add(new ResearchLevelInfo(55, instance.rewardItems.Count > 5 ? instance.rewardItems[5] : instance.rewardItems[0]));
		researchLevels.Add(new ResearchLevelInfo(65, instance.rewardItems.Count > 6 ? instance.rewardItems[6] : instance.rewardItems[0]));
		researchLevels.Add(new ResearchLevelInfo(75, instance.rewardItems.Count > 7 ? instance.rewardItems[7] : instance.rewardItems[0]));
		researchLevels.Add(new ResearchLevelInfo(85, instance.rewardItems.Count > 8 ? instance.rewardItems[8] : instance.rewardItems[0]));
		researchLevels.Add(new ResearchLevelInfo(95, instance.rewardItems.Count > 9 ? instance.rewardItems[9] : instance.rewardItems[0]));
		researchLevels.Add(new ResearchLevelInfo(110, instance.rewardItems.Count > 10 ? instance.rewardItems[10] : instance.rewardItems[0]));
		researchLevels.Add(new ResearchLevelInfo(130, instance.rewardItems.Count > 11 ? instance.rewardItems[11] : instance.rewardItems[0]));
		researchLevels.Add(new ResearchLevelInfo(150, instance.rewardItems.Count > 12 ? instance.rewardItems[12] : instance.rewardItems[0]));
		researchLevels.Add(new ResearchLevelInfo(170, instance.rewardItems.Count > 13 ? instance.rewardItems[13] : instance.rewardItems[0]));
		researchLevels.Add(new ResearchLevelInfo(190, instance.rewardItems.Count > 14 ? instance.rewardItems[14] : instance.rewardItems[0]));
		researchLevels.Add(new ResearchLevelInfo(210, instance.rewardItems.Count > 15 ? instance.rewardItems[15] : instance.rewardItems[0]));
		researchLevels.Add(new ResearchLevelInfo(230, instance.rewardItems.Count > 16 ? instance.rewardItems[16] : instance.rewardItems[0]));
		researchLevels.Add(new ResearchLevelInfo(250, instance.rewardItems.Count > 17 ? instance.rewardItems[17] : instance.rewardItems[0]));
		researchLevels.Add(new ResearchLevelInfo(270, instance.rewardItems.Count > 18 ? instance.rewardItems[18] : instance.rewardItems[0]));
		researchLevels.Add(new ResearchLevelInfo(290, instance.rewardItems.Count > 19 ? instance.rewardItems[19] : instance.rewardItems[0]));
	}
	
	/// <summary>
	/// Convenience overload that feeds the live discovered count into the float version below.
	/// </summary>
	public static float PercentageToNextLevel() 
	{
		
		return PercentageToNextLevel(countDiscoveredEntries());
	}
	
	/// <summary>
	/// Levels are 1-based, so level 1 reads index 0; valid input is 1 to researchLevels.Count, and
	/// ResearchLevel can return Count+1, which would be out of range here.
	/// </summary>
	public static ItemInstance RewardItem(int _level)
	{
		return researchLevels[_level-1].rewardItem;
	}

	/// <summary>
	/// Finds the first threshold above the count and returns progress between it and the previous
	/// threshold (0 for the first level). Example: 20 discovered stops at 25, previous 15, giving
	/// (20-15)/(25-15) = 0.5. Once every threshold is reached, the loop ends and the result is 1.
	/// </summary>
	public static float PercentageToNextLevel(float discoveredEntries) 
	{
		//NOTE: Levels are not derivatives of each other, they are absolute.
		
		for (int i = 0; i < researchLevels.Count; i++) {
			if ( researchLevels[i].EntriesNeeded > discoveredEntries) {
				if( i < researchLevels.Count ){
					//Found our next level!
					float levelEntry = (float)researchLevels[i].EntriesNeeded;
					// The first level has no predecessor, so its span starts from zero: 5
					// discovered with a first threshold of 10 gives 0.5.
					float prevEntry =  (float)(  i == 0 ? 0 : researchLevels[i-1].EntriesNeeded);
					
					float entriesInLevel = (discoveredEntries - prevEntry);
					float entriesInLevelTotal = (levelEntry - prevEntry);
					
					float percentage = (entriesInLevel / entriesInLevelTotal);
					return percentage;
				}else{
					//we are at the last level
					//therefore, we're full
					return 1;
				}
			}
		}
		// Reached when the count meets or passes the final threshold (290), or when the table is
		// empty.
		return 1;
	}
	
	/// <summary>
	/// Returns the 1-based index of the first threshold still above the discovered count. For
	/// example, 20 discovered returns 3 because 10 and 15 are met and 25 is not. At 290 or more it
	/// returns Count+1, which is 21 with the standard table.
	/// </summary>
	public static int ResearchLevel()
	{
		int numEntries = countDiscoveredEntries();
		
		for(int i=0;i<researchLevels.Count;i++){
			if (researchLevels[i].EntriesNeeded > numEntries) {
				return i+1;
			}
		}
		return researchLevels.Count + 1;
	}
	
	/// <summary>
	/// Distance to the next unmet threshold. With 20 discovered this is 25-20 = 5; after the last
	/// threshold it is 0.
	/// </summary>
	public static int EntriesNeededForNextLevel() 
	{
		int discoveredEntries = countDiscoveredEntries();
		
		for (int i = 0; i < researchLevels.Count; i++) {
			if ( researchLevels[i].EntriesNeeded > discoveredEntries) {
				return researchLevels[i].EntriesNeeded - discoveredEntries;
			}
		}
		return 0;
	}

    /// <summary>
    /// Rebuilds the whole catalogue. The order is thresholds, rarity, reward table, then asset
    /// scan, then saved statuses, then the first-run defaults, and finally the total. LoadDataLog
    /// must follow the list building, because it only updates entries that already exist.
    /// </summary>
    public static void SetupDataLog()
    {
        // Assigned here rather than at declaration, so FindRarity only works after this point.
        rarityValues = new int[] { 40, 90, 150, 250 };

        SetupResearchLevels();
        // Each Resources.LoadAll call filters by type, so casts below assume items are ItemData,
        // enemies and events are GameObjects, and themes are MapTheme assets.
        UnityEngine.Object[] allItems = Resources.LoadAll("Items", typeof(ItemData));
        UnityEngine.Object[] allEnemies = Resources.LoadAll("Enemies", typeof(GameObject));
        UnityEngine.Object[] allEvents = Resources.LoadAll("PlaceableObjects/PlaceableObject Prefabs/Event Triggers", typeof(GameObject));
        UnityEngine.Object[] allThemes = Resources.LoadAll("Map/Themes", typeof(MapTheme));

        string refID;
        // Shared across loops; events and themes reset or overwrite it per entry.
        int rarity = 1;

        weaponsList = new List<DataLogEntry>();
        armorList = new List<DataLogEntry>();
        consumablesList = new List<DataLogEntry>();
        gunsList = new List<DataLogEntry>();
        enemyList = new List<DataLogEntry>();
        companionsList = new List<DataLogEntry>();
        eventsList = new List<DataLogEntry>();
        themesList = new List<DataLogEntry>();
        
        // Text for every entry comes from localization keys built as refID + "_name" and refID +
        // "_desc".
        Localization lz = Localization.instance;
        
        // Only ShippableItem assets are listed; each supported type goes to exactly one category
        // list, and other item types are skipped.
        for (int i = 0; i < allItems.Length; i++) {
            // Weapons and armor get a stat-bonus prefix: non-zero strength, wits and fate are
            // joined by ", " and each is wrapped in a colour tag closed by "[-]". Positive values
            // get an explicit "+" and negatives keep their own minus sign. For example, strength
            // 2, wits -1, fate 0 produces "[FFF599]+2 <str>[-], [D187FF]-1 <wits>[-]", then a
            // newline and the description.
            string descriptionWithBonus;
            rarity = FindRarity(((ItemData)allItems[i]).baseItemValue);
            refID = ((ItemData)allItems[i]).refID;
            descriptionWithBonus = "";

            if (((ItemData)allItems[i]).itemType == ItemType.Weapon && ((ItemData)allItems[i]).ShippableItem) {
                // The cast to WeaponData assumes every Weapon-type item asset is a WeaponData; any
                // other subclass would throw here.
                WeaponData weapon = (WeaponData)allItems[i];
                if (weapon.strength != 0) {
                    descriptionWithBonus += (weapon.strength > 0 ? "[FFF599]+" : "[D187FF]") + weapon.strength + " " + Localization.instance.Get("stats_str") + "[-]";
                }
                if (weapon.wits != 0) {
                    if (descriptionWithBonus != "") descriptionWithBonus += ", ";
                    descriptionWithBonus +=  (weapon.wits > 0 ? "[FFF599]+" : "[D187FF]" ) + weapon.wits + " " + Localization.instance.Get("stats_wits") + "[-]";
                }
                if (weapon.fate != 0) {
                    if (descriptionWithBonus != "") descriptionWithBonus += ", ";
                    descriptionWithBonus += ( weapon.fate > 0 ? "[FFF599]+" : "[D187FF]" ) + weapon.fate + " " + Localization.instance.Get("stats_fate") + "[-]";
                }
                // The newline separates bonuses from the description only when at least one bonus
                // was written.
                if(descriptionWithBonus != "") descriptionWithBonus += "\n";
                descriptionWithBonus += lz.Get(refID + "_desc");
                weaponsList.Add(new DataLogEntry(refID, lz.Get(refID + "_name"), descriptionWithBonus, ((ItemData)allItems[i]).spriteName, rarity));

            } else if (((ItemData)allItems[i]).itemType == ItemType.Armor && ((ItemData)allItems[i]).ShippableItem) {

                // Same bonus-line construction as weapons, with the same colour and separator
                // rules, read from ArmorData.
                ArmorData armor = (ArmorData)allItems[i];
                if (armor.strength != 0) {
                    descriptionWithBonus += (armor.strength > 0 ? "[FFF599]+": "[D187FF]") + armor.strength + " "+ Localization.instance.Get("stats_str") +"[-]";
                }
                if (armor.wits != 0) {
                    if (descriptionWithBonus != "") descriptionWithBonus += ", ";
                    descriptionWithBonus += (armor.wits > 0 ? "[FFF599]+": "[D187FF]") + armor.wits + " "+ Localization.instance.Get("stats_wits") +"[-]";
                }
                if (armor.fate != 0) {
                    if (descriptionWithBonus != "") descriptionWithBonus += ", ";
                    descriptionWithBonus += (armor.fate > 0 ? "[FFF599]+": "[D187FF]") + armor.fate + " "+ Localization.instance.Get("stats_fate") +"[-]";
                }
                if(descriptionWithBonus != "") descriptionWithBonus += "\n";
                descriptionWithBonus += lz.Get(refID + "_desc");
                armorList.Add(new DataLogEntry(refID, lz.Get(refID + "_name"), descriptionWithBonus, ((ItemData)allItems[i]).spriteName, rarity));
            } else if ((((ItemData)allItems[i]).itemType == ItemType.Consumable || ((ItemData)allItems[i]).itemType == ItemType.Potion || ((ItemData)allItems[i]).itemType == ItemType.Throwable || ((ItemData)allItems[i]).itemType == ItemType.Pet) && ((ItemData)allItems[i]).ShippableItem == true) {
                    // Consumable, Potion, Throwable and Pet items all share one list and get no
                    // bonus prefix. They are also indexed in allConsumables for lookup by refID.
                    consumablesList.Add(new DataLogEntry(refID, lz.Get(refID + "_name"), lz.Get(refID + "_desc"), ((ItemData)allItems[i]).spriteName, rarity));
                    if (!allConsumables.ContainsKey(((ItemData)allItems[i]).refID)) {
                        allConsumables.Add(((ItemData)allItems[i]).refID, (ItemData)allItems[i]);
                    }
            } else if (((ItemData)allItems[i]).itemType == ItemType.Gun && ((ItemData)allItems[i]).ShippableItem) {
                gunsList.Add(new DataLogEntry(refID, lz.Get(refID + "_name"), lz.Get(refID + "_desc"), ((ItemData)allItems[i]).spriteName, rarity));
            }
        }

        // Each event-trigger prefab can contribute several entries, one per EventData in its
        // EventSpawner. The entry refID is the EventData name, and every entry uses the first
        // graphic of its prefab. A prefab missing either component, or with an empty graphic list,
        // throws here.
        for (int i = 0; i < allEvents.Length; i++) {
            rarity = 1;
            EventSpawner eventSpawnScript = ((GameObject)allEvents[i]).GetComponent<EventSpawner>();
            foreach (EventData eventData in eventSpawnScript.eventList) {
                rarity = FindRarity(eventData.eventValue);
                eventsList.Add(new DataLogEntry(eventData.name, lz.Get(eventData.name + "_name"), lz.Get(eventData.name + "_desc"), rarity, ((GameObject)allEvents[i]).GetComponent<MapPlaceableGraphicAssignerElement>().placeableGraphicInfo[0].animated, ((GameObject)allEvents[i]).GetComponent<MapPlaceableGraphicAssignerElement>().placeableGraphicInfo[0].sprite));
            }
        }

        // A theme's rarity comes straight from its dataLogRating without FindRarity. Themes are
        // listed only when shippable and when their "_name" localization key exists, which is
        // checked directly on the localization dictionary.
        for (int i = 0; i < allThemes.Length; i++) {
            MapTheme themeScript = (MapTheme)allThemes[i];
            rarity = themeScript.dataLogRating;
            if (themeScript.isShippable && lz.mDictionary.ContainsKey(themeScript.refID + "_name")) {
                themesList.Add(new DataLogEntry(themeScript.refID, lz.Get(themeScript.refID + "_name"), lz.Get(themeScript.refID + "_desc"), rarity, true, themeScript.dataLogSpriteName));
            }
        }

        // Enemy prefabs need both EnemyAnimationManager and EnemyInstance to be considered;
        // prefabs flagged isFollower go to companions instead of enemies. Both kinds are marked
        // animated after construction.
        for (int i = 0; i < allEnemies.Length; i++) {
            EnemyAnimationManager enemyAnimationScript = ((GameObject)allEnemies[i]).GetComponent<EnemyAnimationManager>();
            EnemyInstance enemyInstanceScript = ((GameObject)allEnemies[i]).GetComponent<EnemyInstance>();
            if (enemyAnimationScript != null && enemyInstanceScript != null) {
                if (!enemyInstanceScript.isFollower) {
                    if (enemyInstanceScript.isShippable) {
                        rarity = FindRarity(enemyInstanceScript.enemyValue);
                        enemyList.Add(new DataLogEntry(enemyInstanceScript.refID, lz.Get(enemyInstanceScript.refID + "_name"), lz.Get(enemyInstanceScript.refID + "_desc"), rarity, true, enemyInstanceScript.dataLogIconName));
                        enemyList[enemyList.Count - 1].animated = true;
                    }
                } else {
                    if (enemyInstanceScript.isShippable) {
                        companionsList.Add(new DataLogEntry(enemyInstanceScript.refID, lz.Get(enemyInstanceScript.refID + "_name"), lz.Get(enemyInstanceScript.refID + "_desc"), rarity, true, enemyInstanceScript.dataLogIconName));
                        companionsList[companionsList.Count - 1].animated = true;
                    }
                }
            }
        }

        // Saved statuses are applied before the defaults below, so a loaded file never undoes the
        // default consumables on the first run that sets the flag.
        LoadDataLog();
        // A PlayerPrefs flag limits this to once per device. Three consumables start as
        // newlyDiscovered, then the log is saved so the change persists even without a later
        // discovery.
        if (PlayerPrefs.GetInt("ConsumableDefaultsApplied") != 1) {
            List<string> defaultItems = new List<string>();

            defaultItems.Add("item_grenade");
            defaultItems.Add("item_juice");
            defaultItems.Add("item_regen_bandage");

            for (int i = 0; i < consumablesList.Count; i++) {
                if (defaultItems.Contains(consumablesList[i].refID)) {
                    consumablesList[i].status = DataLogEntry.DataEntryStatus.newlyDiscovered;
                }
            }

            PlayerPrefs.SetInt("ConsumableDefaultsApplied", 1);
            SaveDataLog();
        }


        // Counts every entry regardless of status; countDiscoveredEntries plus
        // countUndiscoveredEntries adds up to this while the lists are unchanged.
        totalEntries = weaponsList.Count + armorList.Count + consumablesList.Count + gunsList.Count + enemyList.Count + companionsList.Count + eventsList.Count + themesList.Count;
    }

    /// <summary>
    /// Only reacts if the refID matches an entry that is still undiscovered. It tells the
    /// UIRoot-tagged object to flash a notice and tells DataLogUI with category index 1 (the index
    /// for enemies in this file). It does not call SaveDataLog, unlike the theme, event and item
    /// variants.
    /// </summary>
    public static void DiscoverEnemy(string discoveredRefID) {
        for (int i = 0; i < enemyList.Count; i++) {
            if (enemyList[i].refID == discoveredRefID && enemyList[i].status == DataLogEntry.DataEntryStatus.undiscovered) {
                // SendMessage with DontRequireReceiver means a UIRoot object without a
                // NewDataDiscovered handler is not an error. FindGameObjectWithTag still must find
                // a UIRoot object, or the call throws.
                GameObject.FindGameObjectWithTag("UIRoot").SendMessage("NewDataDiscovered", SendMessageOptions.DontRequireReceiver);
                GameObject.Find("DataLogUI").GetComponent<DataLogUI>().EntryDiscovered(discoveredRefID, 1);
                return;
            }
        }
    }

    /// <summary>
    /// Category index 3 marks companions; like enemies, this variant neither saves nor continues
    /// after the first match.
    /// </summary>
    public static void DiscoverCompanion(string discoveredRefID) {
        for (int i = 0; i < companionsList.Count; i++) {
            if (companionsList[i].refID == discoveredRefID && companionsList[i].status == DataLogEntry.DataEntryStatus.undiscovered) {
                GameObject.Find("DataLogUI").GetComponent<DataLogUI>().EntryDiscovered(discoveredRefID, 3);
                GameObject.FindGameObjectWithTag("UIRoot").SendMessage("NewDataDiscovered", SendMessageOptions.DontRequireReceiver);
                return;
            }
        }
    }

    /// <summary>
    /// Achievements are reported for the listed biome refIDs on every call, even when the theme is
    /// already discovered or absent from themesList. Unknown refIDs fall to the default case and
    /// report nothing.
    /// </summary>
    public static void DiscoverTheme(string discoveredRefID) {
        switch (discoveredRefID) {
            case "biome_desert":
                Singletone<GooglePlayManager>.instance.reportAchievementById("ACHIEVEMENT_ID_BIOME_DESERT");
                break;
            case "biome_interior":
                Singletone<GooglePlayManager>.instance.reportAchievementById("ACHIEVEMENT_ID_BIOME_INTERIOR");
                break;
            case "biome_finallevel":
                Singletone<GooglePlayManager>.instance.reportAchievementById("ACHIEVEMENT_ID_BIOME_FINALLEVEL");
                break;
            case "biome_desert_nest":
                Singletone<GooglePlayManager>.instance.reportAchievementById("ACHIEVEMENT_ID_BIOME_DESERT_NEST");
                break;
            case "biome_nest_grass":
                Singletone<GooglePlayManager>.instance.reportAchievementById("ACHIEVEMENT_ID_BIOME_NEST_GRASS");
                break;
            case "biome_grasslands_graveyard":
                Singletone<GooglePlayManager>.instance.reportAchievementById("ACHIEVEMENT_ID_BIOME_GRASSLANDS_GRAVEYARD");
                break;
            case "biome_interior_maze":
                Singletone<GooglePlayManager>.instance.reportAchievementById("ACHIEVEMENT_ID_BIOME_INTERIOR_MAZE");
                break;
            case "biome_desert_wasteland":
                Singletone<GooglePlayManager>.instance.reportAchievementById("ACHIEVEMENT_ID_BIOME_DESERT_WASTELAND");
                break;
            case "biome_interior_research":
                Singletone<GooglePlayManager>.instance.reportAchievementById("ACHIEVEMENT_ID_BIOME_INTERIOR_RESEARCH");
                break;
            default:
                break;
        }

        // The data-log part uses category 0 and saves immediately, returning after the first
        // undiscovered match.
        for (int i = 0; i < themesList.Count; i++) {
            if (themesList[i].refID == discoveredRefID && themesList[i].status == DataLogEntry.DataEntryStatus.undiscovered) {
                GameObject.Find("DataLogUI").GetComponent<DataLogUI>().EntryDiscovered(discoveredRefID, 0);
                GameObject.FindGameObjectWithTag("UIRoot").SendMessage("NewDataDiscovered", SendMessageOptions.DontRequireReceiver);
                SaveDataLog();
                return;
            }
        }
    }

    /// <summary>
    /// Events use category 2; the refID to pass is the EventData name used when the list was built.
    /// </summary>
    public static void DiscoverEvent(string discoveredRefID) {
        for (int i = 0; i < eventsList.Count; i++) {
            if (eventsList[i].refID == discoveredRefID && eventsList[i].status == DataLogEntry.DataEntryStatus.undiscovered) {
                GameObject.Find("DataLogUI").GetComponent<DataLogUI>().EntryDiscovered(discoveredRefID, 2);
                GameObject.FindGameObjectWithTag("UIRoot").SendMessage("NewDataDiscovered", SendMessageOptions.DontRequireReceiver);
                SaveDataLog();
                return;
            }
        }
    }

    /// <summary>
    /// Category 4. There is no return after a match, so if several weapon entries share a refID and
    /// are undiscovered, each triggers its own notification and save.
    /// </summary>
    public static void DiscoverWeapon(string discoveredRefID) {
        for (int i = 0; i < weaponsList.Count; i++) {
            if (weaponsList[i].refID == discoveredRefID && weaponsList[i].status == DataLogEntry.DataEntryStatus.undiscovered) {
                GameObject.Find("DataLogUI").GetComponent<DataLogUI>().EntryDiscovered(discoveredRefID, 4);
                GameObject.FindGameObjectWithTag("UIRoot").SendMessage("NewDataDiscovered", SendMessageOptions.DontRequireReceiver);
                SaveDataLog();
            }
        }
    }

    /// <summary>
    /// Category 5; same scan-to-end behaviour as weapons.
    /// </summary>
    public static void DiscoverArmor(string discoveredRefID) {
        for (int i = 0; i < armorList.Count; i++) {
            if (armorList[i].refID == discoveredRefID && armorList[i].status == DataLogEntry.DataEntryStatus.undiscovered) {
                GameObject.Find("DataLogUI").GetComponent<DataLogUI>().EntryDiscovered(discoveredRefID, 5);
                GameObject.FindGameObjectWithTag("UIRoot").SendMessage("NewDataDiscovered", SendMessageOptions.DontRequireReceiver);
                SaveDataLog();
            }
        }
    }

    /// <summary>
    /// True when the refID has any non-undiscovered status in the armor, weapon, consumable or gun
    /// lists. Enemies, companions, events and themes are not searched, so their refIDs return
    /// false.
    /// </summary>
    public static bool ItemDiscovered(string refID) {
        for (int i = 0; i < armorList.Count; i++) {
            if (armorList[i].refID == refID && armorList[i].status != DataLogEntry.DataEntryStatus.undiscovered) {
                return true;
            }
        }
        for (int j = 0; j < weaponsList.Count; j++) {
            if (weaponsList[j].refID == refID && weaponsList[j].status != DataLogEntry.DataEntryStatus.undiscovered) {
                return true;
            }
        }
        for (int k = 0; k < consumablesList.Count; k++) {
            if (consumablesList[k].refID == refID && consumablesList[k].status != DataLogEntry.DataEntryStatus.undiscovered) {
                return true;
            }
        }
        for (int l = 0; l < gunsList.Count; l++) {
            if (gunsList[l].refID == refID && gunsList[l].status != DataLogEntry.DataEntryStatus.undiscovered) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Category 6; same scan-to-end behaviour as weapons.
    /// </summary>
    public static void DiscoverConsumable(string discoveredRefID) {
        for (int i = 0; i < consumablesList.Count; i++) {
            if (consumablesList[i].refID == discoveredRefID && consumablesList[i].status == DataLogEntry.DataEntryStatus.undiscovered) {
                GameObject.Find("DataLogUI").GetComponent<DataLogUI>().EntryDiscovered(discoveredRefID, 6);
                GameObject.FindGameObjectWithTag("UIRoot").SendMessage("NewDataDiscovered", SendMessageOptions.DontRequireReceiver);
                SaveDataLog();
            }
        }
    }

    /// <summary>
    /// Category 7; same scan-to-end behaviour as weapons.
    /// </summary>
    public static void DiscoverGun(string discoveredRefID) {
        for (int i = 0; i < gunsList.Count; i++) {
            if (gunsList[i].refID == discoveredRefID && gunsList[i].status == DataLogEntry.DataEntryStatus.undiscovered) {
                GameObject.Find("DataLogUI").GetComponent<DataLogUI>().EntryDiscovered(discoveredRefID, 7);
                GameObject.FindGameObjectWithTag("UIRoot").SendMessage("NewDataDiscovered", SendMessageOptions.DontRequireReceiver);
                SaveDataLog();
            }
        }
    }

    /// <summary>
    /// Writing is delegated to a SaveDataLog receiver on the SceneLoader-tagged object. With no
    /// such object, or no receiver, nothing is saved and no error is raised.
    /// </summary>
    public static void SaveDataLog() {
        GameObject sceneLoaderObject = GameObject.FindGameObjectWithTag("SceneLoader");
        if (sceneLoaderObject != null) sceneLoaderObject.SendMessage("SaveDataLog", SaveFileName, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Reads only when the save file exists in persistentDataPath. If SceneLoader is missing, it
    /// returns silently and leaves every entry at its freshly built status.
    /// </summary>
    static void LoadDataLog() {
        bool exists = File.Exists(Application.persistentDataPath + "/" + SaveFileName);
        if (exists) {
            GameObject sceneLoaderObject = GameObject.FindGameObjectWithTag("SceneLoader");
            if (sceneLoaderObject == null) { return; }
            var serializedDataLog = sceneLoaderObject.GetComponent<SceneLoader>().LoadDataLog(SaveFileName);
            DeserializeFromString(serializedDataLog);
        }
    }

    /// <summary>
    /// Produces a brace-and-bracket text like "{crystal : 5, gekkoCredits : 3, WeaponList : [{RefID
    /// : a, Status : 1}, {RefID : b, Status : 0}], ...}". Values are not quoted, and statuses are
    /// written as enum integers. It requires a Hero-tagged object with HeroInstance, since its
    /// currency values are stored alongside the entries.
    /// </summary>
    public static string SerializeToString()
    {
		HeroInstance heroInstance = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>();
		string serializedDataLog = "{";
        serializedDataLog += "crystal : " + heroInstance.Crystal + ", ";
        serializedDataLog += "gekkoCredits : " + heroInstance.GekkoCredits + ", ";
        serializedDataLog += "WeaponList : ["; 
        for(int i = 0; i < weaponsList.Count; i++)
        {
            serializedDataLog += "{";
            serializedDataLog += "RefID : " + weaponsList[i].refID + ", ";
            serializedDataLog += "Status : " + (int)weaponsList[i].status + "}, ";
        }
        // Each list loop leaves a trailing ", " after its last object, and TrimEnd strips it
        // before the closing bracket. An empty list ends in "[", which TrimEnd leaves untouched,
        // so it serializes as "[]".
        serializedDataLog = serializedDataLog.TrimEnd(new char[] { ',', ' ' });
        serializedDataLog += "], ";
        serializedDataLog += "ArmorList : [";
        for (int i = 0; i < armorList.Count; i++) {
            serializedDataLog += "{";
            serializedDataLog += "RefID : " + armorList[i].refID + ", ";
            serializedDataLog += "Status : " + (int)armorList[i].status + "}, ";
        }
        serializedDataLog = serializedDataLog.TrimEnd(new char[] { ',', ' ' });
        serializedDataLog += "], ";
        serializedDataLog += "ThemesList : [";
        for (int i = 0; i < themesList.Count; i++) {
            serializedDataLog += "{";
            serializedDataLog += "RefID : " + themesList[i].refID + ", ";
            serializedDataLog += "Status : " + (int)themesList[i].status + "}, ";
        }
        serializedDataLog = serializedDataLog.TrimEnd(new char[] { ',', ' ' });
        serializedDataLog += "], ";
        serializedDataLog += "EventsList : [";
        for (int i = 0; i < eventsList.Count; i++) {
            serializedDataLog += "{";
            serializedDataLog += "RefID : " + eventsList[i].refID + ", ";
            serializedDataLog += "Status : " + (int)eventsList[i].status + "}, ";
        }
        serializedDataLog = serializedDataLog.TrimEnd(new char[] { ',', ' ' });
        serializedDataLog += "], ";
        serializedDataLog += "EnemyList : [";
        for (int i = 0; i < enemyList.Count; i++) {
            serializedDataLog += "{";
            serializedDataLog += "RefID : " + enemyList[i].refID + ", ";
            serializedDataLog += "Status : " + (int)enemyList[i].status + "}, ";
        }
        serializedDataLog = serializedDataLog.TrimEnd(new char[] { ',', ' ' });
        serializedDataLog += "], ";
        serializedDataLog += "CompanionsList : [";
        for (int i = 0; i < companionsList.Count; i++) {
            serializedDataLog += "{";
            serializedDataLog += "RefID : " + companionsList[i].refID + ", ";
            serializedDataLog += "Status : " + (int)companionsList[i].status + "}, ";
        }
        serializedDataLog = serializedDataLog.TrimEnd(new char[] { ',', ' ' });
        serializedDataLog += "], ";
        serializedDataLog += "GunsList : [";
        for (int i = 0; i < gunsList.Count; i++) {
            serializedDataLog += "{";
            serializedDataLog += "RefID : " + gunsList[i].refID + ", ";
            serializedDataLog += "Status : " + (int)gunsList[i].status + "}, ";
        }
        serializedDataLog = serializedDataLog.TrimEnd(new char[] { ',', ' ' });
        serializedDataLog += "], ";
        serializedDataLog += "ConsumablesList : [";
        for (int i = 0; i < consumablesList.Count; i++) {
            serializedDataLog += "{";
            serializedDataLog += "RefID : " + consumablesList[i].refID + ", ";
            serializedDataLog += "Status : " + (int)consumablesList[i].status + "}, ";
        }
        serializedDataLog = serializedDataLog.TrimEnd(new char[] { ',', ' ' });
        // The last list gets no trailing separator before the outer brace, unlike the earlier
        // ones.
        serializedDataLog += "]";
        serializedDataLog += "}";
        return serializedDataLog;
    }

    /// <summary>
    /// Parses the text back with JSONHelper and copies each saved Status onto the entry with the
    /// same RefID in the current lists. Saved RefIDs with no matching asset are ignored, and
    /// entries missing from the save keep their current status. Crystal and GekkoCredits are
    /// written to the Hero object only when their keys are present.
    /// </summary>
    public static void DeserializeFromString(string serializedDataLog) {
        Dictionary<string, string> usEls = JSONHelper.ConvertStringToDict(serializedDataLog);
        if (usEls.ContainsKey("crystal")) {
            GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>().Crystal = System.Convert.ToInt32(usEls["crystal"]);
        }
        if (usEls.ContainsKey("gekkoCredits")) {
            GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>().GekkoCredits = System.Convert.ToInt32(usEls["gekkoCredits"]);
        }

        // WeaponList is read without a ContainsKey check, so the input must contain it; every
        // other list key is optional.
        List<string> usWeaponList = JSONHelper.ConvertStringToList(usEls["WeaponList"]);
        foreach (string weaponRaw in usWeaponList) {
            Dictionary<string, string> weaponItElements = JSONHelper.ConvertStringToDict(weaponRaw);
            if (weaponsList.Find(ent => ent.refID == weaponItElements["RefID"]) != null) {
                // Enum.ToObject accepts any integer, so a saved number outside the defined
                // statuses is stored as-is rather than rejected.
                weaponsList.Find(ent => ent.refID == weaponItElements["RefID"]).status = (DataLogEntry.DataEntryStatus)Enum.ToObject(typeof(DataLogEntry.DataEntryStatus), System.Convert.ToInt32(weaponItElements["Status"]));
            }
        }

        if (usEls.ContainsKey("ArmorList")) {
            List<string> usArmorList = JSONHelper.ConvertStringToList(usEls["ArmorList"]);
            foreach (string armorRaw in usArmorList) {
                Dictionary<string, string> armorItElements = JSONHelper.ConvertStringToDict(armorRaw);
                if (armorList.Find(ent => ent.refID == armorItElements["RefID"]) != null) {
                    armorList.Find(ent => ent.refID == armorItElements["RefID"]).status = (DataLogEntry.DataEntryStatus)Enum.ToObject(typeof(DataLogEntry.DataEntryStatus), System.Convert.ToInt32(armorItElements["Status"]));
                }
            }
        }
        if (usEls.ContainsKey("ThemesList")) {
            List<string> usThemesList = JSONHelper.ConvertStringToList(usEls["ThemesList"]);
            foreach (string themeRaw in usThemesList) {
                Dictionary<string, string> themeItElements = JSONHelper.ConvertStringToDict(themeRaw);
                if (themesList.Find(ent => ent.refID == themeItElements["RefID"]) != null) {
                    themesList.Find(ent => ent.refID == themeItElements["RefID"]).status = (DataLogEntry.DataEntryStatus)Enum.ToObject(typeof(DataLogEntry.DataEntryStatus), System.Convert.ToInt32(themeItElements["Status"]));
                }
            }
        }
        if (usEls.ContainsKey("EventsList")) {
            List<string> usEventsList = JSONHelper.ConvertStringToList(usEls["EventsList"]);
            foreach (string eventsRaw in usEventsList) {
                Dictionary<string, string> eventsItElements = JSONHelper.ConvertStringToDict(eventsRaw);
                if (eventsList.Find(ent => ent.refID == eventsItElements["RefID"]) != null) {
                    eventsList.Find(ent => ent.refID == eventsItElements["RefID"]).status = (DataLogEntry.DataEntryStatus)Enum.ToObject(typeof(DataLogEntry.DataEntryStatus), System.Convert.ToInt32(eventsItElements["Status"]));
                }
            }
        }
        if (usEls.ContainsKey("EnemyList")) {
            List<string> usEnemyList = JSONHelper.ConvertStringToList(usEls["EnemyList"]);
            foreach (string enemyRaw in usEnemyList) {
                Dictionary<string, string> enemyItElements = JSONHelper.ConvertStringToDict(enemyRaw);
                if (enemyList.Find(ent => ent.refID == enemyItElements["RefID"]) != null) {
                    enemyList.Find(ent => ent.refID == enemyItElements["RefID"]).status = (DataLogEntry.DataEntryStatus)Enum.ToObject(typeof(DataLogEntry.DataEntryStatus), System.Convert.ToInt32(enemyItElements["Status"]));
                }
            }
        }
        if (usEls.ContainsKey("CompanionsList")) {
            List<string> usCompanionsList = JSONHelper.ConvertStringToList(usEls["CompanionsList"]);
            foreach (string companionRaw in usCompanionsList) {
                Dictionary<string, string> companionItElements = JSONHelper.ConvertStringToDict(companionRaw);
                if (companionsList.Find(ent => ent.refID == companionItElements["RefID"]) != null) {
                    companionsList.Find(ent => ent.refID == companionItElements["RefID"]).status = (DataLogEntry.DataEntryStatus)Enum.ToObject(typeof(DataLogEntry.DataEntryStatus), System.Convert.ToInt32(companionItElements["Status"]));
                }
            }
        }
        if (usEls.ContainsKey("GunsList")) {
            List<string> usGunsList = JSONHelper.ConvertStringToList(usEls["GunsList"]);
            foreach (string gunRaw in usGunsList) {
                Dictionary<string, string> gunItElements = JSONHelper.ConvertStringToDict(gunRaw);
                if (gunsList.Find(ent => ent.refID == gunItElements["RefID"]) != null) {
                    gunsList.Find(ent => ent.refID == gunItElements["RefID"]).status = (DataLogEntry.DataEntryStatus)Enum.ToObject(typeof(DataLogEntry.DataEntryStatus), System.Convert.ToInt32(gunItElements["Status"]));
                }
            }
        }
        if (usEls.ContainsKey("ConsumablesList")) {
            List<string> usConsumableList = JSONHelper.ConvertStringToList(usEls["ConsumablesList"]);
            foreach (string consumableRaw in usConsumableList) {
                Dictionary<string, string> consumableItElements = JSONHelper.ConvertStringToDict(consumableRaw);
                if (consumablesList.Find(ent => ent.refID == consumableItElements["RefID"]) != null) {
                    consumablesList.Find(ent => ent.refID == consumableItElements["RefID"]).status = (DataLogEntry.DataEntryStatus)Enum.ToObject(typeof(DataLogEntry.DataEntryStatus), System.Convert.ToInt32(consumableItElements["Status"]));
                }
            }
        }
    }

    /// <summary>
    /// Any status other than undiscovered counts, so newlyDiscovered entries such as the default
    /// consumables raise the research level.
    /// </summary>
    public static int countDiscoveredEntries() {
        int discoveredCount = 0;

        for (int i = 0; i < weaponsList.Count; i++) {
            if (weaponsList[i].status != DataLogEntry.DataEntryStatus.undiscovered) {
                discoveredCount += 1;
            }
        }

        for (int i = 0; i < armorList.Count; i++) {
            if (armorList[i].status != DataLogEntry.DataEntryStatus.undiscovered) {
                discoveredCount += 1;
            }
        }

        for (int i = 0; i < themesList.Count; i++) {
            if (themesList[i].status != DataLogEntry.DataEntryStatus.undiscovered) {
                discoveredCount += 1;
            }
        }

        for (int i = 0; i < eventsList.Count; i++) {
            if (eventsList[i].status != DataLogEntry.DataEntryStatus.undiscovered) {
                discoveredCount += 1;
            }
        }

        for (int i = 0; i < enemyList.Count; i++) {
            if (enemyList[i].status != DataLogEntry.DataEntryStatus.undiscovered) {
                discoveredCount += 1;
            }
        }

        for (int i = 0; i < companionsList.Count; i++) {
            if (companionsList[i].status != DataLogEntry.DataEntryStatus.undiscovered) {
                discoveredCount += 1;
            }
        }

        for (int i = 0; i < gunsList.Count; i++) {
            if (gunsList[i].status != DataLogEntry.DataEntryStatus.undiscovered) {
                discoveredCount += 1;
            }
        }

        for (int i = 0; i < consumablesList.Count; i++) {
            if (consumablesList[i].status != DataLogEntry.DataEntryStatus.undiscovered) {
                discoveredCount += 1;
            }
        }

        return discoveredCount;
    }

    /// <summary>
    /// Counterpart of countDiscoveredEntries over the same eight lists; only the exact undiscovered
    /// status is counted.
    /// </summary>
    public static int countUndiscoveredEntries() {
        int undiscoveredCount = 0;

        for (int i = 0; i < weaponsList.Count; i++) {
            if (weaponsList[i].status == DataLogEntry.DataEntryStatus.undiscovered) {
                undiscoveredCount += 1;
            }
        }

        for (int i = 0; i < armorList.Count; i++) {
            if (armorList[i].status == DataLogEntry.DataEntryStatus.undiscovered) {
                undiscoveredCount += 1;
            }
        }

        for (int i = 0; i < themesList.Count; i++) {
            if (themesList[i].status == DataLogEntry.DataEntryStatus.undiscovered) {
                undiscoveredCount += 1;
            }
        }

        for (int i = 0; i < eventsList.Count; i++) {
            if (eventsList[i].status == DataLogEntry.DataEntryStatus.undiscovered) {
                undiscoveredCount += 1;
            }
        }

        for (int i = 0; i < enemyList.Count; i++) {
            if (enemyList[i].status == DataLogEntry.DataEntryStatus.undiscovered) {
                undiscoveredCount += 1;
            }
        }

        for (int i = 0; i < companionsList.Count; i++) {
            if (companionsList[i].status == DataLogEntry.DataEntryStatus.undiscovered) {
                undiscoveredCount += 1;
            }
        }

        for (int i = 0; i < gunsList.Count; i++) {
            if (gunsList[i].status == DataLogEntry.DataEntryStatus.undiscovered) {
                undiscoveredCount += 1;
            }
        }

        for (int i = 0; i < consumablesList.Count; i++) {
            if (consumablesList[i].status == DataLogEntry.DataEntryStatus.undiscovered) {
                undiscoveredCount += 1;
            }
        }

        return undiscoveredCount;
    }

    /// <summary>
    /// Same rule as countDiscoveredEntries, limited to the consumables list.
    /// </summary>
    public static int countDiscoveredConsumables() {
        int consumableCount = 0;
        for (int i = 0; i < consumablesList.Count; i++) {
            if (consumablesList[i].status != DataLogEntry.DataEntryStatus.undiscovered) {
                consumableCount += 1;
            }
        }
        return consumableCount;
    }
}
