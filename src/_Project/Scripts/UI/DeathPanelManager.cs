/*
 * Builds the end-of-run screen and plays it out. SetupDeathPanel fills the record labels and picks
 * the reward layout by mission type. It then composes an obituary from the hero's statuses, ranked
 * by weight, and types it out letter by letter before granting the survival reward and saving.
 * When typing ends, or the background is clicked mid-typing, ObitFinished reveals the share,
 * record and continue controls. After SetupDeathPanel starts the glow, Update replays its tweens
 * on a delay once OnStop clears tweenIsPlaying, and sharing hands the obituary text to the
 * screenshot manager while blocking repeat clicks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DeathPanelManager : MonoBehaviour
{

    private HeroInstance hero;

    public UILabel obitLabel;
    public UISprite spotlight;
    public GameObject screenshotButton;
    public UISprite screenshotFlash;
    public GameObject continueButton;

    public GameObject recordParent;
    public UILabel distanceLabel;
    public UILabel cloneLevelLabel;
    public UILabel scrapLabel;
    public UILabel exploredLabel;

    public GameObject rewardPanel;
    public UILabel distanceRewardLabel;
    public UILabel rewardAmountLabel;

    private ScreenshotManager screenshotManager;

    public bool tweenIsPlaying = false;
    private TweenAlpha tweenAlpha;
    private TweenScale tweenScale;
    private float tweenTimer = 0f;
    public bool isSharing;
    private bool AnimatingText;

    /// <summary>
    /// Local positions for the continue button; SetupDeathPanel picks one by mission type.
    /// </summary>
    private Vector3 survivalPos = new Vector3(-170f, 70f, 0f);
    private Vector3 missionPos = new Vector3(-170f, 120f, 0f);

    /// <summary>
    /// Seconds Update waits after the glow tweens stop before replaying them.
    /// </summary>
    private float tweenDelay = 3f;

    public void Start()
    {
        // WaitForSeconds, used by the typing and screenshot coroutines, follows Time.timeScale, so
        // a zero scale would stall them.
        Time.timeScale = 1;
    }

    public void SetupDeathPanel()
    {
        MissionType missionType = GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().missionInfo.missionType;

        hero = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>();
        screenshotManager = GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().ScreenshotManager;


        tweenScale = transform.Find("BottomRightAnchor/RewardWindow/GlowParent").GetComponent<TweenScale>();
        tweenAlpha = transform.Find("BottomRightAnchor/RewardWindow/GlowParent/GlowSprite").GetComponent<TweenAlpha>();

        // Update starts its replay countdown only while this flag is false, so it stays off until
        // OnStop clears it.
        tweenIsPlaying = true;


        // Each record label shows its value and appends the localized new-record text only when
        // the matching high-score flag is set; the bracketed hex prefixes are label colour codes.
        distanceLabel.text = "[8FB2FF]" + (hero.levelDepth) + " " + (hero.distanceHighScore ? Localization.instance.Get("death_newrecord") : "");
        cloneLevelLabel.text = hero.level + " " + (hero.xpHighScore ? Localization.instance.Get("death_newrecord") : "");
        scrapLabel.text = "[FFBC70]" + hero.scrap + " " + (hero.scrapHighScore ? Localization.instance.Get("death_newrecord") : "");
        Debug.Log("Discovered tiles: " + hero.totalTiles);
        exploredLabel.text = "[8FB2FF]" + hero.totalTiles + "m²";

        distanceRewardLabel.text = Localization.instance.Get("death_distancereward").Replace("[distance]",hero.levelDepth.ToString());
        // Mission types other than these two leave the reward panel and button position unchanged.
        switch (missionType)
        {
            case MissionType.Survival:
                rewardAmountLabel.text = "[B5FFC5]" + hero.crystalReward + "[-]";
                continueButton.transform.localPosition = survivalPos;
                break;
            case MissionType.Mission:
                rewardPanel.SetActive(false);
                continueButton.transform.localPosition = missionPos;
                break;
        }

        string heroName = hero.heroName;

        // The localized template holds [adj1], [adj2], [heroName] and [phrase] placeholders, which
        // are filled below according to how many statuses the hero has.
        fullSentence = Localization.instance.Get("death_obituary");
        Debug.Log(fullSentence);

        // List.Remove drops only the first null entry, so the loop below still checks for null
        // instances and null status data.
        hero.statusList.Remove(null);

        List<Status> statusList = new List<Status>();

        // GET ALL STATUS DATAS FROM STATUS LIST
        foreach (StatusInstance ins in hero.statusList)
        {
            if (ins != null && ins.statusData != null)
            {
                statusList.Add(ins.statusData);
            }
        }

        // ORDER AND FORMAT LIST
        statusList = statusList.OrderByDescending(o => o.obitWeight).ToList();

        // This loop only logs each ranked status and changes nothing.
        foreach (Status s in statusList)
        {
            if (s == null)
            {
                Debug.Log("Status is null! This is impossible and should never happen!");
            }
            else
            {
                Debug.Log("Examining " + s.name);
            }

            if (s.statusName == null)
            {
                Debug.Log("Status name is null!");
            }

            if (s.obitPhrase == null)
            {
                Debug.Log("Obituary phrase is null!");
            }

            Debug.Log("NAME: " + s.statusName);
            Debug.Log("PHRASE: " + s.obitPhrase);
        }


        // The heaviest status supplies the phrase, read from the key name + "_phrase_" + gender
        // and lowercased; with no statuses it is empty.
        string phrase = statusList.Count > 0 ? Localization.instance.Get(statusList[0].name + "_phrase_" + hero.gender).ToLower() : string.Empty; 
        string adj1 = string.Empty;
        string adj2 = string.Empty;

        // Given weights 5, 3, 2 and 1, the weight-5 status gives the phrase, 3 gives adj1, 2 gives
        // adj2, and 1 is unused. Each adjective uses the _adj_ key when obitAdjective is non-empty
        // and the _name_ key otherwise.
        if(statusList.Count >= 3)
        {
            adj1 = statusList[1].obitAdjective == string.Empty ? Localization.instance.Get(statusList[1].name + "_name_" + hero.gender).ToLower() : Localization.instance.Get(statusList[1].name + "_adj_" + hero.gender).ToLower();
            adj2 = statusList[2].obitAdjective == string.Empty ? Localization.instance.Get(statusList[2].name + "_name_" + hero.gender).ToLower() : Localization.instance.Get(statusList[2].name + "_adj_" + hero.gender).ToLower();

            fullSentence = fullSentence.Replace("[adj1]", adj1);
            fullSentence = fullSentence.Replace("[adj2]", adj2);
            fullSentence = fullSentence.Replace("[heroName]", heroName);
            fullSentence = fullSentence.Replace("[phrase]", phrase);
		}
        else if (statusList.Count == 2)
        {
            adj1 = statusList[1].obitAdjective == string.Empty ? Localization.instance.Get(statusList[1].name + "_name_" + hero.gender).ToLower() : Localization.instance.Get(statusList[1].name + "_adj_" + hero.gender).ToLower();

            fullSentence = fullSentence.Replace("[adj1]", adj1);
            // The removal matches "[adj2], " including its comma and space, so the template must
            // use exactly that spacing.
            fullSentence = fullSentence.Replace("[adj2], ", string.Empty);
            fullSentence = fullSentence.Replace("[heroName]", heroName);
            fullSentence = fullSentence.Replace("[phrase]", phrase);
        }
        else
        {
            fullSentence = fullSentence.Replace("[adj1], ", string.Empty);
            fullSentence = fullSentence.Replace("[adj2], ", string.Empty);
            fullSentence = fullSentence.Replace("[heroName]", heroName);
            // With no statuses the phrase is empty, so ", [phrase]" is removed together with its
            // leading comma; with one status only the placeholder is replaced.
            fullSentence = fullSentence.Replace(phrase == string.Empty ? ", [phrase]" : "[phrase]", phrase);
        }

        Debug.Log(fullSentence);
        // The period goes on the stored sentence, so skipping via BackgroundClicked shows the same
        // text that typing would end on.
        fullSentence += ".";
        StartCoroutine(ShowTextSlowly(fullSentence, obitLabel));

        switch (missionType)
        {
            case MissionType.Survival:
                // The reward and last distance are set before the save calls below.
                hero.Crystal += hero.crystalReward;
                PlayerPrefs.SetInt("LastDistanceAchieved", hero.levelDepth);
                break;
            case MissionType.Mission:
                // The reward panel was already hidden above; these labels are hidden as well.
                distanceRewardLabel.gameObject.SetActive(false);
                rewardAmountLabel.gameObject.SetActive(false);
                break;
        }

        GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().SaveGlobalData();
        GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().SaveDataLog(DataLogManager.SaveFileName);
    }



    /// <summary>
    /// Time is counted only while the tweens are stopped; once it exceeds tweenDelay (3 s), both
    /// tweens are rewound and replayed and the timer restarts from zero.
    /// </summary>
    void Update()
    {
        if (!tweenIsPlaying)
        {
            tweenTimer += Time.deltaTime;

            if (tweenTimer > tweenDelay)
            {
                ResetTweens();
                tweenTimer = 0f;
                tweenAlpha.Play(true);
                tweenScale.Play(true);
                tweenIsPlaying = true;
            }
        }
    }
    /// <summary>
    /// Clearing the flag lets Update begin counting toward the next replay.
    /// </summary>
    void OnStop()
    {
        tweenIsPlaying = false;
    }

    /// <summary>
    /// Each tween present is rewound and re-enabled so Play starts it from the beginning.
    /// </summary>
    void ResetTweens()
    {
        if (tweenAlpha)
        {
            tweenAlpha.Reset();
            tweenAlpha.enabled = true;
        }
        if (tweenScale)
        {
            tweenScale.Reset();
            tweenScale.enabled = true;
        }
    }

    public void OnShareClick()
    {
        // The collider stays off until CaptureScreenshot finishes, and isSharing also rejects any
        // click that arrives meanwhile.
        if (!screenshotButton.collider.enabled)
        {
            Debug.Log("Collider is already disabled?");
        }
        screenshotButton.collider.enabled = false;
        if (!isSharing)
        {
            isSharing = true;
            Debug.Log("Screenshot button clicked");

            StartCoroutine("CaptureScreenshot");
        }
        else
        {
            Debug.Log("Already taking screenshot");
        }
    }

    public IEnumerator CaptureScreenshot()
    {
        TweenAlpha tween = screenshotFlash.GetComponent<TweenAlpha>();
        tween.Reset();
        tween.Play(true);

        // These flags and the obituary subtitle are handed to the screenshot manager, and the loop
        // below polls each frame until it clears takingScreenshot.
        screenshotManager.takeHiResShot = true;
        screenshotManager.takingScreenshot = true;
        screenshotManager.subtitle = obitLabel.text;

        yield return new WaitForSeconds(0.2f);
        while (screenshotManager.takingScreenshot)
        {
            yield return null;
        }

        // Sharing and the button are restored only after the capture completes.
        isSharing = false ;
        screenshotButton.collider.enabled = true;
    }



    public void EndLevel()
    {
        AudioManager.TriggerEvent("Stop_Death", this.gameObject);
        AudioManager.StopAmbientSound();
        AudioManager.StopExploreMusic();
        Debug.Log("Loading new level");
        Application.LoadLevel("hubloadscreen");
        // The time scale is set back to normal after the scene load is requested.
        Time.timeScale = 1f;
    }



    IEnumerator ShowTextSlowly(string aniMessage, UILabel messageLabel)
    {
        AnimatingText = true;
        // This counts the same value as aniMessage.Length.
        int lettersInText = 0;
        foreach (char letter in aniMessage)
        {
            lettersInText++;
        }

        // This is about 0.018 s per letter, but WaitForSeconds resumes no sooner than the next
        // frame, so low frame rates type more slowly.
        float timePerLetter = 1 / 55.5f;
        int letterIndex = 0;

        // The index runs from 0 up to the length inclusive, so "Hi." shows "", "H", "Hi" and then
        // "Hi.", ending on the full text.
        while (letterIndex <= lettersInText)
        {
            messageLabel.text = aniMessage.Substring(0, letterIndex);

            yield return new WaitForSeconds(timePerLetter);
            letterIndex++;
        }
        AnimatingText = false;
        ObitFinished();
    }

    string fullSentence = string.Empty;

    /// <summary>
    /// This acts only while typing is under way: it stops the coroutines, shows the whole sentence
    /// at once and reveals the controls just as finished typing would.
    /// </summary>
    void BackgroundClicked()
    {
        if (AnimatingText)
        {
            StopAllCoroutines();
            AnimatingText = false;
            obitLabel.text = fullSentence;
            ObitFinished();
        }
    }

    /// <summary>
    /// Reached either at the end of typing or when the background is clicked.
    /// </summary>
    void ObitFinished()
    {
        screenshotButton.gameObject.SetActive(true);
        recordParent.SetActive(true);

        continueButton.SetActive(true);
    }

}
