/*
 * Runs one in-app purchase tile in the shop UI. Init fills the labels from localization keys built
 * from data.name, then sets up visuals by item type: hidden crystal FX objects turned toward a
 * target, costume and unlock bone animations, or a starter-pack countdown. ShowPurchaseAnim starts
 * a coroutine for the type. The crystal path ends in FinishAnimation and ResetItemSprite, while
 * the costume path ends when the "UnlockEnd" animation trigger arrives. The shop object in target
 * is told about events through SendMessage, and the starter-pack timer in data ticks once per
 * second and is saved to PlayerPrefs on pause and quit.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SmoothMoves;

public class IAPItemHandler : MonoBehaviour
{
	public List<GameObject> listeners = new List<GameObject>();

	/// <summary>
	/// Paired by index with animSpriteObjs; every loop over them stops at the shorter list.
	/// </summary>
	public List<UISprite> animSprites = new List<UISprite>();
	public List<GameObject> animSpriteObjs = new List<GameObject>();

	/// <summary>
	/// Set only at the end of Init, so OnEnable does no timer catch-up before the item is set up.
	/// Update, OnDisable and the application callbacks do not check it, so data must be assigned
	/// before they run.
	/// </summary>
	private bool init = false;

	public IAPItemData data;
	public UILabel titleLabel;
	public UILabel priceLabel;
	public UILabel descLabel;

	public GameObject ribbonObject;
	public UILabel ribbonLabel;

	public UILabel timerLabel;
	public UISprite separatorSprite;
	public UISprite backgroundSprite;

	public UISprite itemSprite;

	public UISprite lightSprite;

	public GameObject buyButton;
	public GameObject soldOutParent;

	public GameObject target;

	public GameObject crystalFXPrefab;
	public Transform crystalParent;
	public string currency = "$";

	/// <summary>
	/// Filled only for Crystal items, one entry per gem made in Init, then switched on one at a
	/// time by StartCrystalAnim.
	/// </summary>
	public List<ScrapFXLogic> crystalFXList = new List<ScrapFXLogic>();

	public GameObject costumePrefab;
	public GameObject costumeInstance;
	public GameObject unlockPrefab;
	public GameObject unlockInstance;

	private bool isAnimating = false;
	/// <summary>
	/// Collects deltaTime so the countdown ticks once per second; lastTime holds Time.time from
	/// when the object was disabled.
	/// </summary>
	private float updateTime = 0;
	private float lastTime;

	/// <summary>
	/// Saved by StartCrystalAnim and put back by ResetItemSprite.
	/// </summary>
	private Vector3 origPos;

	public bool IsAnimating {
		get { return isAnimating; }
	}

	/// <summary>
	/// Each call makes new gems or costume objects, so it is meant to run once per tile. A ribbon
	/// is shown only when ribbonDesc is non-empty, but its text comes from the "_ribbon" key, not
	/// from ribbonDesc.
	/// </summary>
	public void Init(IAPItemData data, GameObject target, string currency, GameObject animTarget)
	{
		this.data = data;
		this.currency = currency;
		titleLabel.text = Localization.instance.Get(data.name + "_name");
		priceLabel.text = currency + " " + this.data.price.ToString();
		descLabel.text = Localization.instance.Get(data.name + "_desc");
		if(this.data.ribbonDesc == string.Empty)
		{
			ribbonObject.SetActive(false);
		}
		else
		{
			ribbonLabel.text = Localization.instance.Get(data.name + "_ribbon");
		}

		itemSprite.spriteName = this.data.spriteName;
		itemSprite.MakePixelPerfect();

		for(int i = 0; i < animSprites.Count; i++)
		{
			animSprites[i].spriteName = this.data.spriteName;
			animSprites[i].MakePixelPerfect();
			animSprites[i].enabled = false;
		}

		this.target = target;

		// More crystals mean more and smaller gems: 50 gives 5 at scale 40, 500 gives 10 at scale
		// 40, and 1500 gives 20 at scale 20.
		int crystalCount = 5;

		float scale = 40f;

		if(this.data.crystalAmount > 1000) {
			crystalCount = 20;

			scale = 20f;

		} else if(this.data.crystalAmount > 100) {
			crystalCount = 10;
		}

		switch(this.data.type) {
		case IAPItemType.Crystal:

			GameObject gem;

			for(int i = 0; i < crystalCount; i++) {
				gem = null;
				gem = Instantiate(crystalFXPrefab) as GameObject;
				gem.transform.parent = crystalParent;

				gem.transform.localScale = Vector3.one;

				// Integer Random.Range excludes its maximum, so x falls in -70..19 and y in
				// -70..69.
				gem.transform.localPosition = new Vector3(UnityEngine.Random.Range(-70, 20), UnityEngine.Random.Range(-70, 70), 0);

				// Register to listener and destination
				ScrapFXLogic fxLogic = gem.GetComponent<ScrapFXLogic>();

				fxLogic.destinationObject = animTarget;

				fxLogic.scale = scale;

				// Only the first gem gets target as its listener; the other gems get no listener
				// here.
				if(i == 0) {
					fxLogic.listener = target;
				}

				crystalFXList.Add(fxLogic);

				// Gems stay inactive until StartCrystalAnim turns them on.
				gem.SetActive(false);
			}
			
			// Rotate gems towards target
			Vector3 targetDirection = crystalParent.parent.InverseTransformPoint(animTarget.transform.position);
			
			float rotation = Mathf.Atan2(targetDirection.y, targetDirection.x) * Mathf.Rad2Deg;
			
			crystalParent.transform.localEulerAngles = new Vector3(0, 0, rotation);
			break;
		case IAPItemType.Costume:

			// With no prefab, the rest of the costume setup is skipped and costumeInstance stays
			// null, which UpdateItem checks before using it.
			if(data.animPrefab == null) {
				Debug.LogError("Costume prefab is null!");
				break;
			}

			// Set prefabs
			costumePrefab = data.animPrefab;
			costumeInstance = Instantiate(costumePrefab) as GameObject;

			costumeInstance.transform.parent = this.transform.Find("Animations");
			costumeInstance.transform.localScale = new Vector3(-1, 1, 1);
			costumeInstance.transform.localPosition = new Vector3(0, 45, -55);
			costumeInstance.layer = LayerMask.NameToLayer("UI");

			// Lets the costume's "UnlockEnd" event finish the purchase flow through
			// animationTrigger.
			costumeInstance.GetComponent<BoneAnimation>().RegisterUserTriggerDelegate(animationTrigger);

			// An owned costume shows its idle animation in place of the sprite; otherwise it stays
			// hidden until StartCostumeAnim.
			if (data.alreadyPurchased) 

			{
				costumeInstance.GetComponent<BoneAnimation>().Play("Idle");
				itemSprite.enabled = false;
			}
			else
			{
				costumeInstance.SetActive(false);
			}

			if(unlockPrefab == null) 
				{
				Debug.LogError("Unlock prefab is null!");
				break;
			}

			unlockInstance = Instantiate(unlockPrefab) as GameObject;

			unlockInstance.transform.parent = this.transform.Find("Animations");
			unlockInstance.transform.localScale = new Vector3(-1, 1, 1);
			unlockInstance.transform.localPosition = new Vector3(0, 45, -50);
			unlockInstance.layer = LayerMask.NameToLayer("UI");

			unlockInstance.SetActive(false);
			break;

		case IAPItemType.StarterPack:
		{
				// UpdateTimer takes off one second at once and draws the first label.
				timerLabel.enabled = true;
				UpdateTimer();
				break;
			}
		}

		init = true;
	}

	void OnEnable()
	{
		if(init && data.type == IAPItemType.StarterPack)
		{
			// Takes away the time spent disabled: disabled at Time.time 100 and enabled again at
			// 160 lowers the timer by 60.
			data.timer -= Time.time - lastTime;

			UpdateItem();
			UpdateTimer();
		}
	}
	
	void OnDisable()
	{
		if(data.type == IAPItemType.StarterPack)
		{
			lastTime = Time.time;
		}
	}

	void Update() {
		if(data.timer > 0)
		{
			updateTime += Time.deltaTime;

			// Resets to 0 rather than subtracting 1, so any time past one second is dropped at
			// each tick.
			if(updateTime >= 1) {
				UpdateTimer();
				updateTime = 0;
			}
		}
	}

	public void OnBuyClick()
	{
		// DontRequireReceiver keeps SendMessage from logging an error when no component handles
		// BuyItem.
		target.SendMessage("BuyItem", data.refID, SendMessageOptions.DontRequireReceiver);
	}

	public void ShowPurchaseAnim()
	{
		// Stays true until FinishAnimation; for costumes that happens only when the UnlockEnd
		// trigger fires.
		isAnimating = true;

		switch(data.type) {
		case IAPItemType.Crystal:
			StartCoroutine("StartCrystalAnim");

			break;
		case IAPItemType.Costume:
			StartCoroutine("StartCostumeAnim");
			break;

		case IAPItemType.Companion:
		case IAPItemType.CrystalDoubler:
		case IAPItemType.StarterPack:
			// These types share the crystal coroutine but skip its gem branch, so they send
			// OnFXFinished right after the sprite pulses.
			StartCoroutine("StartCrystalAnim");
			break;
		}
	}

	IEnumerator StartCrystalAnim()
	{
		origPos = itemSprite.transform.localPosition;

		// Brings the sprite forward in z and depth while the effect plays; ResetItemSprite puts
		// back origPos and depth 16.
		itemSprite.transform.localPosition = new Vector3(origPos.x, origPos.y, -80f);
		itemSprite.depth = 30;


		TweenScale lightScale = lightSprite.GetComponent<TweenScale>();
		TweenAlpha lightAlpha = lightSprite.GetComponent<TweenAlpha>();

		// Resetting before Play restarts each tween from its start on every purchase.
		lightScale.Reset();
		lightAlpha.Reset();

		lightSprite.enabled = true;

		lightScale.Play(true);
		lightAlpha.Play(true);

		for(int i = 0; i < animSprites.Count && i < animSpriteObjs.Count; i++) {

			animSpriteObjs[i].SetActive(true);
			animSprites[i].enabled = true;

			TweenScale animScale = animSpriteObjs[i].GetComponent<TweenScale>();
			TweenAlpha animAlpha = animSpriteObjs[i].GetComponent<TweenAlpha>();

			animScale.Reset();
			animAlpha.Reset();

			animScale.Play(true);
			animAlpha.Play(true);

			yield return new WaitForSeconds(0.25f);

			// After the second pulse, the light's alpha tween plays in reverse.
			if(i == 1) {
				lightAlpha.Play(false);
			}

		}

		if(data.type == IAPItemType.Crystal)
		{
			// Start gem animation
			foreach(ScrapFXLogic crystalFX in crystalFXList) {
				// Gems start 0.1 s apart, then the prefab's duration is awaited; 10 gems take 1.0
				// s plus that duration before the cleanup.
				yield return new WaitForSeconds(0.1f);
				((Component)crystalFX).gameObject.SetActive(true);
				crystalFX.enabled = true;
			}
			
			yield return new WaitForSeconds(crystalFXPrefab.GetComponent<ScrapFXLogic>().duration);
		}
		else if(target != null)
		{
			target.SendMessage("OnFXFinished", SendMessageOptions.DontRequireReceiver);
		}

		FinishAnimation();

		ResetItemSprite();

	}

	/// <summary>
	/// Needs both costumeInstance and unlockInstance from Init. It never calls FinishAnimation;
	/// animationTrigger does that on UnlockEnd.
	/// </summary>
	IEnumerator StartCostumeAnim()
	{
		for(int i = 0; i < animSprites.Count && i < animSpriteObjs.Count; i++) {
			
			animSpriteObjs[i].SetActive(true);
			animSprites[i].enabled = true;
			
			TweenScale animScale = animSpriteObjs[i].GetComponent<TweenScale>();
			TweenAlpha animAlpha = animSpriteObjs[i].GetComponent<TweenAlpha>();
			
			animScale.Reset();
			animAlpha.Reset();
			
			animScale.Play(true);
			animAlpha.Play(true);
			
			yield return new WaitForSeconds(0.25f);
		}

		itemSprite.enabled = false;
		costumeInstance.SetActive(true);
		costumeInstance.GetComponent<BoneAnimation>().Play("Unlock");

		unlockInstance.SetActive(true);
		unlockInstance.GetComponent<BoneAnimation>().Play();
	}

	void FinishAnimation()
	{
		isAnimating = false;

		// Hides the pulse sprites turned on by either coroutine.
		for(int i = 0; i < animSprites.Count && i < animSpriteObjs.Count; i++) {
			animSpriteObjs[i].SetActive(false);
			animSprites[i].enabled = false;
		}
	}

	public void ResetItemSprite()
	{
		itemSprite.transform.localPosition = origPos;
		itemSprite.depth = 16;
	}

	public void animationTrigger(UserTriggerEvent triggerEvent)
	{
		// Only the "UnlockEnd" tag is handled; all other trigger tags are ignored.
		switch(triggerEvent.tag) {
		case "UnlockEnd" :
			costumeInstance.GetComponent<BoneAnimation>().Play("Front Idle");
			FinishAnimation();
			ResetItemSprite();
			if(target) 
				{
				// Sent after the tile is reset, so the shop gets ProcessPurchase once the unlock
				// animation is over.
				target.SendMessage("ProcessPurchase", SendMessageOptions.DontRequireReceiver);
			}
			break;
		}
	}

	public void UpdateItem()
	{
		titleLabel.text = Localization.instance.Get(data.name + "_name");
		descLabel.text = Localization.instance.Get(data.name + "_desc");

		if (data.ribbonDesc!=string.Empty) 
		{
			ribbonLabel.text = Localization.instance.Get(data.name + "_ribbon");
		}

		// An item counts as sold out when its refID is in the shop's static
		// purchasedPermanentItems collection; then the tile is greyed, its buy button hidden and
		// the sold-out group shown.
		if(IAPShopHandler.purchasedPermanentItems.Contains(data.refID))
		{
			//Deactivate all text and stuff

			UIWidget[] widgets = buyButton.GetComponentsInChildren<UIWidget>();

			foreach(UIWidget widget in widgets)
			{
				// Dims the button's widgets to 0.7 alpha before the button is turned off.
				widget.alpha = 0.7f;
			}

			priceLabel.text = Localization.instance.Get("store_soldout");
			priceLabel.transform.localScale = new Vector3(21f, 21f, 21f);
			
			buyButton.SetActive(false);

			ribbonObject.SetActive(false); // Removes the ribbon if item is already purchased
			
			soldOutParent.SetActive(true);
			
			separatorSprite.color = new Color(0.4f, 0.4f, 0.4f);

			backgroundSprite.color = new Color(0.4f, 0.4f, 0.4f);

			// An owned costume replaces the item sprite with the front idle animation.
			if(data.type == IAPItemType.Costume && costumeInstance != null)
			{
				itemSprite.enabled = false;
				costumeInstance.SetActive(true);
				costumeInstance.GetComponent<BoneAnimation>().Play("Front Idle");
			}
			if((timerLabel.enabled)) {
				timerLabel.enabled = false;
			}

		}
		else {
			// Items not sold out just get the price text rebuilt from currency and price.
			priceLabel.text = currency + " " + data.price.ToString();
		}
	}

	
	void UpdateTimer()
	{
		// Each call takes one second off. At zero or below, the timer is clamped to 0, the tile
		// greyed and "disableStarterPurchase" set to 1. Update stops ticking once the timer is 0.
		data.timer--;

		if(data.timer <= 0) {

			Debug.Log("Starter pack Timer expired");

			data.timer = 0;
			
			timerLabel.enabled = false;
			

			separatorSprite.color = new Color(0.4f, 0.4f, 0.4f);

			backgroundSprite.color = new Color(0.4f, 0.4f, 0.4f);


			buyButton.SetActive(false);

			ribbonObject.SetActive(false);

			PlayerPrefs.SetInt("disableStarterPurchase", 1);

		}
		else {
			Debug.Log("timer:" + data.timer);
			// The casts apply before the division, so 3725 seconds gives 1 hour, 125 / 60 = 2
			// minutes and 5 seconds. Minutes and seconds are padded to two digits, hours are not,
			// so the label reads "1:02:05".
			int secHours = (int)data.timer/3600;
			float tempM = (data.timer%3600)/60;
			Debug.Log("TempMins : " + tempM);
			int secMins = (int)(data.timer%3600)/60;
			int secSecs = (int)data.timer%60;

			string  tempHours = secHours.ToString();
			string tempMins = secMins.ToString();
			string tempSecs = secSecs.ToString();
			if(secMins < 10) {
				tempMins = tempMins.Insert(0, "0");
			}
			
			if(secSecs < 10) {
				tempSecs = tempSecs.Insert(0, "0");
			}
			
			timerLabel.text = tempHours +":"+ tempMins + ":" + tempSecs;
			data.timer.ToString();
		}
	}

	void OnApplicationPause()
	{
		if(data.type == IAPItemType.StarterPack)
		{			
			// Stores the remaining seconds, cut to a whole number, under "starterTimerRemaining".
			PlayerPrefs.SetInt("starterTimerRemaining", (int)data.timer);
		}
	}

	void OnApplicationQuit()
	{
		if(data.type == IAPItemType.StarterPack)
		{			
			PlayerPrefs.SetInt("starterTimerRemaining", (int)data.timer);
		}
	}
}
