/*
 * Fades a tk2dSprite's alpha from 0 to 1 over `duration` seconds. With pingPongOnce it then fades
 * back to 0 and destroys its object. With only playOnce it destroys the object after the fade-in.
 * With both flags off it repeats the fade-in forever. The timer restarts at 0 for each phase.
 */
using UnityEngine;

public class tk2DSpriteAlphaTween : MonoBehaviour {
	
	private tk2dSprite sprite;
	private float timer;
	public float duration = 1;
	public bool playOnce = true;
	public bool pingPongOnce = true;
	private bool playForward = true;
	
	// Use this for initialization
	void Start () {
		sprite = GetComponent<tk2dSprite>();
		sprite.MakePixelPerfect();
	}
	
	// Update is called once per frame
	void Update () {
		if(timer < duration) {
			timer += Time.deltaTime;
			
			if(playForward) {
				sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, timer / duration);
			}
			else {
				sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1.0f - (timer / duration) );
			}
		}
		else {
			timer = 0;
			
			if(pingPongOnce) {
				if(playForward) {
					// The first completed phase switches to fading out, and the second one
					// destroys the object.
					playForward = !playForward;
				}
				else {
					Destroy(gameObject);
				}
			}
			else if(playOnce) {
				Destroy(gameObject);
			}
		}
	}
}
