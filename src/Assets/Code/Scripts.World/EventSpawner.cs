/*
 * Attaches one event, drawn at random from a configured list, to a placeable when the scene
 * starts, and hands that event to the scene's event handler when the hero interacts with it. Any
 * other interactor, or an empty list, instead releases the turn lock and advances the turn.
 * OnEventStateChange shrinks the object to nothing over a quarter second and then destroys it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Shattered Planet/Placeables/Event Spawner")]
[RequireComponent(typeof(PlaceableObjectInstance))]

public class EventSpawner : MonoBehaviour {
    [HideInInspector]
    public EventData attachedEvent;
    public List<EventData> eventList;
    private EventHandler eventHandler = null;

    void Start() {
        if (eventHandler == null) {
            eventHandler = GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().EventHandler;
        }
        OnGenerated();
    }

    /// <summary>
    /// Random.Range with integer bounds excludes the upper one, so any index from 0 to Count-1 can
    /// be drawn. An empty list leaves attachedEvent as it was.
    /// </summary>
    public void AttachEvent() {
        if (eventList.Count > 0)
            attachedEvent = eventList[Random.Range(0, eventList.Count)];
    }

    public void OnGenerated() {
        AttachEvent(); 
    }

    public void OnInteract(GameObject interactor) {
        if (interactor.tag == "Hero" && eventList.Count > 0) {
            eventHandler.StartEvent(attachedEvent);
            eventHandler.eventObject = this.gameObject;
        } else {
            GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().TurnHandler.lockTurn = false;
            GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().TurnHandler.AdvanceTurn();
        }
    }
    
    public void OnEventStateChange() {
        StartCoroutine("Disappear");
    }

    IEnumerator Disappear() {

        float t = 0.0f;
        float duration = 0.25f;
        while(t < duration) {
            yield return null;
            t += Time.deltaTime;
            float scale = 1.0f - (t / duration);
            transform.localScale = new Vector3(scale, scale, scale);
        }
        Object.Destroy(this.gameObject);
    }

}
