/*
 * Fires the sfxName audio event on this object each time it becomes enabled.
 */
using UnityEngine;
using SimpleJSON;

public class WWiseSFX : MonoBehaviour {

    public string sfxName;

    private void OnEnable()
    {
        AudioManager.TriggerEvent(sfxName, this.gameObject);
    }
}
