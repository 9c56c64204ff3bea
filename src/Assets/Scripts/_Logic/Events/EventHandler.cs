/*
 * Runs a two-option choice event as a state machine, driven by coroutines that poll State.
 * StartEvent stops the hero, locks turns and starts WaitForResponse. Once the state leaves
 * WaitingForResponse, Test either applies the results at once or rolls and waits for a test
 * acknowledgement. ApplyResults sets Success or Failure, applies the option's effects and waits
 * for a result acknowledgement. Then the turn is unlocked, NoEvent is set, the choice is logged to
 * analytics, and the companion panel may be shown. Every assignment to State notifies uiListeners,
 * so other code moves the flow on by changing State.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Shattered Planet/Events/Event Handler")]
public class EventHandler : MonoBehaviour {

    public TurnHandler turnHandler;
    public EventState state;
    public int fateModifier;
    public int heroTestValue;
    public bool passedTest;
    public EventData currentEvent;
    public EventOption option1;
    public EventOption option2;
    public EventOption selectedOption;
    public HeroInstance hero;
    public GameObject eventObject;

    /// <summary>
    /// Each listener gets OnEventStateChange on every State assignment, even when the value is
    /// unchanged. Awake replaces the list, so listeners must register after it.
    /// </summary>
    public List<GameObject> uiListeners; // Objects that respond to changes in event state

    public EventState State
    {
        get
        {
            return state;
        }
        set
        {
            // Only the property notifies listeners; writing the state field directly skips the
            // notification.
            state = value;
            OnStateChange();
        }
    }
    void Awake()
    {
        uiListeners = new List<GameObject>();
    }

    void OnStateChange() 
    {
        foreach (GameObject listener in uiListeners) 
        {
            listener.SendMessage("OnEventStateChange", SendMessageOptions.DontRequireReceiver);
        }

        // eventObject is told only about the return to NoEvent, then cleared, so a later event has
        // none unless it is set again.
        if (eventObject != null && state == EventState.NoEvent)
        {
            eventObject.SendMessage("OnEventStateChange", SendMessageOptions.DontRequireReceiver);
            eventObject = null;
        }
    }

    public void StartEvent(EventData eventData) 
    {
        hero.heroMover.Stop();
        turnHandler.lockTurn = true;
        currentEvent = eventData; 
        // An event needs at least two options; indexes beyond 1 are ignored.
        option1 = eventData.options[0];
        option2 = eventData.options[1];
        State = EventState.Question;
        // This cancels any wait coroutine left over from an earlier event. StartCoroutine runs
        // WaitForResponse up to its first yield, so listeners see Question and then
        // WaitingForResponse within this call.
        StopAllCoroutines();
        StartCoroutine("WaitForResponse");
    }

    IEnumerator WaitForResponse() 
    {
        State = EventState.WaitingForResponse;
        // Any change of state ends the wait, SetResponse's GotAcknowledgement among them.
        while (state == EventState.WaitingForResponse) 
        {
            yield return null;
        }
        Test();
    }

    public void SetResponse(EventOption option) {
        selectedOption = option;
        State = EventState.GotAcknowledgement;
    }

    /// <summary>
    /// Tests if the player's stat modifier is higher than the event option's stat check value.
    /// </summary>
    void Test() 
    {
        passedTest = false;
        // Options with no stat check pass without a roll and skip the Testing and
        // test-acknowledgement states.
        if (selectedOption.statCheckType == EventOptionCheckStat.None) {
            passedTest = true;
            ApplyResults();
        } else {
            // The int Random.Range excludes its max, so fate 3 rolls 0–2. With a roll of 2 and
            // TotalStrength 5, the value is 7, which passes against a statCheckValue of 6 but
            // fails against 7, since the check is strictly greater.
            fateModifier = Random.Range(0, hero.fate);
            heroTestValue = fateModifier;
            switch(selectedOption.statCheckType) {
                case EventOptionCheckStat.Strength : 
                    heroTestValue += hero.TotalStrength;
                    break;
                case EventOptionCheckStat.Wits :
                    heroTestValue += hero.TotalWits;
                    break;
                case EventOptionCheckStat.Fate :
                    heroTestValue += hero.TotalFate;
                    break;
            }
            State = EventState.Testing;
            if (heroTestValue > selectedOption.statCheckValue) {
                passedTest = true;
            }
        
            StartCoroutine("WaitForTestAcknowledgement");
        }
    }

    IEnumerator WaitForTestAcknowledgement() 
    {
        State = EventState.WaitingForTestAcknowledgement;
        while (state == EventState.WaitingForTestAcknowledgement) 
        {
            yield return null;
        }
        ApplyResults();
    }

    void ApplyResults() 
    {
        if (passedTest) {
            State = EventState.Success;
            foreach (EventOptionEffect effect in selectedOption.successResultEffects)
            {
                // The exact type is compared, so only SpawnEnemyEffect itself takes this branch.
                // With an eventObject, the spawn happens around that object: its tile's placeable
                // reference is cleared, its skinned mesh is hidden and smoke is added. Without
                // one, the spawn happens around the hero. Null effects are skipped.
                if (effect != null && effect.GetType() == typeof(SpawnEnemyEffect)) {
                    if (eventObject != null) {
                        Debug.Log ("Spawning on "+eventObject.name);
                        eventObject.transform.parent.GetComponent<TileInstance>().placeableObjectInstance = null;
                        
                        if (eventObject.GetComponentInChildren<SkinnedMeshRenderer>() != null) {
                            eventObject.GetComponentInChildren<SkinnedMeshRenderer>().enabled = false;
                        }
                        effect.OnEffectApplied(eventObject);
                        InstantiateParticleEffect(eventObject);

                    }
                    else {
                        effect.OnEffectApplied(hero.gameObject);
                    }
                } 
                else if (effect != null) {
                    effect.OnEffectApplied(hero.gameObject);
                }
            }
            if (selectedOption.successAchvCode != string.Empty) {
                Singletone<GooglePlayManager>.instance.reportAchievementById(selectedOption.andSuccessAchvCode);
            }
        } else {
            State = EventState.Failure;
            foreach (EventOptionEffect effect in selectedOption.failureResultEffects)
            {
                if (effect != null && effect.GetType() == typeof(SpawnEnemyEffect)) {
                Debug.Log ("NO EFFECT"); 
                    if (eventObject != null) {
                        Debug.Log ("Spawning on "+eventObject.name);
                        eventObject.transform.parent.GetComponent<TileInstance>().placeableObjectInstance = null;
                        // The failure path also hides eventObject's own renderer before spawning.
                        eventObject.renderer.enabled = false;
                        

                        if (eventObject.GetComponentInChildren<SkinnedMeshRenderer>() != null) {
                            eventObject.GetComponentInChildren<SkinnedMeshRenderer>().enabled = false;
                        }
                        effect.OnEffectApplied(eventObject);

                        InstantiateParticleEffect(eventObject);
                        
                    }
                    else {
                        effect.OnEffectApplied(hero.gameObject);
                    }
                }
                else if (effect != null) {
                    effect.OnEffectApplied(hero.gameObject);
                }
            }
            if (selectedOption.failureAchvCode != string.Empty) {
                Singletone<GooglePlayManager>.instance.reportAchievementById(selectedOption.andFailureAchvCode);
            }
        }
        StartCoroutine("WaitForResultAcknowledgement");
    }

    IEnumerator WaitForResultAcknowledgement() 
    {
        State = EventState.WaitingForResultAcknowledgement;
        // The name is kept here because currentEvent is cleared before DiscoverEvent uses it.
        string evID = currentEvent.name;
        while (state == EventState.WaitingForResultAcknowledgement) 
        {
            yield return null;
        }
        // The turn is unlocked before NoEvent is set, so NoEvent listeners already see it
        // unlocked.
        turnHandler.lockTurn = false;
        State = EventState.NoEvent;

        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("Event refid", currentEvent.name);
        // This is a reference comparison against option1; any other selection is reported as B.
        parameters.Add("Choice A or B", selectedOption == option1 ? "A" : "B");
        parameters.Add("Success or Failure", passedTest ? "Success" : "Failure");

        parameters.Add("GlobalVarsVersion", SceneLoader.version.ToString());
        parameters.Add("HeroLevel", GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>().level.ToString());
        parameters.Add("LevelDepth", GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>().levelDepth.ToString());
        FlurryReporter.LogEvent("Choice event results collected", parameters, false);
        currentEvent = null;
        // The companion panel opens once for each companion-spawning effect in the list that was
        // applied, after the event has ended.
        if (passedTest) {
            foreach (EventOptionEffect effect in selectedOption.successResultEffects)
            {
                if (effect != null && effect.GetType() == typeof(SpawnEnemyEffect) && (effect as SpawnEnemyEffect).addAsCompanion) {
                    Debug.Log ("This is a companion!");
                    GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRootManager>().companionPanel.GetComponent<CompanionPanelHandler>().ShowWindow();
                }
            }
        } else {
            foreach (EventOptionEffect effect in selectedOption.failureResultEffects)
            {
                if (effect != null && effect.GetType() == typeof(SpawnEnemyEffect) && (effect as SpawnEnemyEffect).addAsCompanion) {  
                    Debug.Log ("This is a companion!");
                    GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRootManager>().companionPanel.GetComponent<CompanionPanelHandler>().ShowWindow();
                }
            }
        }
        // Clearing the selection means the next event starts without a leftover choice.
        selectedOption = null;
        DataLogManager.DiscoverEvent(evID);
    }

    public void InstantiateParticleEffect(GameObject eventObject){

        Debug.Log ("Instantiating particle");
        GameObject smokeParticle = Instantiate(Resources.Load("FX/SmokeParticle")) as GameObject;
        smokeParticle.transform.parent = eventObject.transform;
        // The smoke is parented to the event object and placed 10 units back on z from it.
        smokeParticle.transform.position = eventObject.transform.position + new Vector3(0, 0, -10);
    }
}
