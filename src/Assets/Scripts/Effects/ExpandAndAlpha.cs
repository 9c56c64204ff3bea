/*
 * Grows the sprite from zero to size while fading it out over duration seconds, then destroys the
 * object. Halfway through, alpha is 0.5 and the scale is size/2, which is 2 for the default 4.
 */
using UnityEngine;

public class ExpandAndAlpha : MonoBehaviour {

    public float duration;
    private float startTime;
    private tk2dSprite sprite;
    public float size = 4;
	// Use this for initialization
	void Start () {
        startTime = Time.time;
        sprite = GetComponent<tk2dSprite>();
	}
	
	// Update is called once per frame
	void Update () {
        float t = Time.time - startTime;
        if (t > duration)
            Destroy(gameObject);
        else
        {
            float dur = t / duration;
            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1 - dur);
            transform.localScale = new Vector3(dur * size, dur * size, 1.0f);
        }
	}
}
