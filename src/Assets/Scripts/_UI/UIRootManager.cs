/*
 * Holds references to the game's UI panels and turns them on and off in groups. It also forwards
 * message, question, gift and incoming-message requests to the handler components on those panels.
 * Pressing Escape asks the quit question when every MajorUI and NonEssentialUI object is inactive
 * and the hub clone UI is not showing. Otherwise Escape closes the non-essential windows. HUBMap
 * adjusts the layout for the hub or for a mission. NewDataDiscovered and DataViewed switch the
 * data log tab between its glowing and plain icons.
 */
using UnityEngine;
using System.Collections.Generic;

// Manages, prioritizes, and animates the various UI Components 
public class UIRootManager : MonoBehaviour 
{
	public GameObject inventoryPanel = null;
	public GameObject optionsPanel = null;
	public GameObject statsPanel = null;
	public GameObject dataLogPanel = null;
	public GameObject eventPanel = null;
	public GameObject heroInfoPanel = null;
	public GameObject currencyPanel = null;
	public GameObject UIOverlay = null;
    public GameObject ShopPanel = null;
    public GameObject IAPShopPanel = null;
	public GameObject StartText = null;
	public GameObject HUBHeroDisableItems = null;
	public GameObject clonePanel = null;
	
	public GameObject levelUpPanel = null;
	public GameObject deathPanel = null;
    public GameObject messagePanel = null;
    public GameObject congratsPanel = null;
    public GameObject questionPanel = null;
    public GameObject companionPanel = null;
    public GameObject dailyRewardPanel = null;
    public GameObject giftWindowPanel = null;
	
	public DialogueHandler dialogPanel = null;

    public GameObject MissionSelectPanel = null;
	public GameObject missionComplete = null;
	
	public GameObject buttonParent = null;
	public GameObject[] buttons = null;
    public GameObject[] NonEssentialUI = null;
	
	/// <summary>
	/// Big panels that must all be closed before Escape offers to quit.
	/// </summary>
	public List<GameObject> MajorUI = null;
	
	public UISprite dataLogIcon = null;
	
	public GameObject levelUpButton = null;

    public IncomingMessageHandler incomingMessagePanel = null;

    public static bool CoverUIOpen = false;

    void Start()
    {
    }

    /// <summary>
    /// UIOverlay is left as it is here, while EnableEssentialUI turns it on; congratsPanel is only
    /// ever hidden here.
    /// </summary>
    public void DisableUI()
    {
		inventoryPanel.SetActive(false);
		optionsPanel.SetActive(false);
		statsPanel.SetActive(false);
		dataLogPanel.SetActive(false);
		eventPanel.SetActive(false);
		heroInfoPanel.SetActive(false);
		currencyPanel.SetActive(false);
		congratsPanel.SetActive(false);
		
		buttonParent.SetActive(false);
    }

	public void MissionCompleteAnimation()
	{
		inventoryPanel.SetActive(false);
		
		// Sent without DontRequireReceiver, so Unity logs an error if nothing on missionComplete
		// handles BeginAnimation.
		missionComplete.SendMessage("BeginAnimation");
	}
	
    public void EnableEssentialUI()
    {
		heroInfoPanel.SetActive(true);
		statsPanel.SetActive(true);
		dataLogPanel.SetActive(true);
		optionsPanel.SetActive(true);
		currencyPanel.SetActive(true);
		inventoryPanel.SetActive(true);
        UIOverlay.SetActive(true);
        buttonParent.SetActive(true);
    }
	

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (EverthingClosed())
            {
                Debug.Log("EXITING");
                // Passes this object and the method name OnExitChoice as the answer callback, with
                // "question_exit" as the question text.
                GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRootManager>().ShowQuestion(gameObject, "OnExitChoice", "question_exit");
            }
            else
                CloseNonEssentialUI();
        }
    }

    void OnExitChoice(bool isYes)
    {
        Debug.Log(isYes);
        if (isYes)
        {
            // Application.Quit has no effect in the editor.
            Application.Quit();
        }
    }

    // Check to make sure everything is closed
    bool EverthingClosed()
    {
        // Any active major or non-essential panel means Escape should close panels rather than
        // offer to quit.
        for (int i = 0; i < MajorUI.Count; i++)
        {
            if (MajorUI[i].activeSelf == true)
                return false;
        }

        for (int i = 0; i < NonEssentialUI.Length; i++)
        {
            if (NonEssentialUI[i].activeSelf == true)
                return false;
        }

        // In the hub, the clone UI held by the SceneLoader also counts as an open panel.
        if (GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().HUBMap
            && GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().cloneUIObject.activeSelf)
        {
            return false;
        }

        return true;
    }

    public void HUBMap(bool hubMap)
    {
        // In the hub, the hub item blocker, if one is assigned, and the start text are hidden. The
        // mission selector is also found by tag and hidden. FindGameObjectWithTag only returns
        // active objects, so this stored reference is what ShowMissionSelector later relies on.
        if (hubMap)
        {
			if(HUBHeroDisableItems != null)
				HUBHeroDisableItems.SetActive(false);
			StartText.SetActive(false);
            
            MissionSelectPanel = GameObject.FindGameObjectWithTag("MissionSelector");
            MissionSelectPanel.SetActive(false);
        }
		else
		{
			// Outside the hub only the level-up button is hidden.
			levelUpButton.SetActive(false);
		}
    }
    
    void ShowMissionSelector()
    {
        if(MissionSelectPanel != null)
            MissionSelectPanel.SetActive(true);
    }
	
	public void JustFinishedGame(int justFinishedGame)
	{
		// Only a positive value shows the congratulations panel.
		if(justFinishedGame > 0)
		{
			congratsPanel.SetActive(true);
		}
	}


    public void ShowObituary()
    {
        // Other windows close first so the death panel shows alone.
        CloseNonEssentialUI();
        deathPanel.SetActive(true);
        deathPanel.SendMessage("SetupDeathPanel", SendMessageOptions.DontRequireReceiver);
    }

    public void ShowIAPShop()
    {
        Debug.Log("Triggering iap shop");
        IAPShopPanel.SendMessage("ShowIAPWindow", "UI Button", SendMessageOptions.DontRequireReceiver);
    }

    public void CloseNonEssentialUI()
    {
        for (int i = 0; i < NonEssentialUI.Length; i++)
        {
            // Names are matched exactly. These windows are closed through their parent's
            // CloseWindow before being deactivated, and the inventory one also asks the camera
            // setup to reset.
            if (NonEssentialUI[i].name == ("Inventor Window") && NonEssentialUI[i].activeSelf == true)
            {
                NonEssentialUI[i].transform.parent.gameObject.SendMessage("CloseWindow", SendMessageOptions.DontRequireReceiver);
                GameObject.FindGameObjectWithTag("CameraSetup").SendMessage("ResetCamera", SendMessageOptions.DontRequireReceiver);
            }
            if (NonEssentialUI[i].name == ("Survival Kit Window") && NonEssentialUI[i].activeSelf == true)
            {
                NonEssentialUI[i].transform.parent.gameObject.SendMessage("CloseWindow", SendMessageOptions.DontRequireReceiver);
            }
            if (NonEssentialUI[i].name == ("Level Up Windows") && NonEssentialUI[i].activeSelf == true)
            {
                NonEssentialUI[i].transform.parent.gameObject.SendMessage("CloseWindow", SendMessageOptions.DontRequireReceiver);
            }

            // Every entry is deactivated whether or not it matched a name above.
            NonEssentialUI[i].SetActive(false);
        }

        // Target overlays are removed from the object named TargetSystem, looked up by name each
        // time.
        GameObject.Find("TargetSystem").SendMessage("RemoveTargetOverlay",SendMessageOptions.DontRequireReceiver);
		
        statsPanel.SendMessage("SlidePanel",false,SendMessageOptions.DontRequireReceiver);
        ShopPanel.SendMessage("CloseShopWindow", SendMessageOptions.DontRequireReceiver);
		
		// Clears inventory selection highlights on the UIItemHandler child of the inventory panel.
		inventoryPanel.transform.FindChild("UIItemHandler").SendMessage("RemoveHighlights", SendMessageOptions.DontRequireReceiver);
    }

    void ShowSurvivalKit()
    {
    }

    public void ShowGiftWindow(GiftInfo _giftInfo, string _spriteName)
    {
        // A gift with an empty item refID shows nothing.
        if (_giftInfo.giftedItemRefID == string.Empty)
            return;

        giftWindowPanel.SetActive(true);
        giftWindowPanel.GetComponent<GiftItemPanelManager>().SetInfo(_giftInfo, _spriteName);
    }

    public void ShowIncomingMessage(IncomingMessageInfo incMessage)
    {
        incomingMessagePanel.GetComponent<IncomingMessageHandler>().ShowMessage(incMessage);
    }

    public void ShowIncomingMessage(List<IncomingMessageInfo> incMessageList)
    {
        incomingMessagePanel.GetComponent<IncomingMessageHandler>().ShowMessage(incMessageList);
    }

    public void ShowMessage(string message,Vector3 startPos)
    {
        messagePanel.GetComponent<MessageHandler>().ShowMessage(message,startPos);
		// Both failure-style notices play the UI failure sound.
		AudioManager.TriggerEvent("Play_UIFailure",AudioManager.instance.gameObject);
    }

    public void ShowQuestion(GameObject src, string callbackFunction, string question)
    {
        questionPanel.GetComponent<QuestionPanelHandler>().ShowQuestion(src, callbackFunction, question);
    }

    public void PathBlocked(Vector3 startPos)
    {
        messagePanel.GetComponent<MessageHandler>().PathBlocked(startPos);
		AudioManager.TriggerEvent("Play_UIFailure",AudioManager.instance.gameObject);
    }
	
	void NewDataDiscovered()
	{
		// Swaps the data log tab to its glowing icon until DataViewed restores the plain one.
		dataLogIcon.spriteName = "TabDatalogGlowIcon";
		dataLogIcon.MakePixelPerfect();
		
		AudioManager.TriggerEvent("Play_EncyclopediaEntry",gameObject);
	}
	void DataViewed()
	{
		dataLogIcon.spriteName = "TabDatalogIcon";
		dataLogIcon.MakePixelPerfect();
	}
	void DataCrystalCollected()
	{
	}

    /// <summary>
    /// Adds localPosition up the parent chain and ignores scale and rotation. Example: the widget
    /// at (10,0), its parent at (5,5) and the root at (0,100) give (15,105).
    /// </summary>
    static public Vector3 GetScreenPos(GameObject widget)
    {
        Transform t = widget.transform;
        Vector3 pos = t.localPosition;
        while (t.parent != null) { t = t.parent; pos += t.localPosition; }
        return pos;
    }
}
