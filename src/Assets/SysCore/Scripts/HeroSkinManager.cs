/*
 * Opens the clone UI when the hero interacts. If a tutorial manager exists, it first shows a
 * tutorial message and waits for the hero's turn lock to clear. It then plays a sound, sends
 * ActivateCloneUI to the scene loader and stops the hero's current path.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HeroSkinManager : MonoBehaviour 
{
	public List<GameObject> skins;
	private int index;
	private SceneLoader sceneLoader;
	
	private HeroAnimationManager heroAnim;
	
	void Start () 
	{
		heroAnim = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroAnimationManager>();
		// ShowCloneVats uses this cached reference, so Start must run before any interaction.
		sceneLoader = GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>();
	}
	
	private void OnInteract()
	{
		if(TutorialManagerLogic.instance != null)
		{
			TutorialManagerLogic.ShowTutorialMessage("HUBLevel_CloneVats");
			StartCoroutine(WaitForIncMessageFinished());
		}
		else
			ShowCloneVats();
	}
	
	private IEnumerator WaitForIncMessageFinished()
	{
		// Polls once per frame, looking the hero up by tag each time.
		while(GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>().turnHandler.lockTurn)
			yield return null;
		
		ShowCloneVats();
	}
	
	private void ShowCloneVats()
	{
		AudioManager.TriggerEvent("Play_ItemCompCrystal", AudioManager.instance.gameObject);
		sceneLoader.SendMessage("ActivateCloneUI", SendMessageOptions.DontRequireReceiver);
		GameObject.FindGameObjectWithTag("Hero").GetComponent<MovingObject>().ClearPath();
		GameObject.FindGameObjectWithTag("Hero").GetComponent<MovingObject>().Stop();
	}
}
