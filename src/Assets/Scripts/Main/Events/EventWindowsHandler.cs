/*
 * Drives the event dialog through three panels (question, stat test and results), following the
 * event handler's state. OnEventStateChange dispatches on the handler's State. SetupQuestion
 * caches the current event data and localizes the two options, and Option1 or Option2 passes the
 * choice back. SetupTest animates the stat check, and SetupResults shows the outcome text and
 * rewards from the eventData cached earlier. The two button handlers undo what their panels
 * changed and set the state to GotAcknowledgement. bg and the skill and fate boxes are moved
 * during the flow and restored from positions captured in Start, so Start must run before any
 * setup call.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EventWindowsHandler : MonoBehaviour {
	
	public EventHandler                eventHandler;
	public EventData                   eventData;
	public GameObject                  windowsContainer;
	public GameObject                  bg;
	/// <summary>
	/// Captured from bg in Start; SetupQuestion restores these after SetupResults has moved bg to
	/// resultsPos and resultsScale.
	/// </summary>
	public Vector3                     standardPos, standardScale;
	public Vector3                     resultsPos, resultsScale;
	
	public GameObject                  rewardItemWindow;
	
	// question
	public GameObject                  questionObject;
	public UILabel                     questionTitle;
	public UILabel                     questionText;
	public UILabel                     option1Label;
	public UILabel                     option2Label;
	
	// test
	public GameObject                  testObject;
	public UILabel                     testTitle;
	public UILabel                     plusLabel;
	public GameObject                  skillObject;
	public UISprite                    skillIcon;
	public UILabel                     skillLabel;
	/// <summary>
	/// Overwritten in Start; ShowTestResults slides the boxes away from these positions and
	/// TestButtonClicked puts them back.
	/// </summary>
	public Vector3                     skillStartPos;
	public GameObject                  fateObject;
	public UISprite                    fateIcon;
	/// <summary>
	/// Needs at least three entries: the first roll ends on the fate modifier, and the other two
	/// are decoy rolls that fade out.
	/// </summary>
	public UILabel[]                   fateLabels;
	public Vector3                     fateStartPos;
	public UILabel                     totalLabel;
	public UILabel                     totalDescLabel;
	
	public GameObject                  nextButton;
	
	// results
	public GameObject                  resultsObject;
	public UILabel                     resultsTitle;
	public UILabel                     resultsDescription;
	public GameObject[]                rewardObjects;
	

	// reward item reference storage
	ItemData rewardItem1;
	ItemData rewardItem2;

	
	// Use this for initialization
	void Start () {
		// Falls back to the handler held by the object tagged SceneLoader when none is assigned.
		if (eventHandler == null)
			eventHandler = GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().EventHandler;
		
		eventHandler.uiListeners.Add(this.gameObject);
		
		standardPos = bg.transform.localPosition;
		standardScale = bg.transform.localScale;
		
		// save start positions for skill and fate so we can return them
		skillStartPos = skillObject.transform.localPosition;
		fateStartPos = fateObject.transform.localPosition;
	}
	

	#region state switching
	
	/// <summary>
	/// Only the four listed states change the panels; any other state leaves them as they are.
	/// Success and Failure share SetupResults, which reads passedTest itself.
	/// </summary>
	public void OnEventStateChange () {
		switch(eventHandler.State) {
		case EventState.Question :
			SetupQuestion();
			break;
		case EventState.Testing :
			SetupTest();
			break;
		case EventState.Success :
			SetupResults();
			break;
		case EventState.Failure :
			SetupResults();
			break;
		}
	}
	
	public void SetupQuestion () {
		
		// Cached here and reused by SetupResults, so a question must be set up before its results.
		eventData = eventHandler.currentEvent;
		
		windowsContainer.SetActive(true);
		
		bg.transform.localPosition = standardPos;
		bg.transform.localScale = standardScale;
		
		questionObject.SetActive(true);
		
		// question
		questionTitle.GetComponent<UILocalize>().key = eventData.name + "_name";
		questionTitle.SendMessage("Localize", SendMessageOptions.DontRequireReceiver);
		
		questionText.GetComponent<UILocalize>().key = eventData.name + "_start";
		questionText.SendMessage("Localize", SendMessageOptions.DontRequireReceiver);
		
		// option 1
		option1Label.GetComponent<UILocalize>().key = eventData.name + "_0_verb";
		option1Label.SendMessage("Localize", SendMessageOptions.DontRequireReceiver);
		
		// option 2
		option2Label.GetComponent<UILocalize>().key = eventData.name + "_1_verb";
		option2Label.SendMessage("Localize", SendMessageOptions.DontRequireReceiver);

	}
	
	public void Option1 () {
		// tell the handler the selected option and await next state
		questionObject.SetActive(false);
		// Only hides the question; the next panel appears when OnEventStateChange runs for a new
		// state.
		eventHandler.SetResponse(eventHandler.option1);
	}
	
	public void Option2 () {
		// tell the handler the selected option and await next state
		questionObject.SetActive(false);
		eventHandler.SetResponse(eventHandler.option2);
	}
	
	
	public void SetupTest () {
		// activate our testing object
		testObject.SetActive(true);
		
		// get our title object
		testTitle.transform.localScale = new Vector3(32, 32, 1);

		// check the event type and set the skill display
		switch(eventHandler.selectedOption.statCheckType) {
		// The shown skill is base plus temporary plus item bonus, e.g. strength 5, tempStrength 1
		// and StrItemBonus 2 show 8. A check type outside these three keeps the icon, value and
		// title of the previous test.
		case EventOptionCheckStat.Strength :
			skillIcon.spriteName = "StatusStrengthIcon";
			skillLabel.text = (eventHandler.hero.strength + eventHandler.hero.tempStrength + eventHandler.hero.StrItemBonus).ToString();
			testTitle.text = "Strength Test";
			break;
		case EventOptionCheckStat.Wits :
			skillIcon.spriteName = "StatusWitsIcon";
			skillLabel.text = (eventHandler.hero.wits + eventHandler.hero.tempWits + eventHandler.hero.WitsItemBonus).ToString();
			testTitle.text = "Wits Test";
			break;
		case EventOptionCheckStat.Fate :
			skillIcon.spriteName = "StatusFateIcon";
			skillLabel.text = (eventHandler.hero.fate + eventHandler.hero.tempFate + eventHandler.hero.FateItemBonus).ToString();
			testTitle.text = "Fate Test";
			break;
		}
		
		// set temporary values
		fateLabels[0].text = eventHandler.fateModifier.ToString();
		totalLabel.text = eventHandler.heroTestValue.ToString();

		// trigger animations
		AudioManager.TriggerEvent("Play_UIStatCheck", null);
		// Label 0 rolls four times and stops on the real modifier, about 1.75 s at 0.5 s per roll.
		// Labels 1 and 2 start 0.16 s and 0.32 s later and roll three times, ending near 1.66 s
		// and 1.82 s, so ShowTestResults, started after 2 s, follows the rolls.
		StartCoroutine(FateRollAnim(fateLabels[0], 0, 4, true));
		StartCoroutine(FateRollAnim(fateLabels[1], 0.16f, 3, false));
		StartCoroutine(FateRollAnim(fateLabels[2], 0.32f, 3, false));
		StartCoroutine("ShowTestResults", 2f);
	}

	/// <summary>
	/// Each roll moves the label from y 35 to the middle while growing from scale 36 to 70 and
	/// fading in. It then goes on to y -35 while shrinking and fading out. With showFinalValue, the
	/// last roll stops at the midpoint, so the final value stays large and opaque.
	/// </summary>
	IEnumerator FateRollAnim (UILabel label, float startDelay, int loops, bool showFinalValue) {

		float t = 0;
		float duration = 0.5f;
		int count = 0;
		label.gameObject.SetActive(true);

		Vector3 startScale = new Vector3(36, 36, 1);
		Vector3 endScale = new Vector3(70, 70, 1);
		Vector3 startPos = new Vector3(0, 35, 0);
		Vector3 midPos = new Vector3(0, 0, -2);
		Vector3 endPos = new Vector3(0, -35, 0);

		yield return new WaitForSeconds(startDelay);
		// Every running roll activates both boxes, so they appear with the first roll once its
		// delay ends.
		skillObject.SetActive(true);
		fateObject.SetActive(true);

		while (count < loops) {
			yield return null;
			
			// set the value of our object
			if (showFinalValue && count == loops-1) {
				label.text = eventHandler.fateModifier.ToString();
			}
			else {
				// Integer Random.Range excludes the upper bound, so fate 4 shows 0 to 3; only base
				// fate is used, without temp or item bonus.
				label.text = Random.Range(0, eventHandler.hero.fate).ToString();
			}
			
			while (t < duration) {
				yield return null;
				t += Time.deltaTime;
				// first half
				if (t <= duration / 2f) {
					// (t*2)/duration maps the first 0.25 s to 0–1; t 0.125 gives 0.5, halfway to
					// the midpoint.
					label.transform.localPosition = Vector3.Lerp(startPos, midPos, (t*2) / duration);
					label.transform.localScale = Vector3.Lerp(startScale, endScale, (t*2) / duration);
					label.alpha = Mathf.Lerp(0, 1, (t*2) / duration);
				}
				// second half
				else {
					// if we are showing our final value, break it here and dont adjust the alpha
					if (showFinalValue && count == loops-1) {
						break;
					}
					
					// Remaps t 0.25–0.5 to 0–1, so t 0.375 gives 0.5; Lerp clamps, so a last frame
					// past 0.5 s lands exactly on the end values.
					label.transform.localPosition = Vector3.Lerp(midPos, endPos, (t-duration/2) * 2 / duration);
					label.transform.localScale = Vector3.Lerp(endScale, startScale, (t-duration/2) * 2 / duration);
					label.alpha = Mathf.Lerp(1, 0, (t-duration/2) * 2 / duration);
				}
			}
			
			// reset t if we are looping
			if (t > duration) {
				t = 0;
			}

			count++;
		}
	}

	// plays an animation to move the boxes above so we can see the total value and success/fail
	public IEnumerator ShowTestResults (float startDelay) {
		yield return new WaitForSeconds(startDelay);

		float t = 0;
		float alpha = 0;
		float duration = 0.3f;

		// Only x changes, so both boxes slide horizontally to the centre at their own height.
		Vector3 skillEndPos = new Vector3(0, skillStartPos.y, skillStartPos.z);
		Vector3 fateEndPos = new Vector3(0, fateStartPos.y, fateStartPos.z);

		while (t < duration) {
			yield return null;
			t += Time.deltaTime;

			// process our alpha first
			alpha = Mathf.Lerp(1, 0, t / duration);
			plusLabel.alpha = alpha;
			
			// process our boxes to move the top ones up, and fade out the other ones
			skillObject.transform.localPosition = Vector3.Lerp(skillStartPos, skillEndPos, t / duration);
			skillIcon.alpha = alpha;
			skillLabel.alpha = alpha;
			
			fateObject.transform.localPosition = Vector3.Lerp(fateStartPos, fateEndPos, t / duration);
			fateIcon.alpha = alpha;
			fateLabels[0].alpha = alpha;
		}

		// play stop stat loop sound
		AudioManager.TriggerEvent("Stop_UIStatCheck", null);

		// at the end of the animation, display our values up top
		totalLabel.text = eventHandler.heroTestValue.ToString();
		if (eventHandler.passedTest) {
			totalDescLabel.text = Localization.instance.Get("events_success");
			// These colours carry alpha 0, so both labels stay hidden until the fade-in below
			// raises alpha to 1.
			totalLabel.color = totalDescLabel.color = new Color32(255, 245, 153, 0);
			AudioManager.TriggerEvent("Play_UIStatCheckSuccess", null);
		}
		else {
			totalDescLabel.text = Localization.instance.Get("events_failed");
			totalLabel.color = totalDescLabel.color = new Color32(210, 101, 255, 0);
			AudioManager.TriggerEvent("Play_UIStatCheckFailure", null);
		}



		// at the end of initializing, fade in the result text
		t = 0;
		while (t < duration) {
			yield return null;
			t += Time.deltaTime;
			
			totalLabel.alpha = Mathf.Lerp(0, 1, t / duration);
			totalDescLabel.alpha = Mathf.Lerp(0, 1, t / duration);
		}
		// extra wait time
		yield return new WaitForSeconds(0.3f);

	}

	public void TestButtonClicked () {
		// Undoes what SetupTest and the coroutines changed, so the next test starts from the
		// captured positions at full alpha; FateRollAnim sets the fate label alphas again.
		testObject.SetActive(false);
		foreach (UILabel lbl in fateLabels) {
			lbl.gameObject.SetActive(false);
		}

		totalLabel.alpha = 0;
		totalDescLabel.alpha = 0;
		
		// reset skill and fate positions and alpha
		skillObject.SetActive(false);
		skillObject.transform.localPosition = skillStartPos;
		skillIcon.alpha = 1;
		skillLabel.alpha = 1;
		plusLabel.alpha = 1;
		
		fateObject.SetActive(false);
		fateObject.transform.localPosition = fateStartPos;
		fateIcon.alpha = 1;
		
		// Hands control back to the handler by setting its state.
		eventHandler.State = EventState.GotAcknowledgement;
	}

	

	public void SetupResults () {
		resultsObject.SetActive(true);
		
		// SetupQuestion restores standardPos and standardScale for the next event.
		bg.transform.localPosition = resultsPos;
		bg.transform.localScale = resultsScale;
		
		// localize the title
		resultsTitle.GetComponent<UILocalize>().key = eventData.name + "_name";
		resultsTitle.SendMessage("Localize", SendMessageOptions.DontRequireReceiver);
		
		// localize the desc
		resultsDescription.GetComponent<UILocalize>().key = eventData.name + "_" + (eventHandler.selectedOption == eventHandler.option1 ? "0" : "1") + (eventHandler.passedTest ? "_success" : "_failure");
		resultsDescription.SendMessage("Localize", SendMessageOptions.DontRequireReceiver);

		// Counts filled reward slots; rewardObjects needs one entry for every item and stat reward
		// shown.
		int rewardIndex = 0;
		Vector3 rewardSinglePos = new Vector3(0, 40, 0);
		Vector3 rewardLeftPos = new Vector3(-80, 40, 0);
		
		List<EventOptionEffect> effects = eventHandler.passedTest ? eventHandler.selectedOption.successResultEffects : eventHandler.selectedOption.failureResultEffects;
		foreach (EventOptionEffect effect in effects) {
			if (effect is ChangeInventoryEffect) {
				ChangeInventoryEffect e = effect as ChangeInventoryEffect;
				// Each added item fills its own slot with a background and its tk2d sprite. Only
				// the first two items are kept for the info-window buttons.
				foreach (ItemInstance item in e.itemsToAdd) {
					rewardObjects[rewardIndex].SetActive(true);
					UISprite bgIcon = rewardObjects[rewardIndex].transform.FindChild("background").GetComponent<UISprite>();
					bgIcon.gameObject.SetActive(true);
					tk2dSprite icon = rewardObjects[rewardIndex].transform.FindChild("icon").GetComponent<tk2dSprite>();
					icon.gameObject.SetActive(true);
					icon.SetSprite(item.itemData.spriteCollection, item.itemData.spriteName);
					
					if (rewardItem1 == null) {
						rewardItem1 = item.itemData;
					}
					else if (rewardItem2 == null) {
						rewardItem2 = item.itemData;
					}
					
					rewardIndex++;
				}
			}
			else if (effect is ChangeStatsEffect) {
				ChangeStatsEffect e = effect as ChangeStatsEffect;
				// The slot is activated before the checks. If all three changes are zero,
				// rewardIndex does not advance and the next reward reuses this slot.
				rewardObjects[rewardIndex].SetActive(true);
				UISprite statIcon = rewardObjects[rewardIndex].transform.FindChild("statIcon").GetComponent<UISprite>();
				UILabel statLabel = rewardObjects[rewardIndex].transform.FindChild("statLabel").GetComponent<UILabel>();

				// Only the first nonzero change is shown, checked as strength, then wits, then
				// fate, so one effect fills at most one slot.
				if (e.strengthChange != 0) {
					// process strength
					Debug.Log("strength");
					statIcon.spriteName = "StatusStrengthIcon";
					statIcon.gameObject.SetActive(true);
					statLabel.GetComponent<UILocalize>().key = "stats_str";
                    // Localize runs before the edit, so the sign goes in front of the translated
                    // stat name. For example, strengthChange 3 prefixes "+3 " and -2 prefixes "-2
                    // ".
                    statLabel.GetComponent<UILocalize>().Localize();
					if (e.strengthChange >= 0) {
						statLabel.text = statLabel.text.Insert(0,"+" + e.strengthChange + " ");
					}
					else {
						statLabel.text = statLabel.text.Insert(0,"-" + Mathf.Abs(e.strengthChange) + " ");
					}
					statLabel.gameObject.SetActive(true);
					rewardIndex++;
				}
				else if (e.witsChange != 0) {
					// process wits
					Debug.Log("wits");
					statIcon.spriteName = "StatusWitsIcon";
					statIcon.gameObject.SetActive(true);
					statLabel.GetComponent<UILocalize>().key = "stats_wits";
                    statLabel.GetComponent<UILocalize>().Localize();
					if (e.witsChange >= 0) {
						statLabel.text = statLabel.text.Insert(0,"+" + e.witsChange + " ");
					}
					else {
						statLabel.text = statLabel.text.Insert(0,"-" + Mathf.Abs(e.witsChange) + " ");
					}
					statLabel.gameObject.SetActive(true);
					rewardIndex++;
				}
				else if (e.fateChange != 0) {
					// process fate
					Debug.Log("fate");
					statIcon.spriteName = "StatusFateIcon";
					statIcon.gameObject.SetActive(true);
					statLabel.GetComponent<UILocalize>().key = "stats_fate";
                    statLabel.GetComponent<UILocalize>().Localize();
					if (e.fateChange >= 0) {
						statLabel.text = statLabel.text.Insert(0,"+" + e.fateChange + " ");
					}
					else {
						statLabel.text = statLabel.text.Insert(0,"-" + Mathf.Abs(e.fateChange) + " ");
					}
					statLabel.gameObject.SetActive(true);
					rewardIndex++;
				}
			}
		}
		
		// position items
		if (rewardIndex == 1) 
			rewardObjects[0].transform.localPosition = rewardSinglePos;
		else 
			rewardObjects[0].transform.localPosition = rewardLeftPos;

	}
	
	
	public void ResultButtonClicked () {
		
		// reset reward objects
		for (int i = 0; i < rewardObjects.Length; i++) {
			// Hides every child that SetupResults may have turned on, so a slot reused for another
			// reward kind shows only its new parts.
			rewardObjects[i].transform.FindChild("icon").gameObject.SetActive(false);
			rewardObjects[i].transform.FindChild("background").gameObject.SetActive(false);
			rewardObjects[i].transform.FindChild("statIcon").gameObject.SetActive(false);
			rewardObjects[i].transform.FindChild("statLabel").gameObject.SetActive(false);
			rewardObjects[i].SetActive(false);
		}
		// SetupResults fills only empty references, so without clearing, the next results would
		// keep this event's items.
		rewardItem1 = rewardItem2 = null;
		
		resultsObject.SetActive(false);
		windowsContainer.SetActive(false);
		rewardItemWindow.SetActive(false);
		
		eventHandler.State = EventState.GotAcknowledgement;
	}
	#endregion

	#region reward items
	
	public void ShowInfoWindow (ItemData item) {
		rewardItemWindow.SetActive(true);
		// DontRequireReceiver lets the window open without error when nothing on it handles
		// ShowItemInfo.
		rewardItemWindow.SendMessage("ShowItemInfo", item, SendMessageOptions.DontRequireReceiver);
	}
	
	public void CloseInfoWindow () {
		rewardItemWindow.SetActive(false);
	}
	
	/// <summary>
	/// Falls back to the other item, so with a single item either button opens it.
	/// </summary>
	public void RewardItem1Clicked () {
		// display window if item isnt null
		if (rewardItem1 != null) {
			ShowInfoWindow(rewardItem1);
		}
		else if (rewardItem2 != null) {
			ShowInfoWindow(rewardItem2);
		}
	}
	
	public void RewardItem2Clicked () {
		// display window if item isnt null
		if (rewardItem2 != null) {
			ShowInfoWindow(rewardItem2);
		}
		else if (rewardItem1 != null) {
			ShowInfoWindow(rewardItem1);
		}
	}
	
	#endregion
}
