/*
 * Persists across a scene change to load a level asynchronously, sending players to the tutorial
 * until the FinishedTutorialMap preference is 1. It destroys itself once loading completes.
 */
using UnityEngine;
using System.Collections;

public class LevelLoader : MonoBehaviour
{
    public string levelName;

    // Use this for initialization
    void Start()
    {
        StartCoroutine("Load");
        // Without this, the scene switch would destroy the object and end the coroutine before its
        // cleanup.
        DontDestroyOnLoad(gameObject);
    }

    IEnumerator Load()
    {
        Debug.Log("Unloading unused assets");
        // GetInt returns 0 when the key is unset, so new players get the tutorial level.
        if (PlayerPrefs.GetInt("FinishedTutorialMap") != 1)
        {
            levelName = "tutoriallevel";
        }
        AsyncOperation async = Application.LoadLevelAsync(levelName);

        yield return async;

        Debug.Log("Loading complete");
        Destroy(gameObject);
    }
}
