/*
 * Runs the mission-complete screen. BeginAnimation locks the hero's turns, plays the victory
 * stinger and starts fadeWhite. fadeWhite fades to white, zooms the background, fades back, shows
 * the labels and the reward, then sets WaitingForInput. The first OnMissionCompleteClicked after
 * that clears the flag, starts ShowFinalMessage, sets the refID_missionComplete PlayerPrefs flag
 * and logs an analytics event with the hero's stats. Whether that flag was 0 or 1 decides
 * throughout whether the reward is crystals (first completion) or the mission's reward item.
 * ShowFinalMessage saves, hides the screen and asks for the level -2 message.
 */
using UnityEngine;
using System.Collections;

public class MissionCompleteHandler : MonoBehaviour 
{
	public tk2dSprite whiteFadeBG;
	public float fadeTime = 1.5f;
	
	public GameObject mainBG;
	
	public GameObject missionCompleteLabels;
	public GameObject bars;
	public GameObject rewardsWindow;
	
	public UIInventoryItem inventoryItem;
	
	/// <summary>
	/// Set only at the end of fadeWhite, so clicks during the animation are ignored. It is cleared
	/// on the first accepted click so the reward cannot be taken twice.
	/// </summary>
	private bool WaitingForInput = false;
	
	public GameObject starburstParent;
	private GameObject starburstInst;
	public GameObject starburstPrefab;
	
	public GameObject cystalInfo;
	public UILabel crystalAmountLabel;
	
	public GameObject crystalCounter;
	
	void Start()
	{
		// Made once and hidden; it is shown only when a mission already completed before is
		// completed again.
		starburstInst = Instantiate(starburstPrefab) as GameObject;
		starburstInst.transform.parent = starburstParent.transform;
		starburstInst.transform.localPosition = Vector3.zero;
		starburstInst.transform.localScale = Vector3.one;
		starburstInst.layer = LayerMask.NameToLayer("UIItems");
		starburstInst.SetActive(false);
	}

	void MessageComplete()
	{
		// Loads the credits scene.
		Application.LoadLevel("creditsscreen");
	}
	
	void OnMissionCompleteClicked()
	{
		if (WaitingForInput)
		{
			WaitingForInput = false;
			// StartCoroutine runs ShowFinalMessage up to its first yield right away, so its flag
			// check sees the value from before the SetInt below.
			StartCoroutine(ShowFinalMessage());
			// A flag of 0 means first completion, which plays the crystal collect effect;
			// otherwise the starburst plays.
			if (PlayerPrefs.GetInt(GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().missionInfo.refID + "_missionComplete") == 0)
			{
				GameObject FXHandler = GameObject.Find("UIFXHandler");
				
				if (FXHandler != null) {
					FXHandler.SendMessage("CollectCrystal", SendMessageOptions.DontRequireReceiver);
				}
				
			} else {
				starburstInst.SetActive(true);
				starburstInst.GetComponent<SmoothMoves.BoneAnimation>().Play("New Clip");
			}
			// From now on the selector and this handler treat the mission as completed, so later
			// runs give the item instead of crystals.
			PlayerPrefs.SetInt(GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().missionInfo.refID + "_missionComplete", 1);
			
			
			// Flurry things upon next
			var FLURRY_params = new System.Collections.Generic.Dictionary<string, string>();
			HeroInstance hero = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>();
			
			FLURRY_params.Add("Level", hero.level.ToString());
			// Reports "None" when there is no armor or its amount is 0; the weapon below works the
			// same way.
			if (hero.armor != null && hero.armor.amount > 0) {
				FLURRY_params.Add("Armor", hero.armor.itemData.refID);
			} else {
				FLURRY_params.Add("Armor", "None");
			}

			if (hero.weapon != null && hero.weapon.amount > 0) {
				FLURRY_params.Add("Weapon", hero.weapon.itemData.refID);
			} else {
				FLURRY_params.Add("Weapon", "None");
			}
			
			FLURRY_params.Add("Strength", hero.strength.ToString());
			FLURRY_params.Add("Wits", hero.wits.ToString());
			FLURRY_params.Add("Fate", hero.fate.ToString());
			
			FLURRY_params.Add("Mission Name", GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().missionInfo.title);
			FLURRY_params.Add("GlobalVarsVersion", SceneLoader.version.ToString());
			FlurryReporter.LogEvent("Died", FLURRY_params);
			
			
		}
	}
	
	IEnumerator ShowFinalMessage()
	{
		
		SceneLoader sceneLoader = GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>();
		HeroInstance hero = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>();
		
		if (PlayerPrefs.GetInt(sceneLoader.missionInfo.refID + "_missionComplete") == 1)
		{
			// When the inventory is full, the item goes to the front of the meta inventory
			// instead.
			if (hero.inventory.Count < hero.maximumInventoryCapacity)
			{
				hero.AddToInventory(sceneLoader.missionInfo.rewardItem);
			} else {
				// Place item in MetaInventory
				MetaGameData MGD = GameObject.FindGameObjectWithTag("MetaGameData").GetComponent<MetaGameData>();
				MGD.metaInventory.Insert(0, sceneLoader.missionInfo.rewardItem);
			}
		} else {
			// A short pause before the crystals are added and the counter is shown.
			yield return new WaitForSeconds(0.2f);
			hero.Crystal += sceneLoader.missionInfo.rewardCrystals;
			crystalCounter.SetActive(true);
		}
		
		// Saves after the reward has been applied, so the save includes it.
		sceneLoader.SaveHero(HeroInstance.heroSaveFileName);
		sceneLoader.SaveMetaInventory(MetaGameData.metaGameDataFileName);
		sceneLoader.SaveGlobalData();
		
		
		
		yield return new WaitForSeconds(1.5f);
		
		// Play(false) runs each label's tweens in reverse, moving and fading them back out.
		foreach (Transform tf in missionCompleteLabels.transform)
		{
			tf.GetComponent<TweenPosition>().Play(false);
			tf.GetComponent<TweenAlpha>().Play(false);
		}
		
		yield return new WaitForSeconds(0.5f);
		
		foreach (Transform tf in bars.transform)
		{
			tf.GetComponent<TweenPosition>().Play(false);
			tf.GetComponent<TweenAlpha>().Play(false);
		}
		
		rewardsWindow.SetActive(false);
		crystalCounter.SetActive(false);
		
		
		yield return new WaitForSeconds(1f);
		
		// -2 selects the mission-complete branch of ShowLevelMessage.
		MissionSelectorManager.ShowLevelMessage(-2);
	}
	
	void BeginAnimation() {
		WaitingForInput = false;
		
		AudioManager.TriggerEvent("Play_StingerVictory", AudioManager.instance.gameObject); // Play the victory stinger
		
		GameObject hero = GameObject.FindGameObjectWithTag("Hero");
		hero.GetComponent<HeroInstance>().turnHandler.lockTurn = true;
		Vector3 targetPos = GameObject.FindGameObjectWithTag("Map").GetComponent<MapRenderer>().ConvertToRealPosition(hero.GetComponent<HeroInstance>().destination);
		
		GameObject.FindGameObjectWithTag("CameraSetup").SendMessage("SetNewTarget", new Vector4(0,300, 1.2f, fadeTime), SendMessageOptions.DontRequireReceiver);
		
		StartCoroutine(fadeWhite(fadeTime));
	}

	/// <summary>
	/// Two phases each last duration seconds. First alpha rises as elapsed/duration; with fadeTime
	/// 1.5, alpha is 0.5 at 0.75 s. After a 0.5 s pause, the background shrinks while the white
	/// fades out.
	/// </summary>
	IEnumerator fadeWhite(float duration)
	{
		float startTime = Time.time;
		
		mainBG.SetActive(false);
		
		whiteFadeBG.gameObject.SetActive(true);
		
		rewardsWindow.SetActive(false);
		
		while ((Time.time - startTime) < duration)
		{
			whiteFadeBG.color = new Color(whiteFadeBG.color.r, whiteFadeBG.color.g, whiteFadeBG.color.b, (Time.time - startTime) / duration);
			yield return null;
		}
		
		// Sets alpha to exactly 1, because the loop can end on a frame short of it.
		whiteFadeBG.color = new Color(whiteFadeBG.color.r, whiteFadeBG.color.g, whiteFadeBG.color.b, 1f);
		
		mainBG.SetActive(true);
		
		yield return new WaitForSeconds(0.5f);

		startTime = Time.time;

		while ((Time.time - startTime) < duration)
		{
			// The scale is (2 - t) * 4 with t going from 0 to 1, so the background shrinks from 8
			// to 4; halfway it is 6.
			mainBG.transform.localScale = new Vector3((2f - (Time.time - startTime) / duration) * 4f, (2f - (Time.time - startTime) / duration) * 4f, 1f);
			whiteFadeBG.color = new Color(whiteFadeBG.color.r, whiteFadeBG.color.g, whiteFadeBG.color.b, 1f - (Time.time - startTime) / duration);
			yield return null;
		}
		
		mainBG.transform.localScale = new Vector3(4f, 4f, 1f);
		whiteFadeBG.color = new Color(whiteFadeBG.color.r, whiteFadeBG.color.g, whiteFadeBG.color.b, 0f);
		
		
		whiteFadeBG.gameObject.SetActive(false);
		
		missionCompleteLabels.SetActive(true);
		bars.SetActive(true);
		
		// This reads the flag before the click sets it, so a first completion shows the crystal
		// amount and a repeat shows the reward item.
		if (PlayerPrefs.GetInt(GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().missionInfo.refID + "_missionComplete") == 0) // Only show crystals if not received
		{
			inventoryItem.gameObject.SetActive(false);
			cystalInfo.SetActive(true);
			crystalAmountLabel.gameObject.SetActive(true);
			SceneLoader sceneLoader = GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>();
			crystalAmountLabel.text = "+" + sceneLoader.missionInfo.rewardCrystals.ToString();
		} else {
			inventoryItem.gameObject.SetActive(true);
			inventoryItem.UpdateItem(GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().missionInfo.rewardItem);
		}
		rewardsWindow.SetActive(true);

		
		yield return new WaitForSeconds(1f);
		// The collider and WaitingForInput are switched on together, one second after the reward
		// window appears.
		mainBG.GetComponent<BoxCollider>().enabled = true;
		WaitingForInput = true;

	}

}
