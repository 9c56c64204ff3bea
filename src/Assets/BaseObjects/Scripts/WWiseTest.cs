using UnityEngine;

public class WWiseTest : MonoBehaviour {

	// Use this for initialization
	private void Start ()
    {
        uint bankID;
        AKRESULT result = AkSoundEngine.LoadBank("ShatteredPlanet.bnk", AkSoundEngine.AK_DEFAULT_POOL_ID, out bankID);
        Debug.Log(result);
	}
	
	// Update is called once per frame
	private void Update () { }

    private void OnGUI()
    {
    }
}
