/*
 * When the hero interacts, plays the item cabinet sound and opens the HUB survival kit panel. It
 * halts the hero by clearing its path and stopping it, and shows a tutorial message only if a
 * tutorial manager exists.
 */
using UnityEngine;

public class SurvivalKitSpawner : MonoBehaviour {
	
	public void OnInteract(GameObject interactor) {
		if (interactor.tag == "Hero") {
			AudioManager.TriggerEvent("Play_ItemCabinet", AudioManager.instance.gameObject);
			GameObject.Find("HUB Survival Kit Panel").SendMessage("ShowWindow", SendMessageOptions.DontRequireReceiver);
			GameObject.FindGameObjectWithTag("Hero").GetComponent<MovingObject>().ClearPath();
			GameObject.FindGameObjectWithTag("Hero").GetComponent<MovingObject>().Stop();
			
			if (TutorialManagerLogic.instance != null)
			{
				TutorialManagerLogic.ShowTutorialMessage("HUBLevel_SurvivalKit");
			}
		}
	}
}
