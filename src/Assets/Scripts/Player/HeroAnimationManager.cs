/*
 * Builds and drives the hero's skeletal animation rig and the sounds and messages tied to it. Init
 * fills empty settings with defaults, builds the rig from a prefab under Resources "Animations/",
 * picks the polymorphed or standard setup and then starts ShowPlayer to play the entry animation
 * and reveal the mesh. SetStandardAnimation and SetPolymorphedAnimation both rebuild the rig
 * through SetAnimation; the standard path then re-skins it in SetHeadWeaponsAndArmor from the ID
 * suffixes and the hero's equipment. The Play methods pick a "Front" or "Back" clip from facing
 * and mirror right-facing directions by scale; most take a shorter path while polymorphed. Clip
 * trigger tags come back through animationTrigger and become SendMessage calls such as
 * OnAnimationFinished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Attached to the main Hero GameObject: Handles all the animations and SFX for the Hero.
/// </summary>
public class HeroAnimationManager : BaseAnimManager 
{
    /// <summary>
    /// Loaded from "Animations/" plus a prefab name and reloaded on every SetAnimation call.
    /// </summary>
    public GameObject HeroAnimationPrefab;
    /// <summary>
    /// Child instance of the prefab that carries the BoneAnimation; SetAnimation destroys it and
    /// builds a new one, so never hold on to an old reference.
    /// </summary>
    public GameObject heroAnimationObject;

    /// <summary>
    /// Prefab name for the unpolymorphed rig; SerializeToString writes it under the key
    /// "animPrefabName".
    /// </summary>
    public string standardPrefabName;
    public string atlasName;
    /// <summary>
    /// Suffix of the texture variant to show. SetHeadWeaponsAndArmor swaps each
    /// "&lt;part&gt;&lt;defaultID&gt;" sprite for "&lt;part&gt;&lt;currentID&gt;", e.g. defaultID
    /// "A" and currentID "C" replace "F_headA" with "F_headC".
    /// </summary>
    public string currentID;
    public string defaultID;
    public bool longHair;
    public bool useTorso;
    public bool useFrontHair;
    /// <summary>
    /// When true, texture swaps are skipped and most Play methods use a polymorph path instead of
    /// the named clips.
    /// </summary>
    public bool isPolymorphed;
    public string polymorphPrefabName;

    /// <summary>
    /// Set only by SetHeadWeaponsAndArmor from the equipped weapon and read by PlayAttackAnimation
    /// to pick the clip.
    /// </summary>
    private MeleeType meleeType;

    /// <summary>
    /// Must run before any Play method, since it assigns boneAnimation and shadow, which all of
    /// them use.
    /// </summary>
    public void Init()
    {
        //check for empty strings
        if (standardPrefabName == string.Empty) {
            standardPrefabName = "RenegadeAnimation";
        }
        if (atlasName == string.Empty) {
            atlasName = "Renegade_atlas";
        }
        if (currentID == string.Empty) {
            currentID = "A";
        }
        if (defaultID == string.Empty) {
            defaultID = "A";
        }

        // With the defaults this loads "Animations/RenegadeAnimation".
        HeroAnimationPrefab = Resources.Load("Animations/" + standardPrefabName) as GameObject;
        heroAnimationObject = (GameObject) Instantiate(HeroAnimationPrefab, transform.position, Quaternion.identity);
        // Parenting keeps the rig moving with the hero.
        heroAnimationObject.transform.parent = transform;

        // Both branches go through SetAnimation, which destroys the instance just made and builds
        // a fresh one from the chosen prefab name.
        if (isPolymorphed) {
            SetPolymorphedAnimation(polymorphPrefabName);
        }
        else {
            // Passes false for showMeshOnFinish, so the mesh stays transparent until ShowPlayer
            // reveals it.
            SetStandardAnimation(standardPrefabName, atlasName, defaultID, currentID, longHair, useTorso, useFrontHair, false);
        }
        
		// heroAnimationObject is now the instance from SetAnimation. The hero needs a child named
		// "Shadow" with a tk2dSprite, or the lookup chain throws.
		boneAnimation = heroAnimationObject.GetComponent<SmoothMoves.BoneAnimation>();
        shadow = transform.Find("Shadow").GetComponent<tk2dSprite>();

        // Started by name. A later SetAnimation call runs StopAllCoroutines and would cancel it.
        StartCoroutine("ShowPlayer");
    }

    IEnumerator ShowPlayer()
    {
        // Plays the teleport-in sound event. The hero drops in from above only when falling
        // outside the HUB map; otherwise it teleports in.
        AudioManager.TriggerEvent("Play_ItemTeleportIn", gameObject);
        if (GetComponent<HeroInstance>().isFalling && !GetComponent<HeroInstance>().HUBMap) {
            // Forcing FrontLeft makes the drop use the front clip with no mirroring, to match the
            // "Front Land" clip FallToLevel ends on.
            facing = Facing.FrontLeft;
            PlayFallToLevelAnimation();
        }
        else {
            // false picks the reverse teleport clip, which queues "Front Idle" after it.
            PlayTeleportAnimation(false); //teleport in and then play idle animation
        }

        yield return new WaitForSeconds(0.1f); //allow mesh to be enabled
        // SetAnimation left the mesh at alpha 0, so this either keeps it hidden for an invisible
        // hero or shows it in full.
        if (isInvisible) {
            boneAnimation.SetMeshColor(new Color(1f, 1f, 1f, 0f));
        }
        else {
            boneAnimation.SetMeshColor(Color.white);
        }

    }

    //Save the anim info here to be used when loading

    /// <summary>
    /// Serializes to string. Serializes this Player's animation info.
    /// </summary>
    /// <returns>The serialized string in the form of a dictionary.</returns>
    public string SerializeToString()
    {
        // Builds "key : value" pairs joined by ", ". Booleans print as "True" or "False", which
        // bool.Parse in DeserializeFromString accepts.
        string serializedAnim = string.Empty;
        serializedAnim += "animPrefabName : " + standardPrefabName;
        serializedAnim += ", atlasName : " + atlasName;
        serializedAnim += ", defaultID : " + defaultID;
        serializedAnim += ", currentID : " + currentID;
        serializedAnim += ", longHair : " + longHair;
        serializedAnim += ", useTorso : " + useTorso;
        serializedAnim += ", useFrontHair : " + useFrontHair;
        serializedAnim += ", isPolymorphed : " + isPolymorphed;

        // A null name passes this check and concatenates as an empty value. DeserializeFromString
        // skips empty values, so the stored name is kept.
        if (polymorphPrefabName != string.Empty) {
            serializedAnim += ", polymorphPrefabName : " + polymorphPrefabName;
        }
        
        return serializedAnim;
    }
    
    /// <summary>
    /// Deserializes from a string to initialize the Player's animation.
    /// </summary>
    /// <param name="serializedAnim">The serialized information as a string in the form of a dictionary.</param>
    public static void DeserializeFromString (string serializedAnim)
    {
        // The keys read below are the ones SerializeToString writes; a missing key leaves that
        // field unchanged.
        Dictionary<string, string> dict = JSONHelper.ConvertStringToDict(serializedAnim);
        // Static, so it writes to the component on the object tagged "Hero", not to any particular
        // instance. It only sets fields: the rig is rebuilt with them only when Init or one of the
        // Set methods runs afterwards.
        HeroAnimationManager player = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroAnimationManager>();

        if (dict.ContainsKey ("animPrefabName")) {
            player.standardPrefabName = dict["animPrefabName"];
        }
        if (dict.ContainsKey ("atlasName")) {
            player.atlasName = dict["atlasName"];
        }
        if (dict.ContainsKey ("defaultID")) {
            player.defaultID = dict["defaultID"];
        }
        if (dict.ContainsKey ("currentID")) {
            player.currentID = dict["currentID"];
        }
        if (dict.ContainsKey ("longHair")) {
            // bool.Parse throws a FormatException on anything other than true or false in any
            // letter case, so a malformed entry stops the load part way through.
            player.longHair = bool.Parse (dict["longHair"]);
        }
        if (dict.ContainsKey ("useTorso")) {
            player.useTorso = bool.Parse (dict["useTorso"]);
        }
        if (dict.ContainsKey ("useFrontHair")) {
            player.useFrontHair = bool.Parse (dict["useFrontHair"]);
        }
        if (dict.ContainsKey ("isPolymorphed")) {
			Debug.Log (dict["isPolymorphed"]);
            player.isPolymorphed = bool.Parse (dict["isPolymorphed"]);
        }
        // An empty saved value keeps the current polymorph prefab name instead of clearing it.
        if (dict.ContainsKey ("polymorphPrefabName") && dict["polymorphPrefabName"] != string.Empty) {
            player.polymorphPrefabName = dict["polymorphPrefabName"];
        }
    }

    /// <summary>
    /// Sets the anim.
    /// </summary>
    /// <param name="prefabName">Prefab name.</param>
    public void SetAnimation(string prefabName)
    {
        // Stops every coroutine on this component, including ShowPlayer, Fall and FallToLevel. A
        // rebuild in mid-fall ends the descent, and its OnAnimationFinished message is not sent.
        StopAllCoroutines();

        // DestroyImmediate removes the old rig at once, before the new one is built, so only one
        // rig exists under the hero.
        DestroyImmediate(heroAnimationObject);
        HeroAnimationPrefab = Resources.Load("Animations/" + prefabName) as GameObject;
        heroAnimationObject = (GameObject) Instantiate(HeroAnimationPrefab, transform.position, Quaternion.identity);
        heroAnimationObject.transform.parent = transform;

        boneAnimation = heroAnimationObject.GetComponent<SmoothMoves.BoneAnimation>();
        // The new rig must get the trigger handler again, or clip events such as "AttackEnd" would
        // no longer reach animationTrigger.
        boneAnimation.RegisterUserTriggerDelegate(animationTrigger);
        // The rig starts fully transparent, and each caller decides when to reveal it.
        boneAnimation.SetMeshColor(new Color (1f, 1f, 1f, 0f));
    }

    /// <summary>
    /// Sets the animation as the player's default animation.
    /// </summary>
    public void SetDefaultAnimation()
    {
        // Clearing the flag first means the early return in SetStandardAnimation cannot fire, so
        // the stored look is always rebuilt, revealed and set to idle.
        isPolymorphed = false;
        SetStandardAnimation(standardPrefabName, atlasName, defaultID, currentID, longHair, useTorso, useFrontHair, true);
    }

    /// <summary>
    /// Sets the animation and texture swap info.
    /// </summary>
    /// <param name="prefabName">Prefab name.</param>
    /// <param name="atlasName">Name of the atlas for the mesh texture animation</param>
    /// <param name="defaultID">Default letter ID.</param>
    /// <param name="currentID">New letter ID.</param>
    /// <param name="longHair">If set to <c>true</c> texture swap hair2 atlas textures.</param>
    public void SetStandardAnimation(string prefabName, string atlasName, string defaultID, string currentID, bool longHair, bool useTorso, bool useFrontHair, bool showMeshOnFinish)
    {
        // Returns without rebuilding only while still polymorphed and when both the prefab name
        // and currentID equal the stored ones. Every other call replaces the stored settings and
        // rebuilds.
        if (isPolymorphed && standardPrefabName == prefabName && this.currentID == currentID) { return; }

        standardPrefabName = prefabName;
        this.atlasName = atlasName;
        this.defaultID = defaultID;
        this.currentID = currentID;
        this.longHair = longHair;
        this.useTorso = useTorso;
        this.useFrontHair = useFrontHair;
        // Must be cleared before SetHeadWeaponsAndArmor, which does nothing while polymorphed.
        isPolymorphed = false;

        // The order matters: SetAnimation replaces boneAnimation, so the texture swaps must come
        // after it to reach the new rig.
        SetAnimation(standardPrefabName);
        SetHeadWeaponsAndArmor();
        boneAnimation.SetMeshColor(new Color(1f, 1f, 1f, 0f)); //boneAnimation needs one frame to set mesh active
		boneAnimation.Stop();
        // Init passes false here; SetDefaultAnimation passes true to show the hero at once in the
        // idle pose.
        if (showMeshOnFinish && !isInvisible) {
            boneAnimation.SetMeshColor(new Color(1f, 1f, 1f, 1f));
            PlayIdleAnimation();
        }
    }

    /// <summary>
    /// Sets the polymorphed animation (textures are taken from the Atlas).
    /// </summary>
    /// <param name="prefabName">Prefab name.</param>
    public void SetPolymorphedAnimation(string prefabName)
    {
		Debug.Log("polymorphed!");

        // The flag and name are set before the rebuild, so SerializeToString and the Play methods
        // see the polymorphed state. No texture swaps are made; the prefab's own textures are
        // used.
        isPolymorphed = true;
        polymorphPrefabName = prefabName;

        SetAnimation(polymorphPrefabName);
        // Reveals the rig at once unless the hero is invisible. On the Init path ShowPlayer sets
        // the color again after 0.1 seconds.
        if (!isInvisible) {
            boneAnimation.SetMeshColor(new Color(1f, 1f, 1f, 1f));
            PlayIdleAnimation();
        }
    }

    /// <summary>
    /// Tells the animation to swap in the correct hat, weapon, and armor.
    /// </summary>
    public void SetHeadWeaponsAndArmor ()
    {
        if (isPolymorphed) { return; }

        HeroInstance hero = GetComponent<HeroInstance>();

        // Restoring first means each swap starts from the rig's original textures, so repeated
        // calls do not stack on earlier swaps.
        boneAnimation.RestoreTextures();

        if (useTorso) {
            boneAnimation.SwapTexture(atlasName, "F_torso" + defaultID, atlasName, "F_torso" + currentID);
        }
        // The head and back hair are always swapped; the torso, front hair and long hair only when
        // their flags are set.
        boneAnimation.SwapTexture(atlasName, "F_head" + defaultID, atlasName, "F_head" + currentID);
        boneAnimation.SwapTexture(atlasName, "B_head" + defaultID, atlasName, "B_head" + currentID);
        if (useFrontHair) {
            boneAnimation.SwapTexture (atlasName, "F_hair" + defaultID, atlasName, "F_hair" + currentID);
        }
        boneAnimation.SwapTexture (atlasName, "B_hair" + defaultID, atlasName, "B_hair" + currentID);
        if (longHair) {
            boneAnimation.SwapTexture(atlasName, "hair2" + defaultID, atlasName, "hair2" + currentID);
        }

        // The hat slots hold the "empty" sprite of HatF_atlas and HatB_atlas. With armor equipped,
        // the armor's sprite name replaces it from the armor's front and back atlases. With none,
        // "empty" is swapped for itself and the slot stays blank.
        ArmorData armorData = (ArmorData) hero.armor.itemData;
        if (hero.armor.amount > 0) {
            boneAnimation.SwapTexture("HatF_atlas", "empty", armorData.aniAtlasNameFront, armorData.aniSpriteName);
            boneAnimation.SwapTexture("HatB_atlas", "empty", armorData.aniAtlasNameBack, armorData.aniSpriteName);
        } 
        else {
            boneAnimation.SwapTexture("HatF_atlas", "empty", "HatF_atlas", "empty");
            boneAnimation.SwapTexture("HatB_atlas", "empty", "HatB_atlas", "empty");
        }

        WeaponData weaponData = (WeaponData) hero.weapon.itemData;
        // Works like the hat slots and also records meleeType. With no weapon the hero punches.
        if (hero.weapon.amount > 0) {
            boneAnimation.SwapTexture("Weapon_atlas", "empty", weaponData.aniAtlasName, weaponData.aniSpriteName);
            meleeType = weaponData.meleeType;
        }
        else {
            boneAnimation.SwapTexture("Weapon_atlas", "empty", "Weapon_atlas", "empty");
            meleeType = MeleeType.Punch;
        }
    }

    //Allows Hero to play animations.

    /// <summary>
    /// Called by the Hero's HeroWeaponController to play the attack animation.
    /// </summary>
    public void PlayAttackAnimation()
    {
        HeroInstance hero = GetComponent<HeroInstance>();

        // Starts as " Idle", so a meleeType other than Punch or Slashing plays "<Front|Back>
        // Idle". A polymorphed hero plays " Attack".
        string action = " Idle";
        WeaponData weaponData = (WeaponData) hero.weapon.itemData;
        if (isPolymorphed) {
            action = " Attack";
        }
        else {
            switch (meleeType)
            {
            case MeleeType.Punch:
                action = " Punch";
                break;
            case MeleeType.Slashing:
                action = " Slash";
                break;
            }
        }
		
        // Right-facing directions reuse the same clip mirrored through x scale -1. For example,
        // FrontRight with a slashing weapon plays "Front Slash" at scale (-1, 1, 1), then
        // crossfades to "Front Idle". A facing value outside these four plays nothing.
        switch (facing)
        {
        case Facing.BackRight:
            boneAnimation.Play("Back" + action);
            boneAnimation.CrossFadeQueued("Back Idle");
            boneAnimation.transform.localScale = new Vector3(-1f, 1f, 1f);
            break;			
            
        case Facing.FrontRight:
            boneAnimation.Play("Front" + action);
            boneAnimation.CrossFadeQueued("Front Idle");
            boneAnimation.transform.localScale = new Vector3(-1f, 1f, 1f);
            break;
            
        case Facing.BackLeft:
            boneAnimation.Play("Back" + action);
            boneAnimation.CrossFadeQueued("Back Idle");
            boneAnimation.transform.localScale = new Vector3(1f, 1f, 1f);
            break;
            
        case Facing.FrontLeft:
            boneAnimation.Play("Front" + action);
            boneAnimation.CrossFadeQueued("Front Idle");
            boneAnimation.transform.localScale = new Vector3(1f, 1f, 1f);
            break;
        }
    }

    /// <summary>
    /// Called by the Hero's HeroItemController to play the item animation.
    /// </summary>
    /// <param name="itemType">Item type.</param>
    public void PlayItemAnimation(ItemType itemType)
    {
        // Finds the hero by tag instead of reading a component on this object.
        HeroInstance hero = GameObject.FindGameObjectWithTag ("Hero").GetComponent<HeroInstance>();
        // While polymorphed, the special animation plays and the spawn message is sent at once,
        // not on a clip trigger. A potion or throwable aimed at the hero itself spawns nothing.
        if (isPolymorphed) {
            PlaySpecialAnimation();
            switch (itemType) {
                case ItemType.Gun:
                    SendMessage ("OnBulletSpawn", SendMessageOptions.DontRequireReceiver);
                    break;
                case ItemType.Potion:
                case ItemType.Throwable:
                    if (hero.itemTarget.tag != "Hero") {
                        SendMessage ("OnThrowSpawn", SendMessageOptions.DontRequireReceiver);
                    }
                    break;
            }
            return;
        }

        string action = " Idle";
		
        switch (itemType) {
            case ItemType.Gun:
                action = " Shoot";
                GunData gunData = hero.SelectedItem.itemData as GunData;
                // The gun sprite goes into the weapon slot and stays there until another swap or
                // SetHeadWeaponsAndArmor restores the textures.
                boneAnimation.SwapTexture("Weapon_atlas", "empty", gunData.aniAtlasName, gunData.aniSpriteName);
                break;
            case ItemType.Potion:
            case ItemType.Throwable:
                // Using a potion or throwable on the hero itself returns here with no animation.
                // Item types not listed keep " Idle".
                if (hero.itemTarget.tag == "Hero") { return; }
                action = " Throw";
                break;
        }
		
        switch (facing)
        {
        case Facing.BackRight:
            boneAnimation.Play("Back" + action);
            boneAnimation.CrossFadeQueued("Back Idle");
            boneAnimation.transform.localScale = new Vector3(-1f, 1f, 1f);
            break;			
            
        case Facing.FrontRight:
            boneAnimation.Play("Front" + action);
            boneAnimation.CrossFadeQueued("Front Idle");
            boneAnimation.transform.localScale = new Vector3(-1f, 1f, 1f);
            break;
            
        case Facing.BackLeft:
            boneAnimation.Play("Back" + action);
            boneAnimation.CrossFadeQueued("Back Idle");
            boneAnimation.transform.localScale = new Vector3(1f, 1f, 1f);
            break;
            
        case Facing.FrontLeft:
            boneAnimation.Play("Front" + action);
            boneAnimation.CrossFadeQueued("Front Idle");
            boneAnimation.transform.localScale = new Vector3(1f, 1f, 1f);
            break;
        }
    }

    /// <summary>
    /// Called by the Hero's TakeDamage script to play the damaged animation.
    /// </summary>
    public void PlayDamagedAnimation()
    {
        // While polymorphed, the knockback from the base class replaces the damage clip.
        if (isPolymorphed) {
            StartKnockback();
            return;
        }

        switch (facing)
        {
        case Facing.BackRight:
            boneAnimation.Play("Back Damage");
            boneAnimation.CrossFadeQueued("Back Idle");
            boneAnimation.transform.localScale = new Vector3(-1f, 1f, 1f);
            break;
            
        case Facing.FrontRight:
            boneAnimation.Play("Front Damage");
            boneAnimation.CrossFadeQueued("Front Idle");
            boneAnimation.transform.localScale = new Vector3(-1f, 1f, 1f);
            break;
            
        case Facing.BackLeft:
            boneAnimation.Play("Back Damage");
            boneAnimation.CrossFadeQueued("Back Idle");
            boneAnimation.transform.localScale = new Vector3(1f, 1f, 1f);
            break;
            
        case Facing.FrontLeft:
            boneAnimation.Play("Front Damage");
            boneAnimation.CrossFadeQueued("Front Idle");
            boneAnimation.transform.localScale = new Vector3(1f, 1f, 1f);
            break;
        }
    }

    public void PlayJumpAnimation()
    {
        // No jump clip plays while polymorphed, so only the mirroring is set and completion is
        // reported at once.
        if (isPolymorphed)
        {
            switch (facing)
            {
            case Facing.BackRight:
                boneAnimation.transform.localScale = new Vector3(-1f, 1f, 1f);
                break;
                
            case Facing.FrontRight:
                boneAnimation.transform.localScale = new Vector3(-1f, 1f, 1f);
                break;
                
            case Facing.BackLeft:
                boneAnimation.transform.localScale = new Vector3(1f, 1f, 1f);
                break;
                
            case Facing.FrontLeft:
                boneAnimation.transform.localScale = new Vector3(1f, 1f, 1f);
                break;
            }
            SendMessage("OnAnimationFinished", SendMessageOptions.DontRequireReceiver);
            return;
        }

		// The shadow is hidden for the jump. PlayLandAnimation turns it back on. No idle is queued
		// here; the "JumpTakeoff" trigger reports completion.
		shadow.renderer.enabled = false;
		switch (facing)
		{
            case Facing.BackRight:
                    boneAnimation.Play("Back Jump");
                    boneAnimation.transform.localScale = new Vector3(-1f, 1f, 1f);
                    break;
            
            case Facing.FrontRight:
                    boneAnimation.Play("Front Jump");
                    boneAnimation.transform.localScale = new Vector3(-1f, 1f, 1f);
                    break;
            
            case Facing.BackLeft:
                    boneAnimation.Play("Back Jump");
                    boneAnimation.transform.localScale = new Vector3(1f, 1f, 1f);
                    break;
            
            case Facing.FrontLeft:
                    boneAnimation.Play("Front Jump");
                    boneAnimation.transform.localScale = new Vector3(1f, 1f, 1f);
                    break;
		}
    }

    /// <summary>
    /// Called by Hero or other handlers to play falling animation.
    /// </summary>
    protected override IEnumerator Fall()
    {
        // Only the unpolymorphed rig hides the shadow and queues a fall clip; both forms still
        // sink below.
        if (!isPolymorphed) {
            shadow.renderer.enabled = false;
            string animName = string.Empty;
            switch (facing)
            {
                case Facing.BackRight:
                    animName = "Back Fall";
                    boneAnimation.transform.localScale = new Vector3(-1f, 1f, 1f);
                    break;
					
                case Facing.FrontRight:
                    animName = "Front Fall";
                    boneAnimation.transform.localScale = new Vector3(-1f, 1f, 1f);
                    break;
					
                case Facing.BackLeft:
                    animName = "Back Fall";
                    boneAnimation.transform.localScale = new Vector3(1f, 1f, 1f);
                    break;
					
                case Facing.FrontLeft:
                    animName = "Front Fall";
                    boneAnimation.transform.localScale = new Vector3(1f, 1f, 1f);
                    break;
            }

            boneAnimation.CrossFadeQueued(animName);
        }
        
        boneAnimation.gameObject.layer = LayerMask.NameToLayer("Ground"); //Make sure it's rendered in front of the shadow.
        
        // Sinks 700 units in world space at 1000 units per second, about 0.7 seconds. At 60 fps
        // each frame moves about 16.7 units. The last step is not clamped, so it can end slightly
        // past the target.
        Vector3 targetPos = boneAnimation.transform.position - new Vector3(0, 700, 0);
        while (boneAnimation.transform.position.y > targetPos.y) {
            boneAnimation.transform.position -= new Vector3 (0f, Time.deltaTime * 1000f, 0f);
            yield return null;
        }
        
        // The shadow is not turned back on here.
        SendMessage("OnAnimationFinished", SendMessageOptions.DontRequireReceiver);
    }
		
    /// <summary>
    /// The descent runs as a coroutine, so callers return at once and learn of the end through
    /// OnAnimationFinished.
    /// </summary>
    public void PlayFallToLevelAnimation()
    {
        StartCoroutine("FallToLevel");
    }

    IEnumerator FallToLevel()
    {
		shadow.renderer.enabled = false;
        string animName = string.Empty;
        if (!isPolymorphed) {
            switch (facing)
            {
                case Facing.BackRight:
                    animName = "Back Fall";
                    boneAnimation.transform.localScale = new Vector3(-1f, 1f, 1f);
                    break;
					
                case Facing.FrontRight:
                    animName = "Front Fall";
                    boneAnimation.transform.localScale = new Vector3(-1f, 1f, 1f);
                    break;
					
                case Facing.BackLeft:
                    animName = "Back Fall";
                    boneAnimation.transform.localScale = new Vector3(1f, 1f, 1f);
                    break;
					
                case Facing.FrontLeft:
                    animName = "Front Fall";
                    boneAnimation.transform.localScale = new Vector3(1f, 1f, 1f);
                    break;
            }
            boneAnimation.Play(animName);
        }
        
        // The rig starts 500 units above its local rest position and drops at 1000 units per
        // second.
        Vector3 targetPos = boneAnimation.transform.localPosition;
        boneAnimation.transform.localPosition += new Vector3 (0, 500f, 0);
        while (boneAnimation.transform.localPosition.y > targetPos.y) {
            // Snaps to the start position once the next step would take y below zero. For example,
            // at y = 10 with a 0.016 s frame the step is 16, 10 - 16 < 0, so it snaps.
            if (boneAnimation.transform.localPosition.y - (Time.deltaTime * 1000f) < 0f) {
                boneAnimation.transform.localPosition = targetPos;
            }
            else {
                boneAnimation.transform.localPosition -= new Vector3 (0f, Time.deltaTime * 1000f, 0f);
            }
            yield return null; 
        }
        // Resets to the local origin whatever targetPos was.
        boneAnimation.transform.localPosition = Vector3.zero;
        if (!isPolymorphed) {
            boneAnimation.Stop();
            // Always the front clip, whatever the facing; ShowPlayer sets FrontLeft before
            // starting this.
            boneAnimation.Play("Front Land");
            boneAnimation.PlayQueued("Front Idle");
        }
        
        // The shadow comes back only after the drop, which ends the shadow hiding started above.
        SendMessage("OnAnimationFinished", SendMessageOptions.DontRequireReceiver);
        
        shadow.renderer.enabled = true;
    }

    public override void PlayLandAnimation()
    {
        if (isPolymorphed) {
            SendMessage("OnAnimationFinished", SendMessageOptions.DontRequireReceiver);
            return;
        }
        
        // Turns the shadow back on after it was hidden by PlayJumpAnimation or Fall.
        shadow.renderer.enabled = true;
        switch (facing)
        {
        case Facing.BackRight:
            boneAnimation.Play("Back Land");
            boneAnimation.CrossFadeQueued("Back Idle");
            boneAnimation.transform.localScale = new Vector3(-1f, 1f, 1f);
            break;
            
        case Facing.FrontRight:
            boneAnimation.Play("Front Land");
            boneAnimation.CrossFadeQueued("Front Idle");
            boneAnimation.transform.localScale = new Vector3(-1f, 1f, 1f);
            break;
            
        case Facing.BackLeft:
            boneAnimation.Play("Back Land");
            boneAnimation.CrossFadeQueued("Back Idle");
            boneAnimation.transform.localScale = new Vector3(1f, 1f, 1f);
            break;
            
        case Facing.FrontLeft:
            boneAnimation.Play("Front Land");
            boneAnimation.CrossFadeQueued("Front Idle");
            boneAnimation.transform.localScale = new Vector3(1f, 1f, 1f);
            break;
        }
    }

    /// <summary>
    /// Plays the teleport animation.
    /// </summary>
    /// <param name="playForward">If set to <c>false</c> play the animation in reverse.</param>
    public void PlayTeleportAnimation(bool playForward)
    {
        // The polymorphed form uses the base class's teleport handling instead of named clips.
        if (isPolymorphed) {
            base.PlayTeleportAnimation(playForward);
            return;
        }
        
        string animName = string.Empty;
        switch (facing)
        {
        case Facing.BackRight:
            animName = "Back Teleport";
            boneAnimation.transform.localScale = new Vector3(-1f, 1f, 1f);
            break;			
            
        case Facing.FrontRight:
            animName = "Front Teleport";
            boneAnimation.transform.localScale = new Vector3(-1f, 1f, 1f);
            break;
            
        case Facing.BackLeft:
            animName = "Back Teleport";
            boneAnimation.transform.localScale = new Vector3(1f, 1f, 1f);
            break;
            
        case Facing.FrontLeft:
            animName = "Front Teleport";
            boneAnimation.transform.localScale = new Vector3(1f, 1f, 1f);
            break;
        }
        
        // For example, BackLeft with playForward false plays "Back Teleport Reverse" without
        // mirroring.
        if (!playForward) {
            animName += " Reverse";
        }
        
        boneAnimation.Play(animName);

        // Only the reverse (arrival) clip queues an idle. For the forward clip, the "TeleportEnd"
        // trigger reports completion.
        if (!playForward) {
            boneAnimation.PlayQueued("Front Idle");
        }
        
        shadow.renderer.enabled = true;
    }
    
    /// <summary>
    /// Turns trigger tags placed in the clips into messages to other components on this GameObject.
    /// Tags not listed are ignored.
    /// </summary>
    public override void animationTrigger(SmoothMoves.UserTriggerEvent triggerEvent)
    {
        switch(triggerEvent.tag) {
            // Turns off tempBoneAnimation and its animation so the death pose holds, then reports
            // completion.
            case "HeroDeathStop":
                tempBoneAnimation.enabled = false;
                tempBoneAnimation.animation.enabled = false;
                SendMessage("OnAnimationFinished", SendMessageOptions.DontRequireReceiver);
                break;
            case "AttackImpact":
                SendMessage("OnAttackImpactSpawn", SendMessageOptions.DontRequireReceiver);
                break;
            case "AttackEnd":
            case "ShootEnd":
            case "TakeDamageEnd":
            case "DeathEnd":
            case "TeleportEnd":
            // These tags mark the end of an action, so callers waiting on OnAnimationFinished can
            // go on.
            case "JumpTakeoff":
                SendMessage("OnAnimationFinished", SendMessageOptions.DontRequireReceiver);
                break;
            case "ThrowSpawn":
                SendMessage("OnThrowSpawn", SendMessageOptions.DontRequireReceiver);
                break;
            case "BulletSpawn":
                SendMessage("OnBulletSpawn", SendMessageOptions.DontRequireReceiver);
                break;
        }
    }
}
