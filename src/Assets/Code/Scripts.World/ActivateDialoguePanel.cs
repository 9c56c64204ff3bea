/*
 * An NPC that plays an idle sound on Start and removes itself when a tutorial manager exists and
 * the hub is unfinished. On interaction it shows a random line in the UI dialogue panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActivateDialoguePanel : MonoBehaviour {
    public DialogueHandler dialogueHandler;

    public List<string> lines = new List<string>(); 
 


    void Start() {       
        AudioManager.TriggerEvent("Play_ZekIdle", AudioManager.instance.gameObject);
        if (TutorialManagerLogic.instance != null) {
            if (TutorialManagerLogic.CheckForHUBFinished() == false) {
                Destroy(gameObject);
            }
        }

    }

    void OnInteract() {
        if (dialogueHandler == null) {
            Debug.Log("Finding Dialogue");
            dialogueHandler =  GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRootManager>().dialogPanel;             
        }    
        dialogueHandler.targetTransform = this.transform;
        // Integer Random.Range excludes its maximum, so with 3 lines the keys end in 0 to 2.
        dialogueHandler.ShowText("npc_inventor_line"+Random.Range(0,lines.Count));
       
        
    }
}
