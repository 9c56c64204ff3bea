/*
 * Fills one mission card in the mission selector from a MissionInfo. It looks up the localized
 * description, header and title by the mission's refID plus a suffix, and loads a picture from
 * Resources into a material made for this card. It also sets the go button's string parameter.
 * SetupMissionInfo must run first: it stores the mission and sets init, and only then does
 * OnEnable refresh the localized texts when the card is enabled again. The mission type decides
 * which of the record, reward and survival reward panels show. DeleteTexture destroys the card's
 * material when the selector launches a mission.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionInfoLogic : MonoBehaviour 
{
	public UILabel description;
	public Material pictureMat;
	public UITexture picture;
	public ButtonMessageWithString buttonMessage;
	public GameObject RecordWindow;
	public GameObject RewardWindow;
	public GameObject SurvivalRewardWindow;
	
	public UILabel headerLabel;
	public GameObject goButton;
	
	public List<UISprite> difficultColourObjects = new List<UISprite>();
	
	public UIInventoryItem rewardItemIcon;
	public UILabel cheesoniumRecord;
	public UILabel distanceRecord;
	
	
	[HideInInspector]
	public MapThemeSelector themeSelector;
	[HideInInspector]
	public string refID;
	
	[HideInInspector]
	public string title;
	
	public UILabel crystalAmountLabel;
	public GameObject CrystalRewardObject;
	
	/// <summary>
	/// Stays false until SetupMissionInfo has run. A card enabled on instantiation gets OnEnable
	/// before setup is sent, and this flag stops it reading a missionInfo that is not yet assigned.
	/// </summary>
	private bool init = false;
	
	private MissionInfo missionInfo;
	
	void OnEnable() {
		if (init) {
			description.text = Localization.instance.Get(missionInfo.refID + "_desc");
			// The title is not shown on the card itself; the manager's Update reads it for the
			// card that is centred.
			title = Localization.instance.Get(missionInfo.refID + "_title");
			headerLabel.text = Localization.instance.Get(missionInfo.refID + "_difText");
		}
	}
	
	/// <summary>
	/// Reached by SendMessage from MissionSelectorManager when a mission is launched. It destroys
	/// the material that SetupMissionInfo created.
	/// </summary>
	void DeleteTexture()
	{
		DestroyImmediate(pictureMat);
	}
	
	public void SetupMissionInfo(MissionInfo missionInfo)
	{
		// Each card gets its own material so that each card holds its own picture texture.
		pictureMat = new Material (Shader.Find("Unlit/Transparent"));
		picture.material = pictureMat;
		
		this.missionInfo = missionInfo;
		description.text = Localization.instance.Get(missionInfo.refID + "_desc");
		pictureMat.mainTexture = Resources.Load("Textures/MissionSelector/" + missionInfo.imageFileName) as Texture2D;
		picture.material = pictureMat;
		title = Localization.instance.Get(missionInfo.refID + "_title");
		// The refID is the button's parameter; the manager's OnGoButtonClicked receives it and
		// looks the mission up by it.
		buttonMessage.parameter = missionInfo.refID;
		
		foreach (UISprite sp in difficultColourObjects)
		{
			sp.color = missionInfo.difficultyColor;
		}
		
		headerLabel.text = Localization.instance.Get(missionInfo.refID + "_difText");
		
		switch (missionInfo.missionType)
		{
		case MissionType.Survival:
			RecordWindow.SetActive(true);
			SurvivalRewardWindow.SetActive(true);
			RewardWindow.SetActive(false);
			
			// The best distance and scrap come from PlayerPrefs; GetInt gives 0 when the key has
			// never been written.
			distanceRecord.text = PlayerPrefs.GetInt("leaderboard_distance").ToString();
			cheesoniumRecord.text = PlayerPrefs.GetInt("leaderboard_scrap").ToString();
			
			break;
		case MissionType.Mission:
			RewardWindow.SetActive(true);
			SurvivalRewardWindow.SetActive(false);
			RecordWindow.SetActive(false);
			
			// hasReceivedFirstReward is set from a PlayerPrefs flag by the manager. Once the
			// mission has been completed and an item is set, the item is shown as display only;
			// otherwise the crystal amount is shown.
			if (missionInfo.hasReceivedFirstReward && missionInfo.rewardItem != null) // If it has received it's first reward
			{
				rewardItemIcon.UpdateItem(missionInfo.rewardItem);
				rewardItemIcon.ignoreClicks = true;
				
			} else {
				rewardItemIcon.gameObject.SetActive(false);
				CrystalRewardObject.SetActive(true);
				crystalAmountLabel.text = missionInfo.rewardCrystals.ToString();
			}
			
			break;
		// For any other type the go button is disabled and the reward reads "???". The record and
		// survival windows are not touched, so they keep whatever state the prefab has.
		default:
			RewardWindow.SetActive(true);
			goButton.GetComponent<UIButton>().isEnabled = false;
			
			rewardItemIcon.gameObject.SetActive(false);
			CrystalRewardObject.SetActive(true);
			crystalAmountLabel.text = "???";
			
			break;
				
		}
		
		init = true;
	}
	
}
