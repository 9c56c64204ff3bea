/*
 * Holds the serializable mission data and the selector window that lists it. On Start the manager
 * makes one card for each entry in missions, sets each entry's completion flag from PlayerPrefs
 * and sends the entry to the card's SetupMissionInfo. Update keeps the window title in step with
 * the centred card. Choosing a mission stores its MissionInfo in the static currentMissionInfo,
 * which outlives the window; ShowLevelMessage and the objective methods read it during play.
 * ShowLevelMessage treats level -1 as objective complete and -2 as mission complete, and otherwise
 * picks messages by distance.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class LevelMessages
{
	/// <summary>
	/// The level this group fires on. ShowLevelMessage compares it with its _level argument, and a
	/// group with 0 is the pool for random survival messages.
	/// </summary>
	public int distanceOfMessages;
	/// <summary>
	/// Alternatives for the same level; ShowLevelMessage picks one of them at random each time.
	/// </summary>
	public List<LevelMessage> messages;
	
	public LevelMessages() {
		distanceOfMessages = 0;
		messages = new List<LevelMessage>();
	}
}

[System.Serializable]
public class LevelMessage
{
	public List<IncomingMessageInfo> message;
}


[System.Serializable]
public class MissionObjective
{
	public ObjectiveType objectiveType;
	
	/// <summary>
	/// SetObjectiveComplete matches on this together with objectiveType.
	/// </summary>
	public string refID = string.Empty;
	[HideInInspector]
	public bool isCompleted = false;
	public LevelMessage objectiveCompleteMessage;
	
	/// <summary>
	/// Only required objectives are checked in CheckRequiredObjectivesComplete before the
	/// teleporter is activated.
	/// </summary>
	public bool isRequired = true;

}

[System.Serializable]
public class MissionInfo
{
	public string refID;
	
	public MissionType missionType;
	
	public string title;
	public string description;
	
	public MapThemeSelector themeSelector;
	public string imageFileName;
		
	public string difficultyText;
	public Color difficultyColor;
	
	
	public ItemInstance rewardItem;
	
	public int rewardCrystals;
	
	
	/// <summary>
	/// MissionSelectorManager.Start overwrites this from PlayerPrefs, so the serialized value only
	/// lasts until then.
	/// </summary>
	public bool hasReceivedFirstReward = false;
	
	public bool showBanner;
	public string bannerMessage;
	
	/// <summary>
	/// Random survival messages start after this level and then repeat every
	/// randomMessagesEveryXLevels. For example, with 5 and 3 they play at levels 8, 11, 14 and so
	/// on.
	/// </summary>
	public int randomMessagesAfterThisLevel;
	public int randomMessagesEveryXLevels = 3;
	
	public List<LevelMessages> levelMessages;
	
	public int finalLevel;
	
	public LevelMessage missionCompleteZekMessage;
	
	public LevelMessage objectiveCompleteMessage;
	
	private bool _objectiveComplete = false;
	
	/// <summary>
	/// The setter calls ShowLevelMessage(-1) only on a change from false to true. Setting true
	/// again, or setting false, shows nothing.
	/// </summary>
	public bool ObjectiveComplete {
		get {
			return _objectiveComplete;
		}
		set {
			if (!_objectiveComplete && value) {
				MissionSelectorManager.ShowLevelMessage(-1);
			}
			_objectiveComplete = value;
		}
	}
	
	
	public List<MissionObjective> missionObjectives = new List<MissionObjective>();
	
	/// <summary>
	/// True as soon as one objective is required; an empty list gives false.
	/// </summary>
	public bool HasRequiredObjective {
		get {
			foreach (var mo in missionObjectives) {
				if (mo.isRequired) {
					return true;
				}
			}
			return false;
		}
	}
	
	/// <summary>
	/// Only the first objective that matches is marked complete. Its list index i becomes the
	/// objectiveID, which picks the localization keys of the message. When nothing matches, nothing
	/// happens.
	/// </summary>
	public void SetObjectiveComplete(ObjectiveType type, string refID) {
		
		for (int i = 0; i < missionObjectives.Count; i++) {
			var obj = missionObjectives[i];
			Debug.Log("Type is " + type + " and " + refID);
			if (obj.objectiveType == type && obj.refID == refID) {
				obj.isCompleted = true;
				MissionSelectorManager.ShowLevelMessage(-1, i);
				CheckRequiredObjectivesComplete();
				break;
			}
		}
	}
	
	/// <summary>
	/// Activates the teleporter once every required objective is complete. With no required
	/// objectives it activates on every call.
	/// </summary>
	public void CheckRequiredObjectivesComplete() {
		foreach (var mo in missionObjectives) {
			if (mo.isRequired) {
				if (!mo.isCompleted) {
					Debug.Log("Mission incomplete");
					return;
				}
			}
		}
		Debug.Log("Mission complete!");
		MissionSelectorManager.ActivateTeleporter();
	}
	
	public MissionInfo() {
		refID = string.Empty;
		title = string.Empty;
		description = string.Empty;
		themeSelector = null;
		imageFileName = string.Empty;
		rewardItem = null;
		rewardCrystals = 0;
		hasReceivedFirstReward = false;
		showBanner = false;
		bannerMessage = string.Empty;
		
		missionType = MissionType.Survival;
		finalLevel = 0;
		levelMessages = new List<LevelMessages>();
		missionCompleteZekMessage = new LevelMessage();
		
	}
	
	/// <summary>
	/// Unlike the parameterless constructor, this one does not set missionType,
	/// missionCompleteZekMessage or objectiveCompleteMessage.
	/// </summary>
	public MissionInfo(string _refID, string _title, string _description, MapThemeSelector _themeSelector, string _imageFileName, ItemInstance _rewardItem, int _rewardCrystals, bool _hasReceivedFirstReward, bool _showBanner, string _bannerMessage, int _finalLevel, List<LevelMessages> _levelMessages)
	{
		refID = _refID;
		title = _title;
		description = _description;
		themeSelector = _themeSelector;
		imageFileName = _imageFileName;
		rewardItem = _rewardItem;
		rewardCrystals = _rewardCrystals;
		hasReceivedFirstReward = _hasReceivedFirstReward;
		showBanner = _showBanner;
		bannerMessage = _bannerMessage;
		
		finalLevel = _finalLevel;
		levelMessages = _levelMessages;
		
	}
}

public class MissionSelectorManager : MonoBehaviour {
	public GameObject MissionSelectorWindow;
	public GameObject ScrollBoxUIGrid;
	public UICenterOnChild centerUI;
	public UIDraggablePanel scrollPanelDrag;
	
	public GameObject MissionInfoPrefab;

	public List<MissionInfo> missions = new List<MissionInfo>();
	
	public UILabel titleLabel;
	
	/// <summary>
	/// Static, so it is shared by all code and survives scene loads. It starts as an empty
	/// MissionInfo, and OnGoButtonClicked replaces it with the chosen mission.
	/// </summary>
	public static MissionInfo currentMissionInfo = new MissionInfo();

	/// <summary>
	/// The first match wins, in this order. A LevelMessages group whose distance equals _level
	/// comes first. Next, for Survival missions, come the periodic random messages. Then -1 shows
	/// the objective message, keyed by objectiveID, and -2 shows the mission-complete message.
	/// Every branch sends the message list to UIRoot as ShowIncomingMessage.
	/// </summary>
	public static void ShowLevelMessage(int _level, int objectiveID = 0) {
		if (currentMissionInfo != null) {
			LevelMessages levelMessages = currentMissionInfo.levelMessages.Find(lmx => lmx.distanceOfMessages == _level);
			if (levelMessages != null) {
				// The integer form of Random.Range excludes the upper bound, so the index runs
				// from 0 to Count-1.
				var randomIndex = UnityEngine.Random.Range(0, levelMessages.messages.Count);
				
				for (int i = 0; i < levelMessages.messages[randomIndex].message.Count; i++) {
					// The text is rewritten in the shared data each time from the key
					// refID_level_alternative_line. For example, level 4, alternative 2, first
					// line gives the suffix "_4_2_0".
					levelMessages.messages[randomIndex].message[i].message = Localization.instance.Get(currentMissionInfo.refID + "_" + _level + "_" + randomIndex + "_" + i);
				}
				
				GameObject.FindGameObjectWithTag("UIRoot").SendMessage("ShowIncomingMessage", levelMessages.messages[randomIndex].message, SendMessageOptions.DontRequireReceiver);
				
			} else if (currentMissionInfo.missionType == MissionType.Survival) {
				// The difference from randomMessagesAfterThisLevel must divide evenly by
				// randomMessagesEveryXLevels. With 5 and 3, level 8 gives 3 % 3 == 0 and plays;
				// level 9 gives 4 % 3 and does not.
				if (_level > currentMissionInfo.randomMessagesAfterThisLevel) { // Load a random message at certain thresholds after a number of levels
					if ((_level - currentMissionInfo.randomMessagesAfterThisLevel) % currentMissionInfo.randomMessagesEveryXLevels == 0) {
						levelMessages = currentMissionInfo.levelMessages.Find(lmx => lmx.distanceOfMessages == 0);
						var randomIndex = UnityEngine.Random.Range(0, levelMessages.messages.Count);
						
						for (int i = 0; i < levelMessages.messages[randomIndex].message.Count; i++) {
							levelMessages.messages[randomIndex].message[i].message = Localization.instance.Get(currentMissionInfo.refID + "_0_" + randomIndex + "_" + i);
						}
						
						GameObject.FindGameObjectWithTag("UIRoot").SendMessage("ShowIncomingMessage", levelMessages.messages[randomIndex].message, SendMessageOptions.DontRequireReceiver);
					}
					
				}
			} else if (_level == -1) {
				List<IncomingMessageInfo> messages = currentMissionInfo.objectiveCompleteMessage.message;
				for (int i = 0; i < messages.Count; i++) {
					messages[i].message = Localization.instance.Get(currentMissionInfo.refID + "_obj_" + objectiveID + "_" + i);
				}
				GameObject.FindGameObjectWithTag("UIRoot").SendMessage("ShowIncomingMessage", messages, SendMessageOptions.DontRequireReceiver);
				
			} else if (_level == -2) {
				GameObject.Find("Incoming Messages").GetComponent<IncomingMessageHandler>().SetTarget("Mission Complete");
				List<IncomingMessageInfo> messages = currentMissionInfo.missionCompleteZekMessage.message;
				for (int i = 0; i < messages.Count; i++) {
					messages[i].message = Localization.instance.Get(currentMissionInfo.refID + "_comp_" + i);
				}
				GameObject.FindGameObjectWithTag("UIRoot").SendMessage("ShowIncomingMessage", messages, SendMessageOptions.DontRequireReceiver);
				
			}
		}
	}
	
	/// <summary>
	/// Looks up the teleporter through the MapInstance on the object tagged "Map".
	/// </summary>
	public static void ActivateTeleporter() {
		GameObject.FindGameObjectWithTag("Map").GetComponent<MapInstance>().teleporter.GetComponent<TeleportLogic>().ActivateByEvent();
	}
	
	void Start()
	{
		for (int i = 0; i < missions.Count; i++)
		{
			GameObject infoInst = Instantiate(MissionInfoPrefab, ScrollBoxUIGrid.transform.position, Quaternion.identity) as GameObject;
			infoInst.transform.parent = ScrollBoxUIGrid.transform;
			
			// MissionCompleteHandler writes 1 to refID_missionComplete; any other value, including
			// a missing key, counts as not completed.
			missions[i].hasReceivedFirstReward = PlayerPrefs.GetInt(missions[i].refID + "_missionComplete") == 1 ? true : false;
		
			// SendMessage calls SetupMissionInfo on the card's components. The manager is then
			// made the button target, so the go button's click reaches OnGoButtonClicked here.
			infoInst.SendMessage("SetupMissionInfo", missions[i]);
			infoInst.GetComponent<MissionInfoLogic>().buttonMessage.target = this.gameObject;
		}
		
		// The grid must lay the cards out before Recenter picks the centred one.
		ScrollBoxUIGrid.GetComponent<UIGrid>().Reposition();
		
		centerUI.Recenter();
		
		GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRootManager>().MajorUI.Add(this.gameObject);
	}
	
	void Update()
	{
		// Runs every frame and copies the title of whichever card is centred.
		titleLabel.text = centerUI.centeredObject.GetComponent<MissionInfoLogic>().title;
		
		if (Input.GetKeyDown(KeyCode.Escape)) // Back
		{
			CloseWindow();
		}
		
	}
	
	void OnClickedNextMission()
	{
		if (centerUI.centeredObject != null)
		{
			// Moves the panel one grid cell to the left, which brings the next card in. onFinished
			// then recenters so the view snaps onto a card.
			SpringPanel.Begin(scrollPanelDrag.gameObject, scrollPanelDrag.transform.localPosition + new Vector3(-ScrollBoxUIGrid.GetComponent<UIGrid>().cellWidth, 0, 0), 30f).onFinished = onFinished;
			
		}
	}
	
	void OnClickedPreviousMission()
	{
		if (centerUI.centeredObject != null)
		{
			// The same as the next-mission move, but one cell to the right.
			SpringPanel.Begin(scrollPanelDrag.gameObject, scrollPanelDrag.transform.localPosition + new Vector3(ScrollBoxUIGrid.GetComponent<UIGrid>().cellWidth, 0, 0), 30f).onFinished = onFinished;
			
		}
	}
	
	
	private void onFinished(){
		centerUI.Recenter();
	}
	
	
	void OnGoButtonClicked(string _refID)
	{
		currentMissionInfo = null;
		// Find returns the first mission whose refID matches the button parameter.
		currentMissionInfo = missions.Find(cmm => cmm.refID == _refID);
		currentMissionInfo.imageFileName = string.Empty;
				
		
		PlayerPrefs.SetString("CurrentMissionIndex", _refID);
		
		// Stores the hero's scrap at launch in PlayerPrefs.
		PlayerPrefs.SetInt("ScrapAtStart", GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>().scrap);
		
		GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>().StartCoroutine("UseTeleporter", "loadscreen");
		
		AudioManager.TriggerEvent("Stop_AmbientHub", this.gameObject); // Stop the Ambient Hub
		
		// Destroy the created materials so they don't leak
  		Transform[] gos = this.transform.GetComponentsInChildren<Transform>();
 		// GetComponentsInChildren includes this object and every descendant. DontRequireReceiver
 		// skips objects without a DeleteTexture method, so only the cards react.
 		foreach (Transform go in gos)
		{
			go.gameObject.SendMessage("DeleteTexture",SendMessageOptions.DontRequireReceiver );
		}
		
		// CloseWindow sets lockTurn to false, so the next line must set it back afterwards.
		CloseWindow();
		
		// Sets the turn lock again after CloseWindow released it, so turns stay locked once a
		// mission is launched.
		GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>().turnHandler.lockTurn = true;
	}
	
	/// <summary>
	/// Used by Escape and by a launch. It hides the selector and releases the hero's turn lock.
	/// </summary>
	void CloseWindow()
	{
		gameObject.SetActive(false);
		
		GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>().turnHandler.lockTurn = false;
	}
	
}
