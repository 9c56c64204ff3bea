/*
 * Moves a particle effect 1000 units down from the destination object's position over duration
 * seconds. It then stops emitting and waits for the remaining particles to die before resetting,
 * hiding itself and notifying the listener.
 */
using UnityEngine;

public class ScrapLossFXLogic : MonoBehaviour {
	
	[HideInInspector] public Vector3 startPosition;
	[HideInInspector] public Vector3 endPosition;
	public float duration;
	private float t;
	private float emissionRate;
	
	public ParticleSystem particleSystem;
	public GameObject destinationObject;
	public GameObject listener;
	private float startTime;

	private Transform thisTransform;
	
	// Use this for initialization
	void Start () {
		// Start runs only once per object, so only the first activation calls StartFX
		// automatically.
		emissionRate = 75;
		StartFX(transform.localPosition);
		t = 0;
	}
	
	void Awake() {
		thisTransform = transform;
	}
	
	public void StartFX(Vector3 startPos) {
		particleSystem.Clear();
		
		// Dividing by the UIRoot's x scale converts the world position into the root's units.
		startPosition = destinationObject.transform.position / GameObject.FindGameObjectWithTag("UIRoot").transform.localScale.x;
		thisTransform.localPosition = startPosition;
		startTime = Time.time;
	}
	
	// Update is called once per frame
	void Update () {
		if(t < 1) {
			t += Time.deltaTime / duration;
			endPosition = new Vector3(startPosition.x, startPosition.y - 1000, startPosition.z);
			thisTransform.localPosition = Vector3.Lerp(startPosition, endPosition, t);
		}
		else {
			// Emission is zeroed but the object stays active until particleCount reaches 0, and
			// the rate of 75 is restored for the next use.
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
