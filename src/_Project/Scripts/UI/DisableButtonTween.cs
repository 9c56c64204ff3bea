/*
 * Each time the object is enabled, blocks its button tween for one second. It then re-enables the
 * tween and picks tween group 3 after a research level-up, or 2 otherwise. EnableReset and
 * DisableReset toggle reset-on-play.
 */
using UnityEngine;
using System.Collections;

public class DisableButtonTween : MonoBehaviour {

    public UIButtonTween buttonTween;

	// Use this for initialization
	void Start () {
    }

    // Update is called once per frame
    void Update ()
    {
	}

    void OnEnable()
    {
        buttonTween.enabled = false;
        StartCoroutine(enableButton());
    }

    public void EnableReset()
    {
        buttonTween.resetOnPlay = true;
    }

    public void DisableReset()
    {
        buttonTween.resetOnPlay = false;
    }

    IEnumerator enableButton()
    {
        yield return new WaitForSeconds(1.0f);
        buttonTween.enabled = true;
        if (NewDataEntryBannerAnimation.justLeveledUpResearch)
        {
            buttonTween.tweenGroup = 3;
        }
        else
        {
            buttonTween.tweenGroup = 2;
        }
    }
}
