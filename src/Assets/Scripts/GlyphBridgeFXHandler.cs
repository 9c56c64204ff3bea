/*
 * On start, it takes the child named "Ground" and makes its sprite fully transparent. It then
 * places that child on the tile one step beside this object's tile, on the axis across direction.
 * Start calls PlaySlideAnim, which launches the SlideToCenter coroutine. For about half a second
 * the coroutine moves the child back to this object's origin while fading it in. It holds the turn
 * handler's lockTurn for that time.
 */
using UnityEngine;
using System.Collections;

public class GlyphBridgeFXHandler : MonoBehaviour {

	public MapCoordinate direction;
	public GameObject target;
	tk2dSprite sprite;

	public bool isRevealed;
	public bool slideFromRight = true;
	// Use this for initialization
	void Start () {
		target = transform.Find("Ground").gameObject;
		sprite = target.GetComponent<tk2dSprite>();
		PlaySlideAnim();
	}

	void PlaySlideAnim() {
		isRevealed = true;
		// Alpha starts at zero so the fade in SlideToCenter begins from invisible.
		sprite.color = new Color(1f,1f,1f,0f);
		MapRenderer map = GameObject.FindGameObjectWithTag("Map").GetComponent<MapRenderer>();
		MapCoordinate currentPosition = GetComponent<TileInstance>().coordinates;
		MapCoordinate slidePos = new MapCoordinate(0,0);
		// The offset lies on the axis across direction: direction (1,0) gives (0,-1), or (0,1)
		// when slideFromRight is false. Horizontal directions also mirror the object on x.
		if (direction.x > 0) {
			slidePos = new MapCoordinate(0,-1);
			transform.localScale = new Vector3(-1,1,1);
		} else if (direction.x < 0) {
			slidePos = new MapCoordinate(0,1);
			transform.localScale = new Vector3(-1,1,1);
		} else if (direction.y > 0) {
			slidePos = new MapCoordinate(1,0);
		} else if (direction.y < 0) {
			slidePos = new MapCoordinate(-1,0);
		}
		if (!slideFromRight) {
			slidePos = new MapCoordinate(slidePos.x * -1, slidePos.y * -1);
		}
		target.transform.position = map.ConvertToRealPosition(currentPosition + slidePos);
		StartCoroutine("SlideToCenter");
	}

	IEnumerator SlideToCenter() {
		GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().TurnHandler.lockTurn = true;
		// The Lerp factor is elapsed seconds, so each frame covers a growing share of the
		// remaining distance, while alpha climbs as t/0.5.
		for (float t = 0; t < 0.5f; t+= Time.deltaTime) {
			yield return null;
			target.transform.localPosition = Vector3.Lerp(target.transform.localPosition, Vector3.zero, t);
			sprite.color = new Color(1f, 1f, 1f, t / 0.5f);
		}
		// The loop can end short of its targets, so position and alpha are set to their final
		// values here.
		target.transform.localPosition = Vector3.zero;
		sprite.color = new Color(1f, 1f, 1f, 1f);
		GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().TurnHandler.lockTurn = false;
	}
}
