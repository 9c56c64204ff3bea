/*
 * Loads prefabs and data assets from Unity's Resources folders once and serves them through static
 * getters. Awake keeps the object across scene loads, claims the static instance, creates the
 * lookup dictionaries and calls LoadAll. LoadAll fills single-prefab fields with Resources.Load.
 * It fills the keyed dictionaries by scanning whole folders with Resources.LoadAll and indexing
 * each asset by its refID, or by statusName for statuses. Every getter except GetInstance
 * dereferences instance, so calling one before any Awake has run throws a null reference.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Shattered Planet/Resource Cache")]
public class ResourceCache : MonoBehaviour {
    
    /// <summary>
    /// Set by the first Awake to run. Each static getter and InitItemData reads the cached assets
    /// through this field.
    /// </summary>
    public static ResourceCache instance;
    
    private GameObject mapPrefab;
    private GameObject tilePrefab;
    private Dictionary<string, TerrainData> terrainData;
    private Dictionary<string, GameObject> placeablePrefabs;
    private GameObject fogPrefab;
    private GameObject fogTilePrefab;
    private GameObject heroPrefab;
    private GameObject turnHandlerPrefab;
    private GameObject eventHandlerPrefab;
    private GameObject enemyHandlerPrefab;
    private GameObject fxHandlerPrefab;
    private GameObject pathRendererPrefab;
    private GameObject socialPlatformManagerPrefab;
    private GameObject cheatManagerPrefab;
    private GameObject screenshotManagerPrefab;
    private GameObject dataLogManagerPrefab;
    private GameObject cloneUIPrefab;
    private GameObject missionSelectPrefab;
    private GameObject tutorialManagerPrefab;

    private Dictionary<string, GameObject> enemyPrefabs;
    private Dictionary<string, ItemData> itemData;
    private Dictionary<string, BuffData> buffData;
    private Dictionary<string, Status> statusData;
    private GameObject uiPrefab;
    public void Awake(){
        // Marks the object to survive scene loads before the duplicate check, so the first cache
        // persists for the rest of the session.
        DontDestroyOnLoad(gameObject);
        if (instance == null)
            instance = this;
        else
            DestroyImmediate(gameObject);

       // The dictionaries must exist before LoadAll runs, because each loader adds into them
       // directly and would throw on a null dictionary.
       terrainData = new Dictionary<string, TerrainData>();
        placeablePrefabs = new Dictionary<string, GameObject>();
        enemyPrefabs = new Dictionary<string, GameObject>();
        itemData = new Dictionary<string, ItemData>();
        buffData = new Dictionary<string, BuffData>();
        statusData = new Dictionary<string, Status>();
        LoadAll();
    }

    //load game data
    public void LoadAll() {
        mapPrefab = LoadPrefab("Map/Map");
        tilePrefab = LoadPrefab("Map/Tile/Tile");
        LoadTileData("Map/TerrainData");
        LoadPlaceablePrefabs("PlaceableObjects/PlaceableObject Prefabs");
        fogPrefab = LoadPrefab("Map/Fog");
        fogTilePrefab = LoadPrefab("Map/Tile/Fog");
        heroPrefab = LoadPrefab("Hero/Hero");
        turnHandlerPrefab = LoadPrefab("Hero/Turn Handler");
        eventHandlerPrefab = LoadPrefab("Events/Event Handler");
        enemyHandlerPrefab = LoadPrefab("Enemies/Enemy Handler");
        fxHandlerPrefab = LoadPrefab("Animations/FX/InGameFXHandler");
        
        pathRendererPrefab = LoadPrefab("UI/PathRenderer");

        socialPlatformManagerPrefab = LoadPrefab("SocialPlatform/SocialPlatformManager");
        screenshotManagerPrefab = LoadPrefab("SocialPlatform/ScreenshotManager");
        cheatManagerPrefab = LoadPrefab("Debug/CheatManager");
        dataLogManagerPrefab = LoadPrefab("DataLog/DataLogManager");
        tutorialManagerPrefab = LoadPrefab("UI/TutorialManager");
        

        LoadEnemyPrefabs("Enemies");
        LoadItemData("Items");
        LoadBuffData("Buffs");
        LoadStatusData("Hero/Statuses");
        uiPrefab = LoadPrefab("UI/UI Root (2D)");
        cloneUIPrefab = LoadPrefab("UI/CloneVatUI");
        missionSelectPrefab = LoadPrefab("UI/MissionSelectorPrefab");
    }

    public static ResourceCache GetInstance() {
        return instance;
    }

    /// <summary>
    /// Returns whatever LoadAll stored. That is null if nothing at the path loaded as a GameObject.
    /// </summary>
    public static GameObject GetMapPrefab() {
        return instance.mapPrefab;
    }

    public static GameObject GetTilePrefab() {
        return instance.tilePrefab;
    }

    /// <summary>
    /// An unknown refID gives null rather than an exception, so callers must check the result. A
    /// null refID still throws, because Dictionary rejects null keys.
    /// </summary>
    public static TerrainData GetTileData(string refID) {
        if (instance.terrainData.ContainsKey(refID))
            return instance.terrainData[refID];
        else
            return null;
    }

    public static GameObject GetPlaceablePrefab(string refID) {
        if (instance.placeablePrefabs.ContainsKey(refID))
            return instance.placeablePrefabs[refID];
        else
            return null;
    }

    public static GameObject GetFogPrefab() {
        return instance.fogPrefab;
    }

    public static GameObject GetFogTilePrefab() {
        return instance.fogTilePrefab;
    }

    public static GameObject GetHeroPrefab() {
        return instance.heroPrefab;
    }

    public static GameObject GetTurnHandlerPrefab() {
        return instance.turnHandlerPrefab;
    }

    public static GameObject GetEventHandlerPrefab() {
        return instance.eventHandlerPrefab;
    }

    public static GameObject GetEnemyHandlerPrefab() {
        return instance.enemyHandlerPrefab;
    }

    public static GameObject GetFXHandlerPrefab() {
        return instance.fxHandlerPrefab;
    }

    public static GameObject GetPathRendererPrefab() {
        return instance.pathRendererPrefab;
    }

    public static GameObject GetSocialPlatformManagerPrefab()
    {
        return instance.socialPlatformManagerPrefab;
    }

    public static GameObject GetScreenshotManagerPrefab()
    {
        return instance.screenshotManagerPrefab;
    }
    public static GameObject GetCheatManagerPrefab()
    {
        return instance.cheatManagerPrefab;
    }
    public static GameObject GetDataLogManagerPrefab()
    {
        return instance.dataLogManagerPrefab;
    }
    public static GameObject GetTutorialManagerPrefab()
    {
        return instance.tutorialManagerPrefab;
    }
    /// <summary>
    /// The key is the refID of the EnemyInstance component on the prefab, not the prefab's file
    /// name.
    /// </summary>
    public static GameObject GetEnemyPrefab(string refID) {
        if (instance.enemyPrefabs.ContainsKey(refID))
            return instance.enemyPrefabs[refID];
        else
            return null;
    }

    public static ItemData GetItemData(string refID) {
        if (instance.itemData.ContainsKey(refID))
            return instance.itemData[refID];
        else
            return null;
    }

    public static BuffData GetBuffData(string refID) {
        if (instance.buffData.ContainsKey(refID))
            return instance.buffData[refID];
        else
            return null;
    }

    /// <summary>
    /// Statuses are keyed by statusName, not refID, so callers must pass the status name here.
    /// </summary>
    public static Status GetStatusData(string refID) {
        if (instance.statusData.ContainsKey(refID))
            return instance.statusData[refID];
        else
            return null;
    }

    public static GameObject GetUIPrefab() {
        return instance.uiPrefab;
    }

    public static GameObject GetCloneUIPrefab() {
        return instance.cloneUIPrefab;
    }

    public static GameObject GetMissionSelectPrefab() {
        return instance.missionSelectPrefab;
    }

    //load methods
    private GameObject LoadPrefab(string path) {
        // The `as` cast yields null both when the path has no asset and when the asset there is
        // not a GameObject.
        return Resources.Load(path) as GameObject;
    }

    private void LoadTileData (string path) {
        // The type filter returns only TerrainData assets under the folder and its subfolders.
        // Anything else in that folder is ignored.
        Object[] tileData = Resources.LoadAll(path, typeof(TerrainData));
        foreach (Object data in tileData) {
            // With duplicate refIDs the first asset Resources returns is kept, and each later one
            // is logged and skipped. For example, two assets with refID "grass" leave one entry
            // and log one error.
            if (terrainData.ContainsKey(((TerrainData)data).refID)) {
                Debug.LogError("Terrain RefID duplicate found: " + ((TerrainData)data).refID);
            }
            else
                terrainData.Add(((TerrainData)data).refID, (TerrainData)data);
        }
    }

    private void LoadPlaceablePrefabs(string path) {
        // This local array shadows the field of the same name, which is why the field is reached
        // through `this.` below.
        Object[] placeablePrefabs = Resources.LoadAll(path, typeof(GameObject));
        // This local shadows the static instance field. Inside this method, instance means the
        // component found on the prefab.
        PlaceableObjectInstance instance;
        foreach (Object prefab in placeablePrefabs) {
            instance = ((GameObject)prefab).GetComponent<PlaceableObjectInstance>();
            // Prefabs without a PlaceableObjectInstance component are skipped without any log, so
            // they can never be looked up.
            if (instance != null) {
                if (this.placeablePrefabs.ContainsKey(instance.refID)) {
                    Debug.LogError("Placeables RefID duplicate found: " + instance.refID + " on Object: " + instance.name);
                }
                else
                    this.placeablePrefabs.Add(instance.refID, (GameObject)prefab);
            }
        }
    }

    private void LoadEnemyPrefabs(string path) {
        Object[] enemyPrefabs = Resources.LoadAll(path, typeof(GameObject));
        EnemyInstance instance;
        foreach (Object prefab in enemyPrefabs) {
            // Works like the placeable loader. Any GameObject under the folder that lacks an
            // EnemyInstance component is silently left out of the lookup.
            instance = ((GameObject)prefab).GetComponent<EnemyInstance>();
            if(instance != null) {
                if (this.enemyPrefabs.ContainsKey(instance.refID)) {
                    Debug.LogError("Enemy RefID duplicate found: " + instance.refID);
                }
                else
                    this.enemyPrefabs.Add(instance.refID, (GameObject)prefab);
            }
        }
    }

    private void LoadItemData(string path) {
        Object[] itemDataPrefabs = Resources.LoadAll(path, typeof(ItemData));
        foreach (Object data in itemDataPrefabs) {
            // Items follow the same first-wins rule as terrain: a repeated refID is logged and the
            // later asset is dropped.
            if (this.itemData.ContainsKey(((ItemData)data).refID)) {
                Debug.LogError("Item RefID duplicate found: " + ((ItemData)data).refID);
            }
            else
                this.itemData.Add(((ItemData)data).refID, (ItemData)data);
        }
    }

    /// <summary>
    /// LoadAll never calls this, so item Init runs only when some caller invokes it after loading.
    /// Each call runs Init on every stored item again, and calling it before any Awake throws.
    /// </summary>
    public static void InitItemData() {
        foreach (ItemData data in instance.itemData.Values) {
            data.Init();
        }
    }

    private void LoadBuffData(string path) {
        Object[] buffDataPrefabs = Resources.LoadAll(path, typeof(BuffData));
        foreach (Object data in buffDataPrefabs) {
            // Buff assets are indexed by refID with the same first-wins duplicate handling.
            if (buffData.ContainsKey(((BuffData)data).refID)) {
                Debug.LogError("Buff RefID duplicate found: " + ((BuffData)data).refID);
            }
            else
                buffData.Add(((BuffData)data).refID, (BuffData)data);
        }
    }

    private void LoadStatusData(string path) {
        Object[] statusPrefabs = Resources.LoadAll(path, typeof(Status));
        foreach (Object data in statusPrefabs) {
            // A second status with the same statusName is logged and skipped, so only the first is
            // ever returned by GetStatusData.
            if (statusData.ContainsKey(((Status)data).statusName)) {
                Debug.LogError("Status name duplicate found: " + ((Status)data).statusName);
            }
            else
                statusData.Add(((Status)data).statusName, (Status)data);
        }
    }
}
