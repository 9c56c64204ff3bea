/*
 * Puts an item on the map as a pickup, turning a generic mystery item into a concrete potion when
 * it starts, writing it into the placeable's save strings, and handing it to the hero on
 * interaction. Start resolves the item and its sprite and, if updateOnTick is set, adds the object
 * to the turn handler's listeners, where OnTick counts turns toward auto-use. The drop coroutines
 * move the item in an arc and then check the tile it lands on for blight or spreading fire.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Shattered Planet/Placeables/Item Pick Up")]
public class ItemPlaceable : MonoBehaviour {
 
    /// <summary>
    /// Cap on distinct bottles: once UsedBottles holds this many entries, or as many as the pool,
    /// new mystery items only reuse potions already listed there.
    /// </summary>
    public const int MYSTERY_POTION_COUNT = 6;
    public ItemInstance item;
    public int turnsToAutoUse = 6;
    public bool updateOnTick; 
    private int currentTurn; 
    public bool isMissionObjective; 

    public string tutorialTrigger = string.Empty;
    //aniim
    public GameObject  spawnParent;
    private tk2dSprite shadow;
	
    private bool isSpawnerPlaceable {
        get {
            return spawnParent != null; 
        }
    }
	
    void Start() {
        tk2dSprite sprite = this.GetComponent<tk2dSprite>();
        if (item.itemData.isMysterious) {
            if (item.itemData.refID == "item_mystery_base") {
                // The pool is every ItemData under Resources/Items/Mystery that is not flagged
                // excludeFromMysteryPool.
                ItemData[] allItems = System.Array.ConvertAll(Resources.LoadAll("Items/Mystery", typeof(ItemData)), o => (ItemData)o); 
                List<ItemData> potions = new List<ItemData>(allItems);
				potions = potions.FindAll(m => m.excludeFromMysteryPool == false);
                
                ItemSpriteTable table = GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().ItemSpriteTable;
                Dictionary<string, string> alreadyUsed = table.UsedBottles;
				// For example, with 6 entries in UsedBottles, or 3 entries and only 3 potions in
				// the pool, the draw keeps only a potion whose refID or name is already a key
				// there. This branch does not call AssignSprite.
				if (alreadyUsed.Count >= MYSTERY_POTION_COUNT || alreadyUsed.Count >= potions.Count) {
                    while (item.itemData.refID == "item_mystery_base") {
                        ItemData potion = potions[Random.Range(0, potions.Count)];
                        if (alreadyUsed.ContainsKey(potion.refID) || alreadyUsed.ContainsKey(potion.itemName)) {
                            item.itemData = potion;
                            Debug.LogWarning(this.name + ": assigned " + item.itemData.itemName);
                            break;
                        }
                    }
                }
                else if (item.itemData.itemType == ItemType.Consumeable || item.itemData.itemType == ItemType.Throwable) {
                    if (alreadyUsed.Count == 0) {
                        foreach (ItemData d in potions) {
                            if (d.refID == "item_healing_fluid") {
                                item.itemData = d; 
                                break;
                            }
                        }
                    }
                    else {
                        
                        while (item.itemData.refID == "item_mystery_base") {
                            ItemData potion = potions[Random.Range(0, potions.Count)];
                            
                            if (potion.refID != "item_mystery_base" && !alreadyUsed.ContainsKey(potion.refID)) {
                                Debug.LogWarning(item.itemData.refID + ": was assigned " + item.itemData.itemName);
                                item.itemData = potion;
                                Debug.LogWarning(potion.refID + ": assigned " + item.itemData.itemName);
                                break;
                            }
                        }
                    }

                    // Runs after either case, including when no healing fluid was found and the
                    // item is still the base item.
                    item.itemData.AssignSprite();
                }
                else {

                    // Other item types draw from the whole pool, with no used-bottle check, until
                    // the draw is not the base item.
                    while (item.itemData.refID == "item_mystery_base") {

                        item.itemData = potions[Random.Range(0, potions.Count)];

                    }
                    item.itemData.AssignSprite();
                }
            }
            else { //has been randomized previously 
                // An item resolved earlier keeps its potion. Only one without an unrevealed name
                // gets a sprite assigned here.
                if (item.itemData.unrevealedName == string.Empty) {
                    item.itemData.AssignSprite();
                }
                else if (item.itemData.IsRevealed) {
                    Debug.LogError("This mystery item has been revealed previously!!!");
                }
            }
        }
        sprite.SetSprite(item.itemData.spriteCollection, item.itemData.spriteName);

        if (updateOnTick) {
            GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().TurnHandler.listeners.Add(this.gameObject);
        }
    }

    #region serialization 
    /// <summary>
    /// Appends a string of the form {name : ItemPlaceable, body : {...}} to the placeable's list,
    /// with the body produced by ItemInstance.SerializeToString.
    /// </summary>
    public void SerializeComponentToString(PlaceableObjectInstance placeable) {
        string str = "{";
        str += "name : ItemPlaceable, ";
        str += "body : {" + item.SerializeToString() + "}";
        str += "}";

        placeable.serializationStrings.Add(str);
    }

    /// <summary>
    /// Expects the keys name and body. Entries belonging to other components are ignored, while a
    /// missing key makes the dictionary indexer throw KeyNotFoundException.
    /// </summary>
    public void DeserializeComponent(Dictionary<string, string> serializedComponent) {
        if (serializedComponent["name"] != "ItemPlaceable")
            return;

        item = ItemInstance.DeserializeFromString(serializedComponent["body"]);
    }

    #endregion


    #region Functionality
    
    // This must be called when another object interacts with the item
    public void OnInteract(GameObject interactor) {

        // Nothing happens unless the interactor is tagged Hero and OnPickedUp accepts the item; a
        // refused pickup leaves the object in place.
        if (interactor.tag == "Hero" && item.itemData.OnPickedUp(interactor, item)) {
            if (isMissionObjective) {
                MissionSelectorManager.currentMissionInfo.SetObjectiveComplete(ObjectiveType.CollectItem, item.itemData.refID); 
            }
            Dictionary<string, string> parms = new Dictionary<string, string>();
            parms.Add("Refid", item.itemData.refID);
            parms.Add("Distance",interactor.GetComponent<HeroInstance>().levelDepth.ToString());
            parms.Add("Number in stack",item.amount.ToString());
            parms.Add("GlobalVarsVersion",(SceneLoader.version).ToString());
            // The hero level is read from the object tagged Hero, not from the interactor.
            parms.Add("HeroLevel",GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>().level.ToString());
            FlurryReporter.LogEvent("Item picked up", parms, false);

            if (item.itemData.refID == "item_SPECIAL_amulet_yendor") {
                Singletone<GooglePlayManager>.instance.reportAchievementById("ACHIEVEMENT_ID_PLACEHOLDER_AMULET");
            }
            if (tutorialTrigger != string.Empty) {
                TutorialManagerLogic.ShowTutorialMessage(tutorialTrigger);
            }
            Object.Destroy(this.gameObject);
        }
    }
    
    #endregion
    
    #region AI Update
	void OnTick() {
        if (item.itemData.useAutomaticallyOnCharged == false) {
            return;
        }
		// currentTurn starts at 0, so with turnsToAutoUse at 6 the sixth counted tick uses the
		// item, with this object as both user and target, and destroys it.
		currentTurn++;
        if (currentTurn >= turnsToAutoUse) {
			item.itemData.UseItem(item, gameObject, gameObject);
            Object.Destroy(this.gameObject);
        }
	}
    #endregion
    

    #region aniim 
    public void StartLootDropAnimation(Vector3 destination) {
        StartCoroutine(PlayItemDropAnimation(destination, 1200.0f, 0.7f));
    }
    public void StartInventoryDropAnimation(Vector3 destination) {
        StartCoroutine(PlayItemDropAnimation(destination, 600.0f, 0.4f));
    }

    void OnDestroy() {
        StopAllCoroutines();
    }

    /// <summary>
    /// Height is integrated from a vertical velocity that falls linearly from +jumpPower to
    /// -jumpPower, giving an arc that peaks at half time at about jumpPower*jumpTime/4. For
    /// example, 600*0.4/4 gives 60 units. The ground position moves linearly from start to
    /// destination.
    /// </summary>
    public IEnumerator PlayItemDropAnimation(Vector3 destination, float jumpPower, float jumpTime) {
        Transform thisTransform = this.transform;
        
        Vector3 startPos = thisTransform.position;
        float height = 0.0f;
        float verticalVelocity = jumpPower;
        float curTime = 0.0f;

        while (curTime < jumpTime) {
            curTime += Time.deltaTime;
            height += verticalVelocity * Time.deltaTime;
            verticalVelocity = Mathf.Lerp(jumpPower, -jumpPower, curTime / jumpTime);

            Vector3 basePos = Vector3.Lerp(startPos, destination, curTime / jumpTime);
            Vector3 resultantPos = basePos + Vector3.up * height;

            thisTransform.position = resultantPos;
            if (shadow) {
                // Alpha is 3*(t/T)-2, which stays at or below zero until two thirds of the flight,
                // then rises to 1 on landing.
                shadow.color = new Color(1, 1, 1, (curTime/jumpTime) * 3.0f - 2);
            }
            yield return null;
        }

        // Snaps to the exact destination, since the last frame's step can overshoot jumpTime.
        thisTransform.position = destination;

        // Requires the object to have a parent transform. An item that lands on a tile with blight
        // past the Spore state is destroyed; on spreading fire, the placeable's DeathFire
        // coroutine is started instead.
        TileInstance tile = thisTransform.parent.GetComponent<TileInstance>();
        if (tile != null) {
            if (tile.blight != null && tile.blight.blightState > Blight.State.Spore) {
                GameObject.Destroy(this.gameObject); 
            }

            else if (tile.groundEffect != null && tile.groundEffect.GetType() == typeof(Fire) && ((Fire)tile.groundEffect).allowSpreading) {
                GetComponent<PlaceableObjectInstance>().StartCoroutine("DeathFire");
            }
        }

    }
    #endregion
}
