/*
 * Toggles a mini info panel, flipping an icon upside down and playing a different audio event when
 * the panel opens or closes. SlidePanel and the level-up methods reuse OnClick through
 * SendMessage, so the icon flip stays in step with the panel state. Level-up disables the collider
 * and plays a glow tween forward; finishing re-enables input and plays it back.
 */
using UnityEngine;

public class StatPanelHandler : MonoBehaviour {
    public GameObject defaultIcon;
    public GameObject miniInfo;
    public GameObject bgGlowSprite;

    public void OnClick() {
        //flip the play button over the y axis
        defaultIcon.transform.localScale = new Vector3(defaultIcon.transform.localScale.x, defaultIcon.transform.localScale.y * -1, defaultIcon.transform.localScale.z);
        //activate the mini info panel
        miniInfo.SetActive(!miniInfo.activeSelf);

        if(miniInfo.activeSelf){
        	AudioManager.TriggerEvent("Play_UIStatMenuDown", null);}
		else{
			AudioManager.TriggerEvent("Play_UIStatMenuUp", null);}
    }

    /// <summary>
    /// Toggles only when the panel disagrees with the request: sliding up closes an open panel,
    /// sliding down opens a closed one, and the other cases do nothing.
    /// </summary>
    public void SlidePanel(bool slideUp) {
        if (miniInfo.activeSelf && slideUp) {
            Debug.Log("sliding up");
            SendMessage("OnClick");
        } else if (!miniInfo.activeSelf && !slideUp) {
            Debug.Log("sliding down");
            SendMessage("OnClick");
        }
    }

    public void OnLevelUp() {
        collider.enabled = false;
        if (miniInfo.activeSelf) {
            SendMessage("OnClick");
        }
        bgGlowSprite.GetComponent<TweenAlpha>().Play(true);
    }

    public void OnLevelUpFinish() {
        collider.enabled = true;
        bgGlowSprite.GetComponent<TweenAlpha>().Play(false);
        // OnLevelUp left the panel closed, so this toggle opens it again.
        SendMessage("OnClick");
    }
}
