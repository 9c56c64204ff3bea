/*
 * Runs the credits screen. Start plays the credits music and the intro tween, rebuilds a few stats
 * from the saved global file and the data log into a temporary HeroInstance, and reports them with
 * the best distance and the global version as an analytics event. Update scrolls the panel until
 * it passes a fixed height. Escape reverses the tween and sets readyForTitle, and ShowTitleScreen
 * only loads a scene once that flag is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class CreditsScreenManager : MonoBehaviour {

	public TweenPosition posTween;
	public UIDraggablePanel dragPanel;
	bool readyForTitle = false;
	bool stopAutoScroll = false;
	
	// Use this for initialization
	void Start () {
		AudioManager.TriggerEvent("Play_MusicCredits", AudioManager.instance.gameObject);
		posTween.Play(true);

        // Read out end game stats
        HeroInstance heroInstance = new HeroInstance();
        Dictionary<string, string> endGameStats = new Dictionary<string, string>();

        // Load global
        string loadDataString = LoadFromFile (SceneLoader.globalDataFileName);
        string path = Application.persistentDataPath + "/" + SceneLoader.globalDataFileName;
        if (System.IO.File.Exists(path))
        {
            Dictionary<string, string> globalData = JSONHelper.ConvertStringToDict(loadDataString);

            if (globalData.ContainsKey("scrap"))
            {
                // Convert.ToInt32 throws if the stored value is not numeric.
                heroInstance.scrap = System.Convert.ToInt32(globalData["scrap"]);
            }

            if (globalData.ContainsKey("level"))
            {
                heroInstance.level = System.Convert.ToInt32(globalData["level"]);
            }
        }

        // Load data log
        path = Application.persistentDataPath + "/" + DataLogManager.SaveFileName;
        if (System.IO.File.Exists(path))
        {
            loadDataString = LoadFromFile(DataLogManager.SaveFileName);
            Dictionary<string, string> dataLog = JSONHelper.ConvertStringToDict(loadDataString);

            if (dataLog.ContainsKey("crystal"))
            {
                heroInstance.crystal = System.Convert.ToInt32(dataLog["crystal"]);
            }
        }

        endGameStats.Add("Scrap", heroInstance.scrap.ToString());
        endGameStats.Add("Crystals", heroInstance.Crystal.ToString());
        endGameStats.Add("Hero Level", heroInstance.level.ToString());
        // PlayerPrefs.GetInt returns 0 when the key is absent.
        endGameStats.Add("Highest Distance Achieved", PlayerPrefs.GetInt("leaderboard_distance").ToString());
        endGameStats.Add("GlobalVarsVersion", SceneLoader.version.ToString());

        FlurryReporter.LogEvent("Credits Viewed", endGameStats, false);
	}
	
	// Update is called once per frame
	void Update () {
		if(!stopAutoScroll)
		{
			// At 60 frames per second this is about 1.67 units per frame.
			float shiftDist = 100f * Time.deltaTime; //100 units per second
			dragPanel.MoveRelative(new Vector3(0f, shiftDist, 0f));

			if(dragPanel.gameObject.transform.localPosition.y > 2444)
			{
				StopAutoScroll();
			}
		}
	}

	void LateUpdate()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			BackButton();
		}

	}

	void StopAutoScroll()
	{
		stopAutoScroll = true;

	}
	
	void BackButton()
	{
		posTween.Play(false);
		readyForTitle = true;
		AudioManager.TriggerEvent("Stop_MusicCredits", AudioManager.instance.gameObject);
	}
	
	void ShowTitleScreen()
	{
		// A zero or absent JustFinishedGame flag returns to the title screen; any other value goes
		// to the hub.
		if(PlayerPrefs.GetInt("JustFinishedGame") == 0)
		{
			if(readyForTitle)
			{
				Application.LoadLevel("titlescreen");
			}
		}
		else
		{
			if(readyForTitle)
			{
				Application.LoadLevel("hubscene");
			}
		}
	}

	public string LoadFromFile(string path)
	{
		return LoadFromFile(path, true);
	}

	/// <summary>
	/// Reads the whole file under persistentDataPath and decrypts it with StringCipher unless
	/// encrypted is false; returns null when the file does not exist.
	/// </summary>
	public string LoadFromFile(string path, bool encrypted)
	{
		string persistentDataPath = Application.persistentDataPath + "/" + path;

        Debug.Log(persistentDataPath);

		if(System.IO.File.Exists(persistentDataPath))
		{
			System.IO.StreamReader sr = new System.IO.StreamReader(persistentDataPath);
			string loadString = sr.ReadToEnd();
			sr.Close();
			if(encrypted)
			{
				return StringCipher.Decrypt(loadString, "<secret-phrase>");
			}
			else
			{
                Debug.Log("Unencrypted string loaded");
				return loadString;
			}
		}
		
		return null;
	}
}
