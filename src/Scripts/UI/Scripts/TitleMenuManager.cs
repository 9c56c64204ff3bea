/*
 * Drives the title screen. On start it subscribes to Google Play connection events, opens an
 * analytics session, logs a load event, loads the sound bank and may begin an automatic Google
 * Play sign-in. Each frame a timer-driven state machine fades the planets out and the title in,
 * then reveals the tap prompt and slides the menu buttons in. Button handlers load the play, hub
 * or credits scene and toggle sign-in, while the connection callbacks swap the sign-in and
 * sign-out buttons and report failed manual sign-ins.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TitleMenuManager : MonoBehaviour
{
	public Localization localizationManager;
    public UILabel languageButtonLabel;
    //Social Platform Management
    public SocialPlatformManager socialPlatformManager;
    public SystemMessagePanelHandler systemMessagePanelHandler;

    public tk2dSprite[] planetSprites;
    public tk2dSprite titleSprite;
    public UIPanel tapToContinuePanel;
    public UILabel tapToContinueLabel;
    public GameObject creditsButton;
    public GameObject settingsButton;
    public GameObject moreGamesButton;
    public GameObject googlePlusButton;
    public GameObject signOutButton;
    public UISprite socialButtonSprite;
    public GameObject settingsWindow;

    private bool readyForCredits;
    private float timer;
    /// <summary>
    /// Intro animation step: 0 while the title fades in, 1 while the tap prompt and buttons are
    /// revealed, 2 when finished; Update only ever advances it.
    /// </summary>
    private int state;

	private bool releaseBuild;

	public GameObject contentRequesterGameObject;

	/// <summary>
	/// True only while a sign-in started from the social button is pending, so OnSignInFail shows
	/// an error for manual attempts but stays silent for the automatic one from Start.
	/// </summary>
	private bool attemptingSignIn;
	
	void Start(){
		//Setup the Google Play Services event listeners.
		Singletone<GooglePlayConnection>.instance.addEventListener("player_connected", OnConnect);
		Singletone<GooglePlayConnection>.instance.addEventListener("player_disconnected", OnDisconnect);
		Singletone<GooglePlayConnection>.instance.addEventListener("google_play_services_connection_failed", OnSignInFail);
		Singletone<GooglePlayConnection>.instance.addEventListener("player_sign_in_failed", OnSignInFail);

		//Start Flurry Analytics
		if (BuildInfo.isReleaseBuild) {
			// Release and development builds open their analytics sessions with different keys.
			Debug.Log("Release build");
			FlurryAndroid.onStartSession("FLURRY_RELEASE_API_KEY", false, false);
		} else {
			Debug.Log("Dev build");
			FlurryAndroid.onStartSession("FLURRY_DEV_API_KEY", false, false);
		}

		Debug.Log("attempting to initialize google play");
		Debug.Log("Use Social Platform: "+PlayerPrefs.GetInt("UseSocialPlatform"));
		// Sign in automatically on first run, when the preference has never been written, or when
		// the last attempt succeeded; LoginToGooglePlay stores 0 after a failed attempt, which
		// disables this until the player signs in manually.
		if(!PlayerPrefs.HasKey("UseSocialPlatform") || PlayerPrefs.GetInt("UseSocialPlatform") > 0){
			//GooglePlayManager is already created, no need to do again
			Debug.Log("Logging in to google play");
			StartCoroutine("LoginToGooglePlay");}
		
		
		
			// The load event is logged on every start, whatever the sign-in choice.
			Dictionary<string, string> eventParams = new Dictionary<string, string>();
			eventParams.Add("Loaded","True");
			FlurryReporter.LogEvent("Title Screen Loaded", eventParams,false);
		
		
		
		//Load in Wwise banks
		AKRESULT eResult = AkInMemBankLoader.LoadNonLocalizedBank("ShatteredPlanet.bnk");
		// The result of loading the bank is only logged; start-up continues even if loading
		// failed.
		Debug.Log(eResult);

		//Assign the correct social platform UI element
		AssignSocialPlatform();
	}
	
	void Update() {
        // The timer starts at zero and keeps rising. For example, at 1.0 s in state 0 the planets
        // and title fade; at 1.3 s the state is 1 and the prompt panel fades in; past 1.75 s the
        // buttons slide in once and the state becomes 2, after which only the Escape check runs.
        timer += Time.deltaTime;
        if (timer > 0.75f && state == 0) {
            foreach (tk2dSprite planetSprite in planetSprites) {
                if (planetSprite.color.a >= 0) {
                    // Alpha changes by twice the frame time, so a full fade from 1 to 0 takes
                    // about half a second, which matches the 0.75 to 1.25 s window.
                    planetSprite.color -= new Color(0, 0, 0, Time.deltaTime * 2);
                }
            }
            if (titleSprite.color.a < 1) {
                titleSprite.color += new Color(0, 0, 0, Time.deltaTime * 2);
            }

            if (timer > 1.25f) {
                state++;
            }
        }else if (timer > 1.25f && state == 1) {
            tapToContinuePanel.alpha += Time.deltaTime * 2;
            if (timer > 1.75) {
                tapToContinueLabel.GetComponent<TweenColor>().Play(true);
                settingsButton.GetComponent<TweenPosition>().Play(true);
                creditsButton.GetComponent<TweenPosition>().Play(true);
                moreGamesButton.GetComponent<TweenPosition>().Play(true);
                // The sign-in button is only brought in when Google Play is not already connected.
                if (googlePlusButton != null && ! GooglePlayConnection.CheckState())  {
                    googlePlusButton.SetActive(true);
                    googlePlusButton.GetComponent<TweenPosition>().Play(true);
                }
                // Advancing the state here makes the button tweens and title music start only
                // once.
                state++;
                AudioManager.TriggerEvent("Play_MusicTitle", AudioManager.instance.gameObject);
            }
        }

        // Escape quits the app, except while the settings window is open.
        if (Input.GetKeyDown(KeyCode.Escape) && ! settingsWindow.activeSelf) {
            Debug.Log("Exiting");
            Application.Quit();
        }
    }

	private void OnMoreGamesButtonClick() {
		Debug.Log("More games button clicked!");
		contentRequesterGameObject.SendMessage("RequestPlayHavenContent");
	}

	
    /// <summary>
    /// With the map tutorial finished, a saved game goes to the load screen and no save goes to the
    /// hub load screen; before that, the player always goes to the load screen.
    /// </summary>
    private void OnPlayButtonClick() {
        AudioManager.TriggerEvent("Stop_MusicCredits", null);
		if(PlayerPrefs.GetInt("FinishedTutorialMap") == 1){
			
			//This is a save, load it
			if(PlayerPrefs.GetInt("GamePlaySave") == 1)
			{
				Application.LoadLevel("loadscreen");
			}
			else //New game
			{
				Debug.Log("Hub");
				Application.LoadLevel("hubloadscreen");
			}
			
		}else{
			Debug.Log("Normal");
			Application.LoadLevel("loadscreen");
		}
		// Hides any activity indicator left running by LoginToGooglePlay.
		Handheld.StopActivityIndicator();
    }

    private void OnOptionsButtonClick() {
        
    }

    private void OnSocialPlatformButtonClicked() {
        Debug.Log("Button clicked!");
        
        //Check if we are using google 
        Debug.Log("Android mode");

        //See if we can disconnect
		if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
		{
			// A connected player is signed out by this button.
			Singletone<GooglePlayConnection>.instance.disconnect();
		}else{
			// Flagging the attempt as manual makes OnSignInFail show the could-not-connect message
			// if it fails.
			attemptingSignIn = true;
        	StartCoroutine("LoginToGooglePlay");
        }
    }

	/// <summary>
	/// Runs on the player_connected event: it shows sign-out, hides sign-in and clears the
	/// manual-attempt flag, skipping any button that is unassigned.
	/// </summary>
	private void OnConnect(CEvent e){
		Debug.Log("Google Play connected");
		if(signOutButton){
			signOutButton.SetActive(true);
        }
        if (googlePlusButton) {
            googlePlusButton.SetActive(false);
        }
		attemptingSignIn = false;
	}
	
	private void OnDisconnect(CEvent e){
		Debug.Log("Google Play disconnected");
		if (signOutButton) {
            signOutButton.SetActive(false);
        }
        if (googlePlusButton) {
            googlePlusButton.SetActive(true);
        }
	}

	/// <summary>
	/// Registered for both the services connection failure and the sign-in failure events.
	/// </summary>
	private void OnSignInFail(CEvent e){
		Debug.Log("Google Play Connection Fail");
		
		//Only show a "could not connect" message if this was a manual sign-in attempt
		if(attemptingSignIn){
			
			//Show not connected message
			Debug.Log("Showing system message");
			systemMessagePanelHandler.ShowMessage("system_couldNotConnectServer");
			attemptingSignIn = false;
		}
		
	}

    /// <summary>
    /// Starts the connection and shows the activity indicator, then polls each frame while the
    /// state is connecting. The outcome is saved to UseSocialPlatform, so Start only retries
    /// automatically after a success.
    /// </summary>
    private IEnumerator LoginToGooglePlay() {
        //This call needs to be made before we can proceed any further
        Singletone<GooglePlayConnection>.instance.connect();

        //let everyone know that we are busy doing some stuff
        Handheld.StartActivityIndicator();

        //While the user is signing in, wait
        while (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTING) {
            // Yielding null waits one frame, so the game keeps running while sign-in is in
            // progress.
            yield return null;
        }
		if(GooglePlayConnection.CheckState()){
			PlayerPrefs.SetInt("UseSocialPlatform", 1);}
		else{
			PlayerPrefs.SetInt("UseSocialPlatform", 0);}
			
		//Save the player prefs change, just in case.
		PlayerPrefs.Save();
			
		Handheld.StopActivityIndicator();
    }

    /// <summary>
    /// Plays the menu button tweens backward, then loads the credits scene right away through
    /// ShowCredits.
    /// </summary>
    private void OnCreditsButtonClicked() {
        //transitioning
        settingsButton.GetComponent<TweenPosition>().Play(false);
        creditsButton.GetComponent<TweenPosition>().Play(false);
        moreGamesButton.GetComponent<TweenPosition>().Play(false);
        if (socialButtonSprite != null && socialButtonSprite.enabled) {
            socialButtonSprite.GetComponent<TweenAlpha>().Play(false);
        }
        // ShowCredits only loads the scene when this flag is set.
        readyForCredits = true;

        ShowCredits();
    }

	private void AssignSocialPlatform()
	{
        

		if(socialButtonSprite == null)
		{
			return;
		}

        // The social sprite is hidden at start; OnCreditsButtonClicked only fades it when it is
        // enabled.
        socialButtonSprite.enabled = false;
    }
	
	private void ShowCredits()
	{
		if(readyForCredits)
		{
			Application.LoadLevel("creditsScreen");
		}
	}

    private void ChangeLanguage()
    {
        localizationManager = Localization.instance;
        // Toggles between the two languages based on the button text; any text other than ENGLISH
        // switches to English.
        if (languageButtonLabel.text == "ENGLISH")
        {
            languageButtonLabel.text = "FRENCH";
            localizationManager.currentLanguage = "French";
        }
        else
        {
            languageButtonLabel.text = "ENGLISH";
            localizationManager.currentLanguage = "English";
        }
    }
}
