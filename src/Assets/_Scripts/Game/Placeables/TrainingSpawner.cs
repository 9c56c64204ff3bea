/*
 * Training object that removes itself at Start until the HUB tutorial is finished. When the hero
 * interacts, it stops the hero's movement and opens the level-up window.
 */
using UnityEngine;

public class TrainingSpawner : MonoBehaviour {
	
	void Start () {
		Debug.Log("AWAKE");
		if (!TutorialManagerLogic.CheckForHUBFinished()) {
			Destroy(gameObject);
		}
	}
	
	public void OnInteract(GameObject interactor) {
		if (interactor.tag == "Hero") {
			GameObject.FindGameObjectWithTag("Hero").GetComponent<MovingObject>().ClearPath();
			GameObject.FindGameObjectWithTag("Hero").GetComponent<MovingObject>().Stop();
			GameObject.Find("Level Up Panel").SendMessage("ShowLevelUpWindow", SendMessageOptions.DontRequireReceiver);
		}
	}

}
