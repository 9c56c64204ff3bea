using UnityEngine;

public class DisableWhenNotGekkoEvent : MonoBehaviour {

    // Use this for initialization
    void Start ()
    {
        if (SceneLoader.gekkoEventOn == "no")
        {
            gameObject.SetActive(false);
        }

    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
