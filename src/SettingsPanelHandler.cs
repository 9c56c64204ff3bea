/*
 * Drives the in-game settings window: opening it claims the shared UIRootManager.CoverUIOpen flag,
 * hides the inventory and syncs every control, and closing it releases the flag. Button handlers
 * toggle music, sound effects and push notifications, change the language and start Google Play
 * sign-in or sign-out coroutines. Connection events from the GooglePlayConnection singleton,
 * subscribed in Start, keep the signed-in and signed-out buttons in step. titleScreen skips every
 * step that needs the in-game UIRoot or Hero objects.
 */
using System;
using System.Collections;
using UnityEngine;

public class SettingsPanelHandler : MonoBehaviour
{
	private void Start()
	{
		Singletone<GooglePlayConnection>.instance.addEventListener("player_connected", new DataEventHandlerFunction(this.OnConnect));
		Singletone<GooglePlayConnection>.instance.addEventListener("player_disconnected", new DataEventHandlerFunction(this.OnDisconnect));
		// The failure listeners are only added outside the title screen, because OnSignInFail
		// reports through the in-game shop panel.
		if (!this.titleScreen)
		{
			Singletone<GooglePlayConnection>.instance.addEventListener("google_play_services_connection_failed", new DataEventHandlerFunction(this.OnSignInFail));
			Singletone<GooglePlayConnection>.instance.addEventListener("player_sign_in_failed", new DataEventHandlerFunction(this.OnSignInFail));
		}
	}

	private void OnConnect(CEvent e)
	{
		Debug.Log("Google Play connected");
		this.UpdateSocialPlatformState();
	}

	private void OnDisconnect(CEvent e)
	{
		Debug.Log("Google Play disconnected");
		this.UpdateSocialPlatformState();
	}

	private void OnSignInFail(CEvent e)
	{
		// Failures while the window is closed are ignored, so no shop message pops up over other
		// screens.
		if (this.settingsWindow.activeSelf)
		{
			Debug.Log("Google Play Connection Fail");
			GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRootManager>().IAPShopPanel.SendMessage("ShowIAPMessage", "system_couldNotConnectServer", SendMessageOptions.RequireReceiver);
			this.UpdateSocialPlatformState();
		}
	}

	private void CloseWindow()
	{
		// Clearing the shared flag lets ShowWindow, and any other cover window checking it, open
		// again.
		UIRootManager.CoverUIOpen = false;
		if (!this.titleScreen)
		{
			GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRootManager>().inventoryPanel.SetActive(true);
		}
		this.settingsWindow.SetActive(false);
	}

	private void LateUpdate()
	{
		// LateUpdate lets Escape (the Android back key) close the window only while it is visible.
		if (this.settingsWindow.activeSelf && Input.GetKeyDown(KeyCode.Escape))
		{
			this.CloseWindow();
		}
	}

	private void ShowWindow()
	{
		// Only one cover window may be open; if another holds the flag, the call does nothing.
		if (UIRootManager.CoverUIOpen)
		{
			return;
		}
		UIRootManager.CoverUIOpen = true;
		this.settingsWindow.SetActive(true);
		if (!this.titleScreen)
		{
			// Non-essential UI is closed through the root before the controls are refreshed and
			// the inventory is hidden.
			GameObject.FindGameObjectWithTag("UIRoot").SendMessage("CloseNonEssentialUI", SendMessageOptions.RequireReceiver);
		}
		this.UpdateLanguageButtonsState();
		this.UpdateSoundButtonsState();
		this.UpdatePushNotifsButtonState();
		if (!this.titleScreen)
		{
			GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRootManager>().inventoryPanel.SetActive(false);
		}
		// The social panel is refreshed only when it is first switched on here.
		if (this.socialPlatformWindow != null && !this.socialPlatformWindow.activeSelf)
		{
			this.socialPlatformWindow.SetActive(true);
			this.UpdateSocialPlatformState();
		}
	}

	private void ToggleMusic()
	{
		AudioManager.MusicOn = !AudioManager.MusicOn;
		// The checkbox is told the new value rather than flipping itself, so it cannot drift from
		// AudioManager.
		this.musicCheckbox.SendMessage("SetCheckbox", AudioManager.MusicOn, SendMessageOptions.RequireReceiver);
	}

	private void ToggleSFX()
	{
		AudioManager.SFXOn = !AudioManager.SFXOn;
		this.sfxCheckbox.SendMessage("SetCheckbox", AudioManager.SFXOn, SendMessageOptions.RequireReceiver);
	}

	private void TogglePushNotifs()
	{
		bool pushOn = false;
		// Only a stored 1 counts as on; a missing key reads as 0, so the first toggle stores 1.
		if (PlayerPrefs.GetInt("CanShowPushNotification") == 1)
		{
			pushOn = true;
		}
		pushOn = !pushOn;
		if (pushOn)
		{
			PlayerPrefs.SetInt("CanShowPushNotification", 1);
			Debug.Log("ON");
		}
		else
		{
			PlayerPrefs.SetInt("CanShowPushNotification", 0);
			Debug.Log("OFF");
		}
		this.pushCheckbox.SendMessage("SetCheckbox", pushOn, SendMessageOptions.RequireReceiver);
	}

	private void ChangeLanguage(string language)
	{
		// After the language is set, dependent systems are flagged to rebuild their text, and
		// outside the title screen the hero refreshes.
		Localization.instance.currentLanguage = language;
		this.UpdateLanguageButtonsState();
		DataLogManager.SetupDataLog();
		DataLogUI.languageChanged = true;
		IAPShopHandler.languageChanged = true;
		if (!this.titleScreen)
		{
			GameObject.FindGameObjectWithTag("Hero").SendMessage("OnHeroChanged", SendMessageOptions.RequireReceiver);
		}
	}

	private void UpdatePushNotifsButtonState()
	{
		if (this.pushCheckbox)
		{
			// This hides the push checkbox whenever the window opens, whatever the stored setting.
			this.pushCheckbox.SetActive(false);
		}
	}

	private void UpdateLanguageButtonsState()
	{
		foreach (GameObject languageButton in this.languageButtons)
		{
			// Matching is by substring of the button's name, so with "English" current, a button
			// named "Lang_English" is selected and all others are deselected.
			if (languageButton.name.Contains(Localization.instance.currentLanguage))
			{
				languageButton.SendMessage("SetActive", true, SendMessageOptions.RequireReceiver);
			}
			else
			{
				languageButton.SendMessage("SetActive", false, SendMessageOptions.RequireReceiver);
			}
		}
	}

	private void UpdateSoundButtonsState()
	{
		this.musicCheckbox.SendMessage("SetCheckbox", AudioManager.MusicOn, SendMessageOptions.RequireReceiver);
		this.sfxCheckbox.SendMessage("SetCheckbox", AudioManager.SFXOn, SendMessageOptions.RequireReceiver);
	}

	private void UpdateSocialPlatformState()
	{
		// Exactly one of the sign-out and Google+ buttons is shown; either may be unassigned.
		if (GooglePlayConnection.CheckState())
		{
			Debug.Log("Is signed in!");
			if (this.signOutButton != null)
			{
				this.signOutButton.SetActive(true);
			}
			if (this.googlePlusButton != null)
			{
				this.googlePlusButton.SetActive(false);
			}
		}
		else
		{
			Debug.Log("Is signed out!");
			if (this.signOutButton != null)
			{
				this.signOutButton.SetActive(false);
			}
			if (this.googlePlusButton != null)
			{
				this.googlePlusButton.SetActive(true);
			}
		}
	}

	private void RestorePurchases()
	{
		Debug.Log("Restoring purchases");
		GameObject gameObject = GameObject.FindGameObjectWithTag("UIRoot");
		UIRootManager component = gameObject.GetComponent<UIRootManager>();
		GameObject iapshopPanel = component.IAPShopPanel;
		// The shop panel receives both messages in order: first the replay of saved transactions,
		// then the finished notice.
		iapshopPanel.SendMessage("GetAllSavedTransactions", SendMessageOptions.RequireReceiver);
		GameObject gameObject2 = GameObject.FindGameObjectWithTag("UIRoot");
		UIRootManager component2 = gameObject2.GetComponent<UIRootManager>();
		component2.IAPShopPanel.SendMessage("ShowIAPMessage", "iap_restoreFinished", SendMessageOptions.RequireReceiver);
	}

	private void GoToForum()
	{
		Application.OpenURL("http://www.forums.example/forums/viewforum.php?f=2");
	}

	private void Login()
	{
		Debug.Log("Login button clicked");
		PlayerPrefs.SetInt("UseSocialPlatform", 1);
		PlayerPrefs.Save();
		// The coroutine is started by name, so renaming LoginToGooglePlay breaks this call.
		base.StartCoroutine("LoginToGooglePlay");
	}

	private void SignOut()
	{
		PlayerPrefs.SetInt("UseSocialPlatform", 0);
		PlayerPrefs.Save();
		base.StartCoroutine("SignOutFromGooglePlay");
	}

	private IEnumerator LoginToGooglePlay()
	{
		this.isCheckingLogin = true;
		Singletone<GooglePlayConnection>.instance.connect();
		Handheld.StartActivityIndicator();
		// The busy indicator stays up, checked once per frame, until the connection state leaves
		// STATE_CONNECTING.
		while (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTING)
		{
			yield return null;
		}
		Handheld.StopActivityIndicator();
		this.isCheckingLogin = false;
		yield break;
	}

	private IEnumerator SignOutFromGooglePlay()
	{
		Singletone<GooglePlayConnection>.instance.disconnect();
		Handheld.StartActivityIndicator();
		// Sign-out does not wait for disconnection; the indicator shows for a fixed tenth of a
		// second.
		yield return new WaitForSeconds(0.1f);
		Handheld.StopActivityIndicator();
		yield break;
	}

	private void ShowLeaderboardUI()
	{
		if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
		{
			AndroidNative.showLeaderBoardsUI();
		}
		else
		{
			// When not connected, a listener is added before signing in, so the leaderboards open
			// once the connection succeeds.
			Singletone<GooglePlayConnection>.instance.addEventListener("player_connected", new DataEventHandlerFunction(this.ShowLeaderboardUIAfterLogin));
			this.Login();
		}
	}

	private void ShowLeaderboardUIAfterLogin(CEvent e)
	{
		// The handler removes itself first, then calls back, which now finds the connection and
		// opens the UI.
		Singletone<GooglePlayConnection>.instance.removeEventListener("player_connected", new DataEventHandlerFunction(this.ShowLeaderboardUIAfterLogin));
		this.ShowLeaderboardUI();
	}

	private void ShowAchievementsUI()
	{
		if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
		{
			AndroidNative.showAchivmentsUI();
		}
		else
		{
			Singletone<GooglePlayConnection>.instance.addEventListener("player_connected", new DataEventHandlerFunction(this.ShowAchievementsUIAfterLogin));
			this.Login();
		}
	}

	private void ShowAchievementsUIAfterLogin(CEvent e)
	{
		// Same one-shot pattern as the leaderboard handler, applied to the achievements UI.
		Singletone<GooglePlayConnection>.instance.removeEventListener("player_connected", new DataEventHandlerFunction(this.ShowAchievementsUIAfterLogin));
		this.ShowAchievementsUI();
	}

	public GameObject settingsWindow;

	public GameObject socialPlatformWindow;

	public GameObject musicCheckbox;

	public GameObject sfxCheckbox;

	public GameObject pushCheckbox;

	public GameObject[] languageButtons;

	public GameObject[] socialPlatformButtons;

	public GameObject signOutButton;

	public GameObject googlePlusButton;

	public bool titleScreen;

	/// <summary>
	/// Set only while the login coroutine is waiting on the connection.
	/// </summary>
	private bool isCheckingLogin;
}
