/*
 * A locked object that opens when the hero interacts with it while carrying the key item. Awake
 * spawns the bone-animation prefab as a child and listens for its user triggers. A successful
 * interaction removes the key, passes the effect to UIFXHandler and counts the unlock.
 * OnFXFinished then runs OnActivate, which plays the opening and enables each listener while the
 * turn is locked, and the animation's End trigger destroys the object.
 */
using UnityEngine;
using System.Collections;
using SmoothMoves;
using System.Collections.Generic;

[RequireComponent(typeof(PlaceableObjectInstance))]
[AddComponentMenu("Shattered Planet/Placeables/Lock Object")]
public class LockPlaceable : MonoBehaviour {

    public ItemData key;
    public BoneAnimation boneAnim;
    public bool playingAnimation;
    public string sfxName;
    public GameObject animPrefab; 
    
    public List<GameObject> listeners = new List<GameObject>();
    public List<GameObject> locks = new List<GameObject>();
    
    private bool isActivated = false;
    
    /// <summary>
    /// Awake runs before OnEnable, so boneAnim is set by the time OnEnable replays Idle.
    /// </summary>
    void Awake() {
        GameObject anim = Instantiate(animPrefab) as GameObject;
        anim.transform.parent = this.transform;
        anim.transform.localPosition = Vector3.zero;
        anim.transform.localScale = Vector3.one;
        boneAnim = anim.GetComponent<BoneAnimation>();
        boneAnim.RegisterUserTriggerDelegate(animationTrigger);
        boneAnim.Play("Idle");
    }

    void OnEnable() { 
        boneAnim.Play("Idle");
    }

    /// <summary>
    /// Restores the original textures first so swaps do not stack. Each glyph name replaces the
    /// cyan gate texture, so the cyan case keeps the default and an unknown name leaves it
    /// unchanged.
    /// </summary>
    public void SetGlyph(string glyphName) {
        boneAnim.RestoreTextures();
        switch (glyphName) {
            case "GlyphKeyCyan"         :   boneAnim.SwapTexture("Enemies_atlas", "GlyphGate_Cyan", "Enemies_atlas", "GlyphGate_Cyan");       break;
            case "GlyphKeyGreen"        :   boneAnim.SwapTexture("Enemies_atlas", "GlyphGate_Cyan", "Enemies_atlas", "GlyphGate_Green");      break;
            case "GlyphKeyIndigo"       :   boneAnim.SwapTexture("Enemies_atlas", "GlyphGate_Cyan", "Enemies_atlas", "GlyphGate_Indigo");     break;
            case "GlyphKeyMagenta"      :   boneAnim.SwapTexture("Enemies_atlas", "GlyphGate_Cyan", "Enemies_atlas", "GlyphGate_Magenta");    break;
            case "GlyphKeyOrange"       :   boneAnim.SwapTexture("Enemies_atlas", "GlyphGate_Cyan", "Enemies_atlas", "GlyphGate_Orange");     break;
        }
        boneAnim.Play("Idle");
    }

    IEnumerator OnActivate() { 
        isActivated = true;
        GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().TurnHandler.lockTurn = true;
        boneAnim.Play("Activate");
        if (sfxName != string.Empty) {
            AudioManager.TriggerEvent(sfxName, this.gameObject);
        }
        
        // Listeners are enabled 0.2 s apart, with the wait coming before each one, so three
        // listeners take 0.6 s. The turn stays locked until the last one is active.
        foreach (GameObject listener in listeners) {
            yield return new WaitForSeconds(0.2f);
            listener.SetActive(true);
        }
        
        GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().TurnHandler.lockTurn = false;
    }

    public void OnInteract(GameObject interactor) {
        if (interactor.tag == "Hero" && !isActivated ) {
            HeroInstance hero = interactor.GetComponent<HeroInstance>();
            // The key is matched by reference to its ItemData, so any inventory entry holding that
            // same asset counts.
            ItemInstance itemInInventory = hero.inventory.Find(item => item.itemData == key);

            if (itemInInventory != null) {
                
                this.GetComponent<PlaceableObjectInstance>().movementMask = hero.GetComponent<MovingObject>().movementMask;
                
                // The index is read before RemoveFromInventory is called, so it still refers to
                // the key's slot.
                int idx = hero.inventory.IndexOf(itemInInventory);
                GameObject.Find("UIFXHandler").GetComponent<UIFXHandler>().UseItem(idx, base.transform.position, base.transform.localScale, this.gameObject);
                hero.RemoveFromInventory(itemInInventory);
                // PlayerPrefs.GetInt returns 0 when the key is absent, so the first unlock stores
                // 1.
                int lockCounter = PlayerPrefs.GetInt("LockCounter");
                PlayerPrefs.SetInt("LockCounter", ++lockCounter);

                Singletone<GooglePlayManager>.instance.incrementAchievementById("ACHIEVEMENT_ID_PLACEHOLDER_LOCKS_1", 1);
                Singletone<GooglePlayManager>.instance.incrementAchievementById("ACHIEVEMENT_ID_PLACEHOLDER_LOCKS_2", 1);
                Singletone<GooglePlayManager>.instance.incrementAchievementById("ACHIEVEMENT_ID_PLACEHOLDER_LOCKS_3", 1);
                TutorialManagerLogic.SetTutorialMessageAsFinished("TutorialLevel_Locked_Door");
            }
            else {
                // Without the key the object stays locked and can be tried again; the tutorial
                // message is shown only when a tutorial manager exists.
                GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRootManager>().ShowMessage(Localization.instance.Get("worldText_locked"), base.transform.position);
                if (TutorialManagerLogic.instance != null) {
                    TutorialManagerLogic.ShowTutorialMessage("TutorialLevel_Locked_Door"); 
                }
            }
        }
    } 

    public void OnFXFinished() { 
        StartCoroutine("OnActivate"); 
    }
    
    public void animationTrigger(UserTriggerEvent triggerEvent) {
        if (triggerEvent.tag == "End") {
            Destroy(this.gameObject);
        }
    }
}
