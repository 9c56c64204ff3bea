/*
 * When the hero interacts, plays a sound and clears and stops the hero's movement. It then opens
 * the HUB Inventor Panel and hands it this loot table. With a tutorial manager present, it also
 * shows a tutorial message.
 */
using UnityEngine;

public class InventorSpawner : MonoBehaviour {

    public LootTable lootTable;

    public void OnInteract(GameObject interactor) {        
        if (interactor.tag == "Hero") {
             AudioManager.TriggerEvent("Play_ItemCompCrystal", AudioManager.instance.gameObject);
            GameObject.FindGameObjectWithTag("Hero").GetComponent<MovingObject>().ClearPath();
		    GameObject.FindGameObjectWithTag("Hero").GetComponent<MovingObject>().Stop();
            GameObject.Find("HUB Inventor Panel").SendMessage("ShowInventorWindow", SendMessageOptions.DontRequireReceiver);
            GameObject.Find("HUB Inventor Panel").SendMessage("SetupInventor", lootTable, SendMessageOptions.DontRequireReceiver);
            if (TutorialManagerLogic.instance != null) {
                                
                TutorialManagerLogic.ShowTutorialMessage("HUBLevel_ROSA");
            }
        }
    }
}
