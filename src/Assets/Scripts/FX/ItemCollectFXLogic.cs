/*
 * Flies a collected item's effect from a start point to an inventory destination, optionally first
 * playing a "new item" starburst with a sliding message. StartFX is the entry point. While a run
 * is active (inUse), StartFX queues itself through waitUntilFree instead of overlapping. It starts
 * either PlayNewItemAnim, which itself starts FlyToInventory after its starburst phases, or
 * FlyToInventory directly. FlyToInventory notifies the listener with itemIndex, clears inUse and
 * then hides the object unless a queued request has taken it.
 */
using UnityEngine;
using System.Collections;

public class ItemCollectFXLogic : MonoBehaviour {
	
	[HideInInspector] public Vector3 startPosition;
	[HideInInspector] public Vector3 endPosition;
	public UIItemHandler itemHandler;
	public int itemIndex;
	/// <summary>
	/// Base time unit for the flight and the message slide: a loop advancing by deltaTime / 0.2
	/// reaches 1 after 0.2 seconds.
	/// </summary>
	private float duration = 0.2f;
	public GameObject starburstPrefab;
	private GameObject starburstInstance;
	public GameObject destinationObject;
	private Transform thisTransform;
	public tk2dSprite sprite;
	public GameObject listener;
	private float startTime;
	private Vector3 starburstScale = new Vector3(0.75f, 0.75f, 0.75f);
	public GameObject newItemMessage;
	public UISprite newItemSprite;
	public UILabel newItemLabel;

	private UIRoot uiRoot;
	private float adjustment;

	/// <summary>
	/// True from StartFX until FlyToInventory finishes, because every run shares this one
	/// transform.
	/// </summary>
	bool inUse = false;
	public bool isPlayingNewItemAnim = false;

	// Use this for initialization
	void Start () {
	}
	
	void Awake() {
		thisTransform = transform;
	}
	
	/// <summary>
	/// Polls once per frame; StartFX re-checks inUse, so if another queued request grabbed the
	/// effect first, this request queues again.
	/// </summary>
	IEnumerator waitUntilFree(Vector3 startPos, bool newItemAnim, bool destinationInScreenSpace) {
		while(inUse) yield return null;
		StartFX(startPos, newItemAnim, destinationInScreenSpace);
	}
	
	public void StartFX(Vector3 startPos, bool newItemAnim = false, bool destinationInScreenSpace = true) {
		if(inUse) {
			StartCoroutine(waitUntilFree(startPos, newItemAnim, destinationInScreenSpace));
			return;
		}
		
		inUse = true;
		
		// The z value is forced to -20 whatever the caller passed.
		startPosition = new Vector3(startPos.x, startPos.y, -20);
		
		if(destinationObject == null) {
			Debug.Log("ItemCollectFX: DestinationObject is null");
		}
		
		uiRoot = GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRoot>();
		// Converts screen pixels to UIRoot units, e.g. manualHeight 640 on a 1280-pixel screen
		// gives 0.5.
		adjustment = (float)uiRoot.manualHeight / (float)Screen.height;
		
		if(newItemAnim) {
			// The starburst is created once, parented here so its local scale and position follow
			// this effect, and then reused.
			if(starburstInstance == null) {
				starburstInstance = Instantiate(starburstPrefab) as GameObject;
				starburstInstance.transform.parent = transform;
			}
			else {
				starburstInstance.SetActive(true);
			}
			
			// Starts at zero scale so the later phase can grow it in.
			starburstInstance.transform.localScale = Vector3.zero;
			starburstInstance.transform.localPosition = new Vector3(0, 0, 0.2f);
		}
		else {
		 	// Hides a starburst left active by an earlier new-item run.
		 	if(starburstInstance != null) {
				if(starburstInstance.activeSelf) {
					starburstInstance.SetActive(false);
				}
			}
		}
		
		thisTransform.localPosition = startPosition;
		startTime = Time.time;
		
		if(newItemAnim) {
			StartCoroutine("PlayNewItemAnim", destinationInScreenSpace);
		}
		else {
			StartCoroutine("FlyToInventory", destinationInScreenSpace);
		}
	}
	
	IEnumerator PlayNewItemAnim(bool useScreenSpace) {
		// Waits while the public flag is set, so new-item sequences never overlap.
		while(isPlayingNewItemAnim) {
			yield return null;
		}
		
		isPlayingNewItemAnim = true;
		
		float t = 0f;
		SmoothMoves.BoneAnimation boneAnim = starburstInstance.GetComponent<SmoothMoves.BoneAnimation>();
		Vector3 newItemMessageStartPos = new Vector3(-460, -155, -20);
		Vector3 newItemMessageMidPos = new Vector3(-310, -155, -20);
		Vector3 newItemMessageEndPos = new Vector3(-100, -155, -20);
		
		newItemMessage.SetActive(true);
		// Looks up the children named "Sprite" and "Label", replacing whatever was assigned to
		// these fields.
		newItemSprite = newItemMessage.transform.Find("Sprite").GetComponent<UISprite>();
		newItemLabel = newItemMessage.transform.Find("Label").GetComponent<UILabel>();
		newItemLabel.alpha = 0f;
		newItemSprite.enabled = true;
		newItemLabel.enabled = true;
		
		// Takes 0.3 s (t reaches 1.5). Lerp clamps t, so the scale reaches 1.5x at t = 1, and the
		// message, driven by t - 0.5, stays put until t = 0.5 and arrives at t = 1.5.
		while(t < 1.5f) {
			t += Time.deltaTime / duration;
			thisTransform.localPosition = new Vector3(-260 * adjustment, 0, -20);
			thisTransform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 1.5f, t);
			newItemMessage.transform.localPosition = Vector3.Lerp(newItemMessageStartPos, newItemMessageMidPos, t - 0.5f);
			newItemSprite.alpha = Mathf.Lerp(0f, 1f, t - 0.5f);
			yield return null;
		}
			
		t = 0f;
		
		// Over 0.2 s the starburst grows to 0.75 and fades in together with the label.
		while(t < 1f) {
			yield return null;
			t += Time.deltaTime / 0.2f;
			starburstInstance.transform.localScale = Vector3.Lerp(Vector3.zero, starburstScale, t);
			boneAnim.SetMeshColor(Color.Lerp(new Color(1f, 1f, 1f, 0f), Color.white, t));
			newItemLabel.alpha = Mathf.Lerp(0f, 1f, t);
		}
		
		t = 0f;
		// Holds the full display for about one second.
		while(t < 1f) {
			yield return null;
			t += Time.deltaTime;
		}
		
		t = 0f;
		
		// Over 0.2 s the starburst grows to full size and fades out along with the label.
		while(t < 1f) {
			yield return null;
			t += Time.deltaTime / 0.2f;
			starburstInstance.transform.localScale = Vector3.Lerp(starburstScale, Vector3.one, t);			
			newItemLabel.alpha = Mathf.Lerp(1f, 0f, t);
			boneAnim.SetMeshColor(Color.Lerp(new Color(1f, 1f, 1f, 0f), Color.white, 1f - t));
		}
		
		newItemLabel.alpha = 0f;
		// The flight starts from where the icon was held, not from the original start point.
		startPosition = new Vector3(-260 * adjustment, 0, -20);
		starburstInstance.SetActive(false);
		
		t = 0f;
		// The flight runs alongside the message sliding out, which takes 0.1 s because the loop
		// stops at t = 0.5.
		StartCoroutine("FlyToInventory", useScreenSpace);
		
		while(t < 0.5f) {
			yield return null;
			t += Time.deltaTime / duration;
			newItemMessage.transform.localPosition = Vector3.Lerp(newItemMessageMidPos, newItemMessageEndPos, t);
			newItemSprite.alpha = Mathf.Lerp(1f, 0f, t);
		}
		
		newItemSprite.alpha = 0f;
		newItemSprite.enabled = false;
		newItemLabel.enabled = false;
		
		isPlayingNewItemAnim = false;
	}
	
	IEnumerator FlyToInventory(bool useScreenSpace = true) {
		// Waits one frame before reading the destination and hero positions.
		yield return null;
		
		Transform heroTransform = GameObject.FindGameObjectWithTag("Hero").transform;

		if(useScreenSpace) {
			// Dividing by the UIRoot's x scale turns the world position into the root's unscaled
			// units.
			endPosition = destinationObject.transform.position / GameObject.FindGameObjectWithTag("UIRoot").transform.localScale.x;
		}
		else {
			// Places the destination relative to the hero with fixed offsets of 100 and 200,
			// scales it to UI units, and keeps the destination's z.
			endPosition = new Vector3((destinationObject.transform.position.x - heroTransform.position.x - 100) * adjustment, (destinationObject.transform.position.y - heroTransform.position.y - 200) * adjustment, destinationObject.transform.position.z);
		}
		
		float t = 0f;
		
		while(t < 1f) {
			yield return null;
			t += Time.deltaTime / duration;
			// Lerp clamps t, so the last frame lands exactly on endPosition.
			thisTransform.localPosition = Vector3.Lerp(startPosition, endPosition, t);
		}
		
		// A negative itemIndex suppresses the notification, and DontRequireReceiver avoids an
		// error when the listener has no handler.
		if(listener != null && itemIndex >= 0 ) {
			listener.SendMessage("OnFXFinished", itemIndex, SendMessageOptions.DontRequireReceiver);
		}
		
		inUse = false;
		yield return null;
		
		// A collect queued meanwhile (waitUntilFree) has started again: deactivating would stop it
		if(!inUse) thisTransform.gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
