/*
 * Runs the stat-training window, where each of three buttons spends the hero's Scrap on one more
 * point of strength or wits, or five more max health, and raises the hero level by one. A click
 * checks the price and the choiceMade latch, then starts a coroutine that deducts the cost and
 * sends effect messages. The coroutine waits until OnFXFinished clears fxIsPlaying, then applies
 * the stat, logs an analytics event and calls OnUpgradeFinished. That method saves, notifies the
 * hero, reopens the latch and reprices the buttons through UpdateCost, which ShowLevelUpWindow
 * also calls before opening. CloseLevelWindow hides the window and releases the turn lock, and
 * Update replays the attention tweens every few seconds.
 */
using System;
using UnityEngine;
using System.Collections;

public class LevelUpPanelHandler : MonoBehaviour
{
    public HeroInstance hero;
    public GameObject statUpgradeWindow;
    public GameObject statPanel;
    public GameObject fxHandler;
    public UILabel titleLabel;
    public UILabel strCostLabel;
    public UILabel witsCostLabel;
    public UILabel healthCostLabel;
    public UISprite strButtonSprite;
    public UISprite witsButtonSprite;
    public UISprite healthButtonSprite;
    public UISprite strScrapSprite;
    public UISprite witsScrapSprite;
    public UISprite healthScrapSprite;
    /// <summary>
    /// Prices currently shown on the three buttons, filled by UpdateCost from the hero's cost
    /// lists; the click guards and the coroutines both use these values.
    /// </summary>
    private int strCost;
    private int witsCost;
    private int healthCost;
    /// <summary>
    /// Seconds Update waits, once tweenIsPlaying is false, before it rewinds and replays both
    /// tweens.
    /// </summary>
    private float tweenDelay = 3f;
    private float closeDelay = 0.3f;
    public TurnHandler turnHandler;
    public TweenScale tweenScale;
    public TweenAlpha tweenAlpha;
    bool tweenIsPlaying = false;
    float tweenTimer = 0f;
    /// <summary>
    /// Set by an upgrade coroutine and cleared by OnFXFinished; the coroutine waits one frame at a
    /// time while it is true.
    /// </summary>
    bool fxIsPlaying = false;
    /// <summary>
    /// Latch that blocks a second purchase while an upgrade coroutine is still running;
    /// OnUpgradeFinished and ShowLevelUpWindow clear it.
    /// </summary>
    bool choiceMade = false;

    void OnEnable()
    {
        // Treating the tweens as playing on enable keeps Update from counting until OnStop reports
        // that they ended.
        tweenIsPlaying = true;
        choiceMade = false;
    }

    void OnStop()
    {
        tweenIsPlaying = false;
    }
    
    void Update()
    {
        // The timer only advances while no tween is playing, so the tweens replay tweenDelay
        // seconds after each one stops.
        if(!tweenIsPlaying)
        {
            tweenTimer += Time.deltaTime;
            if(tweenTimer > tweenDelay)
            {
                ResetTweens();

                tweenTimer = 0;
                tweenAlpha.Play(true);
                tweenScale.Play(true);
                tweenIsPlaying = true;
            }
        }
    }
    
    public void OnStrengthButtonClick()
    {
        // Checks the price from the last UpdateCost call; UpdateCost also disables the button
        // collider when the hero cannot afford it.
        if (!choiceMade && hero.Scrap >= strCost)
        {
            // The coroutine runs up to its first yield before this call returns, so Scrap is
            // already deducted by the time choiceMade is set.
            StartCoroutine("UpgradeStrength");
            choiceMade = true;
        }
    }
    
    public IEnumerator UpgradeStrength()
    {
        // Scrap is taken before the effects play, and the stat point is only granted after
        // OnFXFinished.
        hero.Scrap -= strCost;
        fxHandler.SendMessage("StrIncrease", SendMessageOptions.DontRequireReceiver);
        GameObject.FindGameObjectWithTag("FXHandler").SendMessage("ShowLevelUp", SendMessageOptions.DontRequireReceiver);

        fxIsPlaying = true;
        // Holds here, one frame per yield, until OnFXFinished sets fxIsPlaying back to false.
        while(fxIsPlaying) { yield return null; }

        // UpdateCost prices strength from _strength, so after this the next strength price comes
        // from the following entry of the hero's cost list.
        hero._strength++;
        hero.level++;

        // Build flurry event parameters.
        
        var parameters = new System.Collections.Generic.Dictionary<string, string>();
        parameters.Add("New Strength", hero.strength.ToString());
        parameters.Add("Scrap Spent", strCost.ToString());
        // Adds the spent cost back to report the balance the hero held before buying.
        parameters.Add ("Scrap before purchase", (hero.scrap + strCost).ToString());
        parameters.Add ("Wits", hero.wits.ToString());
        parameters.Add("MaxHealth", hero.MaxHealth.ToString());
        parameters.Add ("Hero Level", hero.level.ToString ());
        parameters.Add ("Last Distance Achieved", PlayerPrefs.GetInt ("LastDistanceAchieved").ToString());
        parameters.Add ("Highest Distance Achieved", PlayerPrefs.GetInt ("leaderboard_distance").ToString());
        parameters.Add ("GlobalVarsVersion", SceneLoader.version.ToString());
        FlurryReporter.LogEvent ("Training - Added Strength", parameters, false);
        OnUpgradeFinished();
    }
    
    public void OnWitsButtonClick()
    {
        if (!choiceMade && hero.Scrap >= witsCost)
        {
            StartCoroutine("UpgradeWits");
            choiceMade = true;
        }
    }
    
    public IEnumerator UpgradeWits()
    {

        hero.Scrap -= witsCost;
        fxHandler.SendMessage("WitsIncrease", SendMessageOptions.DontRequireReceiver);
        GameObject.FindGameObjectWithTag("FXHandler").SendMessage("ShowLevelUp", SendMessageOptions.DontRequireReceiver);

        fxIsPlaying = true;
        while( fxIsPlaying ) { yield return null; }

        hero._wits++;
        hero.level++;

        // Build flurry event parameters.
        
        var parameters = new System.Collections.Generic.Dictionary<string, string>();
        parameters.Add("New Wits", hero.wits.ToString());
        parameters.Add("Scrap Spent", witsCost.ToString());
        parameters.Add ("Scrap before purchase", (hero.scrap + witsCost).ToString());
        parameters.Add ("Strength", hero.strength.ToString());
        parameters.Add("MaxHealth", hero.MaxHealth.ToString());
        parameters.Add ("Hero Level", hero.level.ToString ());
        parameters.Add ("Last Distance Achieved", PlayerPrefs.GetInt ("LastDistanceAchieved").ToString());
        parameters.Add ("Highest Distance Achieved", PlayerPrefs.GetInt ("leaderboard_distance").ToString());
        parameters.Add ("GlobalVarsVersion", SceneLoader.version.ToString());
        FlurryReporter.LogEvent ("Training - Added Wits", parameters, false);
        OnUpgradeFinished();
    }
    
    public void OnHealthButtonClick()
    {
        if (!choiceMade && hero.Scrap >= healthCost)
        {
            StartCoroutine("UpgradeHealth");
            choiceMade = true;
        }
    }
    
    public IEnumerator UpgradeHealth()
    {

        hero.Scrap -= healthCost;
        fxHandler.SendMessage("HealthIncrease", SendMessageOptions.DontRequireReceiver);
        GameObject.FindGameObjectWithTag("FXHandler").SendMessage("ShowLevelUp", SendMessageOptions.DontRequireReceiver);

        fxIsPlaying = true;
        while( fxIsPlaying ) { yield return null; }

        // Each health upgrade adds exactly five, which UpdateCost relies on when it divides the
        // gain by five; health is also refilled to the new maximum.
        hero.maxHealth += 5;
        hero.Health = hero.maxHealth;
        hero.level++;

        // Build flurry event parameters.
        
        var parameters = new System.Collections.Generic.Dictionary<string, string>();
        parameters.Add("New Health", hero.MaxHealth.ToString());
        parameters.Add("Scrap Spent", healthCost.ToString());
        parameters.Add ("Scrap before purchase", (hero.scrap + healthCost).ToString());
        parameters.Add ("Strength", hero.strength.ToString());
        parameters.Add ("Wits", hero.wits.ToString());
        parameters.Add ("Hero Level", hero.level.ToString ());
        parameters.Add ("Last Distance Achieved", PlayerPrefs.GetInt ("LastDistanceAchieved").ToString());
        parameters.Add ("Highest Distance Achieved", PlayerPrefs.GetInt ("leaderboard_distance").ToString());
        parameters.Add ("GlobalVarsVersion", SceneLoader.version.ToString());
        FlurryReporter.LogEvent ("Training - Added Health", parameters, false);
        OnUpgradeFinished();
    }
    
    /// <summary>
    /// Common ending for all three upgrades: saves global data, lets the hero react to the change,
    /// reopens the latch and reprices the buttons, since the new stat and lower Scrap change both
    /// the price and affordability.
    /// </summary>
    private void OnUpgradeFinished()
    {
        GameObject.FindGameObjectWithTag ("SceneLoader").SendMessage ("SaveGlobalData", SendMessageOptions.DontRequireReceiver);
        hero.OnHeroChanged();
        choiceMade = false;

        UpdateCost();
    }
    
    /// <summary>
    /// Waits closeDelay seconds, then hides the window, hands input back to the stat panel and
    /// unlocks the turn.
    /// </summary>
    public IEnumerator CloseLevelWindow(float closeDelay)
    {
        yield return new WaitForSeconds(closeDelay);
        statUpgradeWindow.SetActive(false);
        statPanel.SendMessage("OnLevelUpFinish", SendMessageOptions.DontRequireReceiver);
        // Restores the collider that ShowLevelUpWindow disabled while the window was open.
        statPanel.collider.enabled = true;
        
        ResetTweens();
        tweenTimer = 0;
        
        turnHandler.lockTurn = false;
        GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>().isLevelingUp = false;
    }
    
    /// <summary>
    /// Rewinds both tweens and re-enables them so Play can run them again; either one may be
    /// unassigned, so each is checked first.
    /// </summary>
    void ResetTweens()
    {
        if(tweenAlpha)
        {
            tweenAlpha.Reset();
            tweenAlpha.enabled = true;
        }
        if(tweenScale)
        {
            tweenScale.Reset();
            tweenScale.enabled = true;
        }
    }
    
    public void ShowLevelUpWindow()
    {
        Debug.Log("Update stat cost");
        // Prices are refreshed before the window appears so the labels and the dimmed buttons
        // match the current Scrap.
        UpdateCost();
        Debug.Log("Showing Level up");
        choiceMade = false;
        statUpgradeWindow.SetActive(true);
        statPanel.SendMessage ("OnLevelUp", SendMessageOptions.DontRequireReceiver);
        // The stat panel's collider stays off while the window is open and is turned back on in
        // CloseLevelWindow.
        statPanel.collider.enabled = false;

        if(TutorialManagerLogic.instance != null)
        {
            TutorialManagerLogic.ShowTutorialMessage("HUBLevel_TrainingWindow");
        }
    }
    
    void UpdateCost()
    {
        if(hero != null)
        {
            // Index into the cost list is the points gained over base plus one; for example
            // _strength 12 with _baseStrength 10 gives index 3.
            int baseLevel = hero._strength - hero._baseStrength + 1;
            // Any index past the end uses the last entry, so with three prices index 3 falls back
            // to strCost[2]; the list must have at least one entry.
            strCost = (baseLevel >= 0 && baseLevel < hero.strCost.Count) ? hero.strCost[baseLevel] : hero.strCost[hero.strCost.Count-1];
            if(hero.Scrap < strCost)
            {
                // An unaffordable button has its parent collider turned off and is drawn at 30%
                // alpha, so it cannot be clicked.
                strCostLabel.transform.parent.collider.enabled = false;
                strCostLabel.alpha = .3f;
                strButtonSprite.alpha = .3f;
                strScrapSprite.alpha = .3f;
            }
            else
            {
                strCostLabel.transform.parent.collider.enabled = true;
                strCostLabel.alpha = 1;
                strButtonSprite.alpha = 1;
                strScrapSprite.alpha = 1;
            }
            strCostLabel.text = strCost.ToString();

            baseLevel = hero._wits - hero._baseWits + 1;
            witsCost = (baseLevel >= 0 && baseLevel < hero.witsCost.Count) ? hero.witsCost[baseLevel] : hero.witsCost[hero.witsCost.Count-1];
            if(hero.Scrap < witsCost)
            {
                witsCostLabel.transform.parent.collider.enabled = false;
                witsCostLabel.alpha = .3f;
                witsButtonSprite.alpha = .3f;
                witsScrapSprite.alpha = .3f;
            }
            else
            {
                witsCostLabel.transform.parent.collider.enabled = true;
                witsCostLabel.alpha = 1;
                witsButtonSprite.alpha = 1;
                witsScrapSprite.alpha = 1;
            }
            witsCostLabel.text = witsCost.ToString();

            // Health upgrades come in steps of five, so MaxHealth 30 over base 20 gives 10 / 5 + 1
            // = index 3; integer division drops any remainder.
            baseLevel = (hero.MaxHealth - hero._baseMaxHealth) / 5 + 1;
            healthCost = (baseLevel >= 0 && baseLevel < hero.healthCost.Count) ? hero.healthCost[baseLevel] : hero.healthCost[hero.healthCost.Count-1];
            if(hero.Scrap < healthCost)
            {
                healthCostLabel.transform.parent.collider.enabled = false;
                healthCostLabel.alpha = .3f;
                healthButtonSprite.alpha = .3f;
                healthScrapSprite.alpha = .3f;
            }
            else
            {
                healthCostLabel.transform.parent.collider.enabled = true;
                healthCostLabel.alpha = 1;
                healthButtonSprite.alpha = 1;
                healthScrapSprite.alpha = 1;
            }
            healthCostLabel.text = healthCost.ToString();
        }
    }
    
    public void CloseWindow()
    {
        // Closes with no delay; the coroutine is started by name with 0 as its closeDelay
        // argument.
        StartCoroutine("CloseLevelWindow", 0);
    }
    
    public void OnFXFinished()
    {
        // Releases the upgrade coroutine waiting on fxIsPlaying and plays the stat-up sound.
        fxIsPlaying = false;
        AudioManager.TriggerEvent("Play_UIStatUp",gameObject);
    }
}
