/*
 * Teleporter placeable that moves the hero onto its own tile and reacts once that move finishes.
 * On a HUB map it opens the mission selector; elsewhere it starts the hero's teleport to
 * levelToLoad and counts the use. On a finished HUB, a hero missing a weapon or armor is asked a
 * yes/no question first, and the answer arrives in OnPlayerSelection. Inside a tutorial, the
 * teleport starts only after the turn lock clears. A final teleporter stays hidden until
 * ActivateByEvent and sends the next level to the credits screen.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Shattered Planet/Placeables/Level Loader")]
public class TeleportLogic : MonoBehaviour {
	/// <summary>
	/// Without this flag, OnEnable would hide the final teleporter again right after
	/// ActivateByEvent enables it.
	/// </summary>
	private bool eventTriggered = false;
	
	[HideInInspector]
	public bool IsActive = true;
	
	public string levelToLoad;
	public GameObject teleportParticle;
	
	public bool isFinalTeleporter = false;
	
	/// <summary>
	/// Holds the hero between asking the equipment question and receiving the answer.
	/// </summary>
	private GameObject _interactor;
	
	public void OnInteract(GameObject interactor) {
		if (interactor.tag == "Hero") {
			HeroInstance hero = interactor.GetComponent<HeroInstance>();
			if (hero.HUBMap && TutorialManagerLogic.CheckForHUBFinished()) {
				// This check runs before the IsActive check, so it applies even when the
				// teleporter is switched off.
				if (hero.weapon.itemData == null || hero.armor.itemData == null) {
					_interactor = interactor;
					GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRootManager>().ShowQuestion(gameObject, "OnPlayerSelection", "question_noequip");
					return;
				}
			}
		}
		
		if (!IsActive) {
			return;
		}
		
		if (interactor.tag == "Hero") {
			if (TutorialManagerLogic.instance == null) {
				BeginTeleport(interactor);
			} else {
				TutorialManagerLogic.ShowTutorialMessage("TutorialLevel_Teleported");
				// The coroutine is started by name, so renaming WaitForIncMessageToClose breaks
				// this call.
				StartCoroutine("WaitForIncMessageToClose", interactor);
			}
		}
	}
	
    void Start() {
    	if(GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().HUBMap) {
    		if(!TutorialManagerLogic.CheckForHUBFinished()) {
    			// On an unfinished HUB, the teleporter shows its off sprite and ignores
    			// interaction through IsActive.
    			SetActive(false);
    		}
    	}
    }
    
    private void OnEnable() {
    	// Hides the final teleporter on every enable until ActivateByEvent has set eventTriggered.
    	if (isFinalTeleporter && !eventTriggered) {
    		gameObject.SetActive(false);
    	}
    }
    
    public void ActivateByEvent() {
    	Debug.Log("waaarg");
    	eventTriggered = true;
    	gameObject.SetActive(true);
    }
    
	public void SetActive(bool isActive) {
		if (isActive) {
			GetComponent<tk2dSprite>().SetSprite("interactable_teleporter1");
			IsActive = true;
		} else {
			GetComponent<tk2dSprite>().SetSprite("Interactable_TeleporterOff");
			IsActive = false;
		}
	}
	
	void OnPlayerSelection(bool isYes) {
		if (isYes) {
			BeginTeleport(_interactor);
		} else {
			return;
		}
	}
	
	void BeginTeleport(GameObject interactor)
	{
		interactor.SendMessage("Save", SendMessageOptions.DontRequireReceiver);
		// Turns are locked before the hero is told to move onto this tile.
		GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().TurnHandler.lockTurn = true;
		TileInstance myTile = gameObject.GetComponent<PlaceableObjectInstance>().tile;
		interactor.SendMessage("MoveOnTile", myTile);
	}
	IEnumerator WaitForIncMessageToClose(GameObject interactor) {
		// Polls once per frame until the turn lock is released.
		while(GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().TurnHandler.lockTurn) {
			yield return null;
		}
		BeginTeleport(interactor);
	}
	
	
	// Called when move animation finishes
	public void OnMoveFinished() {
		GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>().turnHandler.lockTurn = true;
		
		if (TutorialManagerLogic.instance != null) {
			PlayerPrefs.SetInt("FinishedTutorialMap", 1);
		}
		
		if (isFinalTeleporter) {
			Debug.Log("Do Gameover Stuff here!");
			GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().nextLevelName = "creditsScreen";
			PlayerPrefs.SetInt("FinishedGame", 1);
			PlayerPrefs.SetInt("JustFinishedGame", 1);
			PlayerPrefs.SetInt("GamePlaySave", 0);
			PlayerPrefs.Save();
		}
		
		if (GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().HUBMap) {
			Debug.Log("This is a hub teleporter");
			GameObject.FindGameObjectWithTag("UIRoot").SendMessage("ShowMissionSelector", SendMessageOptions.DontRequireReceiver);
		} else {
			GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>().StartCoroutine("UseTeleporter", levelToLoad);
			// GetInt returns 0 when the key is missing, so the first teleport stores 1.
			int teleCounter = PlayerPrefs.GetInt("teleportCounter");
			PlayerPrefs.SetInt("teleportCounter", ++teleCounter);
			Debug.Log("Teleporter counter is " + teleCounter);
			Singletone<GooglePlayManager>.instance.incrementAchievementById("YOUR_ACHIEVEMENT_ID_1", 1);
			Singletone<GooglePlayManager>.instance.incrementAchievementById("YOUR_ACHIEVEMENT_ID_2", 1);
			Singletone<GooglePlayManager>.instance.incrementAchievementById("YOUR_ACHIEVEMENT_ID_3", 1);
		}
	}
}
