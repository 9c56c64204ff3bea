/*
 * Shows a short floating text message near a world position, and spawns the blocked-path prefab at
 * a destination. ShowMessage turns the position's offset from the hero into UI units and sets up
 * the label's tweens. It then starts a coroutine that fades the text in, waits for the alpha
 * tween's finish callback to set fadingInComplete, and then fades it out while it rises. Start
 * must run first to find the hero, the UI root, the label and the label's tweens.
 */
using UnityEngine;

public class MessageHandler : MonoBehaviour
{
	private UIRoot uiRoot;
	private Transform heroTransform;

	private UILabel label;

	private TweenPosition tweenPos;
	private TweenAlpha tweenAlpha;
	private TweenScale tweenScale;
	
	public bool fadingInComplete = false;
	private float delay = .4f;
	private float fadeInDuration = .1f;
	private float fadeOutDuration = .5f;

	public GameObject PathBlockedPrefab;

	// Use this for initialization
	void Start()
	{
		heroTransform = GameObject.FindGameObjectWithTag ("Hero").transform;
		uiRoot = GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRoot>();
		Transform messageLabel = transform.Find("MessageLabel");
		label = messageLabel.GetComponent<UILabel> ();
		tweenPos = messageLabel.GetComponent<TweenPosition> ();
		tweenAlpha = messageLabel.GetComponent<TweenAlpha> ();
		tweenScale = messageLabel.GetComponent<TweenScale> ();
	}
	
	public void PathBlocked(Vector3 destination)
	{
		Instantiate (PathBlockedPrefab, destination, Quaternion.identity);
	}
	
	public void ShowMessage(string message, Vector3 location)
	{
		if(heroTransform == null)
		{
			heroTransform = GameObject.FindGameObjectWithTag ("Hero").transform;
		}
		// UIRoot manual height over screen height; for example, 720/1080 gives about 0.67, which
		// scales the hero-relative offset.
		float scaleFactor = (float)uiRoot.manualHeight/Screen.height;
		Vector3 messageLocation = new Vector3((location.x - heroTransform.position.x) * scaleFactor, 
		                                      (location.y - heroTransform.position.y) * scaleFactor,
		                                      transform.localPosition.z);

		label.text = message;
		// Disabling the tweens stops any running animation, so a new message starts again from its
		// own position.
		tweenPos.enabled = false;
		tweenPos.from = messageLocation;
		// The label rises 100 units during fade-out.
		tweenPos.to = tweenPos.from + new Vector3 (0, 100, 0);
		tweenAlpha.enabled = false;
		tweenScale.enabled = false;

		StartCoroutine("ShowMessageAnimation");
	}
	
	private System.Collections.IEnumerator ShowMessageAnimation()
	{
		fadingInComplete = false;
		FadeInText ();
		// Checks once per frame until OnFadeInComplete sets the flag.
		while(!fadingInComplete)
		{
			yield return null;
		}
		FadeOutText ();
	}

	public void FadeInText()
	{
		label.transform.localPosition = tweenPos.from;
		label.transform.localScale = tweenScale.from;
		label.color = new Color (1f, 1f, 1f, tweenAlpha.alpha);
		tweenAlpha.from = 0;
		tweenAlpha.to = 1;
		tweenAlpha.delay = 0;
		tweenAlpha.duration = fadeInDuration;
		// The alpha tween calls this method by name when it finishes, which ends the coroutine's
		// wait.
		tweenAlpha.callWhenFinished = "OnFadeInComplete";
		tweenAlpha.Reset ();
		tweenAlpha.Play (true);
		tweenScale.duration = fadeInDuration;
		tweenScale.Reset ();
		if(label.transform.localScale.x == 45)
			Debug.LogError("check");
		tweenScale.Play (true);
	}
	
	public void FadeOutText()
	{
		// Fade-out holds the text for 0.4 s, then moves and fades it over 0.5 s.
		tweenPos.delay = delay;
		tweenPos.duration = fadeOutDuration;
		tweenPos.Reset ();
		tweenAlpha.from = 1;
		tweenAlpha.to = 0;
		tweenAlpha.delay = delay;
		tweenAlpha.duration = fadeOutDuration;
		tweenAlpha.Reset ();
		tweenPos.Play (true);
		tweenAlpha.Play (true);
	}
	
	public void OnFadeInComplete()
	{
		fadingInComplete = true;
	}
}
