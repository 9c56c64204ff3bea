/*
 * Drives the clone selection panel: the name input, clone type label, Go and Unlock buttons and
 * the row of head buttons, all based on the carousel's current clone. Initialize does first-time
 * setup and then hides the panel's grandparent object. Later OnEnable calls rebuild the carousel
 * and recentre it on the hero's clone. After each carousel move, UpdateCurrentClone switches the
 * buttons by the clone's state and rebuilds the head buttons, and SelectHead applies a head and
 * highlights the matching button. Go copies the chosen clone onto the hero.
 */
using UnityEngine;
using System.Collections.Generic;

public class ClonePanelHandler : MonoBehaviour
{
	public GameObject cloneTypeParent;
	public UILabel cloneTypeLabel;
	public UIInputSaved nameInput;
	public GameObject goButton;
	public GameObject unlockButton;
	public CloneCarouselHandler cloneCarousel;
	public GameObject selectionLineParent;
	public List<CloneHeadButton> headButtons = new List<CloneHeadButton>();

	/// <summary>
	/// Set by Initialize, so OnEnable only re-initialises after the first setup has run.
	/// </summary>
	bool init;

	public void Initialize()
	{
		UILabel label = nameInput.label;
		string heroName = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>().heroName;
		nameInput.defaultText = heroName;
		label.text = heroName;

		
		cloneCarousel.InitializeClones();
		
		InitializeHeadButtons();
		UpdateCurrentClone();
		
		Debug.LogWarning("Deactivating");
		init = true;
		// Hides the same grandparent object that Start registers in the root's MajorUI list.
		transform.parent.parent.gameObject.SetActive(false);
	}

	void Start()
	{
		GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRootManager>().MajorUI.Add(transform.parent.parent.gameObject);
	}

	void OnEnable()
	{
		if (init)
		{
			HeroInstance hero = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>();
			cloneCarousel.InitializeClones();
			// Needs startClone to have been found; this recentres the carousel on the clone the
			// hero is using.
			cloneCarousel.MoveCarouselToIndex(cloneCarousel.startClone.index);

			UILabel label = nameInput.label;
			string heroName = hero.heroName;
			nameInput.defaultText = heroName;
			label.text = heroName;
		}
	}

	void InitializeHeadButtons()
	{
		List<CloneSpriteNameSet> spriteSet = cloneCarousel.CurrentClone.data.spriteNames;
		// Button i gets sprite set i's head for an Available clone; spare buttons and all buttons
		// of other clones get an empty sprite with the last flag true.
		for (int i = 0; i < headButtons.Count; i++)
		{
			if (cloneCarousel.CurrentClone.data.state == CloneState.Available
			    && i < spriteSet.Count)
			{
				headButtons[i].Initialize(spriteSet[i].uiHead, false, false);
			}
			else
			{
				headButtons[i].Initialize(string.Empty, false, true);
			}
		}

		if (cloneCarousel.CurrentClone.data.state == CloneState.Available)
		{
			SelectHead(cloneCarousel.CurrentClone.data.currentID);
		}

	}

	public void SelectHead(string id)
	{
		Debug.Log("Updating head " + id);
		cloneCarousel.CurrentClone.ChangeSprite(id);

		foreach(CloneHeadButton head in headButtons)
		{
			// For Locked or ComingSoon clones every button is marked coming soon and unselected;
			// otherwise only the button whose id matches is selected.
			if (cloneCarousel.CurrentClone.data.state == CloneState.Locked || cloneCarousel.CurrentClone.data.state == CloneState.ComingSoon)
			{
				head.isComingSoon = true;
				head.isSelected = false;
			}
			else
			{
				head.isComingSoon = false;
				if (head.id != id)
				{
					head.isSelected = false;
				}
				else
				{
					head.isSelected = true;
				}
			}


			head.UpdateButtonColor();
		}
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			CloseWindow();
		}
	}

	public void CloseWindow()
	{
		// Ignored mid-move so the panel cannot close while clones are still lerping.
		if (cloneCarousel.isMoving)
			return;
		GameObject.FindGameObjectWithTag("SceneLoader").SendMessage("DeactivateCloneUI", SendMessageOptions.DontRequireReceiver);

        // Once the tutorial's hub section is finished, closing the panel switches the teleporter
        // on.
        if(TutorialManagerLogic.instance != null && TutorialManagerLogic.CheckForHUBFinished())
        {
            GameObject.FindGameObjectWithTag("Teleporter").GetComponent<TeleportLogic>().SetActive(true);
            TutorialManagerLogic.ShowTutorialMessage("HUBLevel_TeleporterOn");
        }
	}

	public void OnGoClicked()
	{
		if (cloneCarousel.isMoving)
			return;
		Clone currentClone = cloneCarousel.CurrentClone;
		GameObject hero = GameObject.FindGameObjectWithTag("Hero");

		// Gender, animation prefab name, atlas, default and chosen head ids and the hair and torso
		// flags all come from the current clone.
		hero.GetComponent<HeroInstance>().gender = currentClone.data.gender;

		Debug.Log("Clone prefab should be " + currentClone.animPrefab.name);
        hero.GetComponent<HeroAnimationManager>().SetStandardAnimation(
           currentClone.animPrefab.name, 
           currentClone.data.atlasName, 
           currentClone.data.defaultID, 
           currentClone.data.currentID, 
           currentClone.data.longHair, 
           currentClone.data.useTorso, 
           currentClone.data.useFrontHair,
           true);

		hero.GetComponent<HeroInstance>().heroName = nameInput.text;
		GameObject.FindGameObjectWithTag("SceneLoader").SendMessage("DeactivateCloneUI", SendMessageOptions.DontRequireReceiver);

        if (TutorialManagerLogic.instance != null && TutorialManagerLogic.CheckForHUBFinished())
        {
            GameObject.FindGameObjectWithTag("Teleporter").GetComponent<TeleportLogic>().SetActive(true);
            TutorialManagerLogic.ShowTutorialMessage("HUBLevel_TeleporterOn");
        }
	}

	public void OnUnlockClicked()
	{
		// Go to clone tab in shop
		GameObject ShopObject = GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRootManager>().IAPShopPanel;

		IAPShopHandler shopHandler = ShopObject.GetComponent<IAPShopHandler>();
		
		// Opens the shop on the clone tab and registers SceneLoader's ActivateCloneUI to run on
		// return, then hides this panel.
		shopHandler.SendMessage("ShowIAPWindow", "Clone Vat", SendMessageOptions.DontRequireReceiver);
		
		if(shopHandler)
		{
			shopHandler.SelectTab(1);

			// Restore callback when coming back from shop
			shopHandler.SetCallback(GameObject.FindGameObjectWithTag("SceneLoader"), "ActivateCloneUI", false);
			
		}
		
		transform.parent.parent.gameObject.SetActive(false);
	}

	public void UpdateCurrentClone()
	{
		// Available shows the type label, Go button and name input. Locked hides the label and
		// shows the Unlock button. ComingSoon shows only the label.
		switch(cloneCarousel.CurrentClone.data.state)
		{
		case CloneState.Available:
			if (!cloneTypeParent.activeSelf)
			{
				cloneTypeParent.SetActive(true);
			}
			if (unlockButton.activeSelf)
			{
				unlockButton.SetActive(false);
			}
			cloneTypeLabel.text = cloneCarousel.CurrentClone.data.name;
			SelectHead(cloneCarousel.CurrentClone.data.currentID);

			goButton.SetActive(true);
			nameInput.gameObject.SetActive(true);
			break;
		case CloneState.Locked:
			if (cloneTypeParent.activeSelf)
			{
				cloneTypeParent.SetActive(false);
			}
			// The store price is looked up only when the Unlock button is first shown and a
			// connection exists; a null product leaves the label as it was.
			if (!unlockButton.activeSelf)
			{
				unlockButton.SetActive(true);
				SceneLoader sceneLoader = GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>();
                if (sceneLoader.thereIsConnection)
                {
                    Debug.Log(1);
                    UILabel uLabel = unlockButton.GetComponentInChildren<UILabel>();
                    Debug.Log(2);
                    var temp = Singletone<AndroidInAppPurchaseManager>.instance.inventory.GetProductDetails(cloneCarousel.CurrentClone.data.iapID);
                    Debug.Log(3);
                    if (temp == null)
                    {
                        Debug.Log("Temp is null!");
                    }
                    else
                    {
                        uLabel.text = temp.price;
                    }
                    Debug.Log(4);
                }
			}
			SelectHead(cloneCarousel.CurrentClone.data.currentID);
			goButton.SetActive(false);
			nameInput.gameObject.SetActive(false);
			break;
		case CloneState.ComingSoon:
			if (!cloneTypeParent.activeSelf)
			{
				cloneTypeParent.SetActive(true);
			}
			if (unlockButton.activeSelf)
			{
				unlockButton.SetActive(false);
			}
			cloneTypeLabel.text = cloneCarousel.CurrentClone.data.name;
			SelectHead(cloneCarousel.CurrentClone.data.currentID);

			goButton.SetActive(false);
			nameInput.gameObject.SetActive(false);
			break;
		}
		// Shows the selection line again after MoveCarousel hid it.
		if (selectionLineParent)
		{
			selectionLineParent.SetActive(true);
		}

		// Also calls SelectHead again for the new current clone.
		InitializeHeadButtons();
	}
}
