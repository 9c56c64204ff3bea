/*
 * Drops a sprite from 600 units above a point near the hero down onto that point while fading it
 * in over 0.7 s. StartFX sets the positions, and Update animates each frame, then hides the object
 * and notifies the listener.
 */
using UnityEngine;

public class ItemUseFXLogic : MonoBehaviour {
	
	[HideInInspector] public Vector3 startPosition;
	[HideInInspector] public Vector3 endPosition;
	private float t;
	private float duration = 0.7f;
	public UIItemHandler itemHandler;
	public int itemIndex;
	public Vector3 destination;
	public tk2dSprite sprite;
	
	public GameObject listener;
	private float startTime;

	// Use this for initialization
	public void StartFX ( Vector3 location, Vector3 scale) {
		Transform heroTransform = GameObject.FindGameObjectWithTag("Hero").transform;
		UIRoot uiRoot = GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRoot>();
		float adjustment = (float)uiRoot.manualHeight / (float)Screen.height;
		float xOffset = 10;
		transform.localScale = scale;
		
		if(scale.x < 0)
			xOffset *= -1;
	
		// Maps the world location into UI units relative to the hero, then lifts it 220. The
		// 10-unit side offset flips when the scale is mirrored.
		destination = new Vector3((location.x - heroTransform.position.x) * adjustment + xOffset, (location.y - heroTransform.position.y) * adjustment + 220, transform.localPosition.z);
		startPosition = destination + new Vector3(0, 600, 0);
		sprite.color = Color.white;
		transform.localPosition = startPosition;
		startTime = Time.time;
		t = 0;
	}
	
	// Update is called once per frame
	void Update () {
		
		if(t < duration) {
			t += Time.deltaTime;
			endPosition = destination;
			transform.localPosition = Vector3.Lerp(startPosition, endPosition, t/duration);
			sprite.color = new Color(1, 1, 1, t/duration);
		}
		else {
			t = 0;
			gameObject.SetActive(false);
		
			if(listener != null) {
				// This call has no DontRequireReceiver, so a listener without OnFXFinished logs an
				// error.
				listener.SendMessage("OnFXFinished", itemIndex);
			}
		}	
	}
}
