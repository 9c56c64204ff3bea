/*
 * Moves a particle effect in a straight line from a start point to a destination object over
 * `duration` seconds, adding a vertical sine wobble that shrinks to nothing on arrival. After
 * arrival it stops emitting and waits until no particles are left. It then resets itself,
 * deactivates and sends OnFXFinished to the optional listener. StartFX can be called again to
 * replay the effect from a new point.
 */
using UnityEngine;

public class ScrapFXLogic : MonoBehaviour {
	
	public Vector3 startPosition;
	public Vector3 endPosition;
	public float scale = 40;
	public float duration;
	/// <summary>
	/// Normalized progress from 0 to 1, advanced each frame by deltaTime / duration.
	/// </summary>
	private float t;
	private float emissionRate;
	
	public ParticleSystem particleSystem;
	public GameObject destinationObject;
	public bool originIsUI;
	public GameObject listener;
	private float startTime;

	private Transform thisTransform;
	
	// Use this for initialization
	void Start () {
		emissionRate = 35;
		StartFX(transform.localPosition);
		t = 0;
	}
	
	void Awake() {
		thisTransform = transform;
	}
	
	public void StartFX(Vector3 startPos) {
		particleSystem.Clear();
		
		startPosition = new Vector3(startPos.x, startPos.y, startPos.z);
		thisTransform.localPosition = startPosition;
		startTime = Time.time;
	}
	
	// Update is called once per frame
	void Update () {
		if(t < 1) {
			t += Time.deltaTime / duration;
			
			// The wobble amplitude is scale * (1 - t), so with scale 40 it swings up to ±40 at the
			// start, ±20 at t = 0.5 and 0 on arrival.
			Vector3 noise = new Vector3(0, Mathf.Sin((Time.time - startTime) * 15) * scale * (1f - t), 0);
			
			if(originIsUI) {
				endPosition = thisTransform.parent.InverseTransformPoint(destinationObject.transform.position);
			}
			else {
				// Divides by the UI root's x scale to bring the world position into the root's
				// local units.
				endPosition = destinationObject.transform.position / GameObject.FindGameObjectWithTag("UIRoot").transform.localScale.x;
			}
			// Keeps the start depth so only x and y are interpolated.
			endPosition.z = startPosition.z;
			thisTransform.localPosition = Vector3.Lerp(startPosition, endPosition, t) + noise;
		}
		else {
			// Emission stops first, and the reset waits for particleCount to reach 0, so trailing
			// particles can finish. Emission is then restored to 35 for the next run.
			particleSystem.emissionRate = 0;
			
			if(particleSystem.particleCount == 0) {
				t = 0;
				particleSystem.emissionRate = emissionRate;
				thisTransform.localPosition = startPosition;
				thisTransform.gameObject.SetActive(false);
				
				if(listener != null) {
					listener.SendMessage("OnFXFinished");
				}
			}
		}	
	}
}
