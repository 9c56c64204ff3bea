using UnityEngine;
using System.Collections;

// The level-end screen's script (on UI/LevelEndUI, shown by SceneLoader.FinishLevel): loads the scene the hero left the level for (SceneLoader.nextLevelName, set by HeroInstance.FinishLevel from the teleporter's levelToLoad).
public class LevelEndLoader : MonoBehaviour
{
	public float delay = 1f;

	IEnumerator Start()
	{
		string next = GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().nextLevelName;
		yield return new WaitForSeconds(delay);
		Application.LoadLevel(next);
	}
}
