/*
 * Forwards sound requests to AudioManager.TriggerEvent as named events played on this GameObject;
 * the attack sound uses its clip's name as the event name.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class SFXManager : MonoBehaviour {
    
    public AudioClip attack;
    
    public List<AudioClip> sfxList = new List<AudioClip>();

    public void PlayAttackSFX()
    {
        AudioManager.TriggerEvent(attack.name, this.gameObject);
    }

    public void PlaySFX(string sfxName)
    {
        AudioManager.TriggerEvent(sfxName, this.gameObject);
    }
}
