/*
 * Shows a localized speech box positioned from the target's offset to the hero. The box grows in
 * vertically over fadeTime, stays for textTime seconds, then shrinks out. ShowText sets the key,
 * resets both timers and starts the grow. HideText or a click starts the shrink. Update drives the
 * tween and, once idle with the panel still enabled, keeps repositioning and counts toward
 * auto-hide. Start caches label, localize and panel, so ShowText needs Start to have run first.
 */
using UnityEngine;

public class DialogueHandler : MonoBehaviour {

    public Transform targetTransform;
    private Transform heroTransform;
    private Transform thisTransform;
    private UIRoot uiRoot;

    private UIPanel panel;
    private UILabel label;
    private UILocalize localize;
    private UISprite moreTextSprite;

    private bool isTweening;
    private float currentFadeTime;
    private float currentTextTime;
    private bool fadeIn = true;
    private float fadeTime = 0.1f;
    private float textTime = 3;

	// Use this for initialization
	void Start () {
        label = GetComponentInChildren<UILabel>();
        localize = label.GetComponent<UILocalize>();
        panel = GetComponent<UIPanel>();
	}

    void Awake()
    {
        thisTransform = transform;
    }

    public void UpdateTextboxScreenPos()
    {
        if (heroTransform == null)
        { heroTransform = GameObject.FindGameObjectWithTag("Hero").transform; }
        if (uiRoot == null)
        { uiRoot = GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRoot>(); }

        // Scales the target-to-hero difference by the UI root's manual height over screen pixel
        // height, e.g. 720 / 1080 ≈ 0.667.
        float heightAdjust = (float)uiRoot.manualHeight / (float)Screen.height;

        // The +200 lifts the box above the target, and z keeps the box's current depth.
        Vector3 offset = new Vector3((targetTransform.position.x - heroTransform.position.x) * heightAdjust, (targetTransform.position.y - heroTransform.position.y) * heightAdjust + 200, thisTransform.localPosition.z);

        if (offset != targetTransform.localPosition)
        {
            thisTransform.localPosition = offset;
        }
    }

    public void ShowText(string key)
    {
        AudioManager.TriggerEvent("Play_ZekCasual", AudioManager.instance.gameObject);
        UpdateTextboxScreenPos();
        localize.key = key;
        localize.Localize();
        currentFadeTime = 0;
        currentTextTime = 0;
        panel.enabled = true;
        fadeIn = true;
        isTweening = true;
    }

    public void HideText()
    {
        fadeIn = false;
        isTweening = true;
        // The shrink always starts from full height, so it lasts fadeTime (0.1 s) even if a grow
        // was only partway done.
        currentFadeTime = fadeTime;

    }

    void Update()
    {
        if (isTweening)
        {
            if (fadeIn)
                currentFadeTime += Time.deltaTime;
            else
                currentFadeTime -= Time.deltaTime;


            // Y scale is the elapsed fraction: 0.05 s into a 0.1 s fade gives half height.
            thisTransform.localScale = new Vector3(1, currentFadeTime / fadeTime, 1);

            if (fadeIn && currentFadeTime / fadeTime >= 1)
            {
                isTweening = false;
                thisTransform.localScale = Vector3.one;
            }
            else if (!fadeIn && currentFadeTime / fadeTime <= 0)
            {
                isTweening = false;
                // Leaves a 1% sliver instead of zero height and disables the panel to hide it.
                thisTransform.localScale = new Vector3(1, 0.01f, 1);
                panel.enabled = false;
            }
        }
        else if (panel.enabled)
        {
            // Idle but visible: keep following the target and auto-hide after textTime (3 s).
            UpdateTextboxScreenPos();
            currentTextTime += Time.deltaTime;
            if (currentTextTime > textTime)
            {
                currentTextTime = 0;
                HideText();
            }
        }
    }

    void OnTextboxClick()
    {
        HideText();
    }
}
