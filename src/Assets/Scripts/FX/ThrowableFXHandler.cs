/*
 * Arcs this object from its position to a destination, spawns an impact prefab there, tells the
 * hero the animation finished and destroys itself. Callers must run StartAnimation with
 * StartCoroutine.
 */
using UnityEngine;
using System.Collections;

public class ThrowableFXHandler : MonoBehaviour {

	public IEnumerator StartAnimation(Vector3 destination) {
		Transform thisTransform = transform;
		Vector3 startPos = thisTransform.position;
		float height = 0;
		float jumpPower = 300;
		float verticalVelocity = jumpPower;
		float curTime = 0;
		float jumpTime = 0.2f;

		float distance = Vector3.Distance(startPos, destination) / 100f;

		// Flight time is 0.2 s per 100 units, e.g. 500 units gives 1 s. Vertical velocity falls
		// linearly from 300 to -300, so the height rises and then returns close to zero.
		while(curTime < jumpTime * distance) {
			curTime += Time.deltaTime;
			
			height += verticalVelocity * Time.deltaTime;
			verticalVelocity = Mathf.Lerp(jumpPower, -jumpPower, curTime / (jumpTime * distance));
			
			Vector3 basePos = Vector3.Lerp(startPos,destination,curTime / (jumpTime * distance));
			Vector3 resultantPos = basePos + Vector3.up * height;
			thisTransform.position = resultantPos;

			yield return null;
		}

		Instantiate(Resources.Load("FX/ThrowableImpact") as GameObject, destination, Quaternion.identity);

		HeroInstance hero = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>();
		hero.SendMessage("OnAnimationFinished", SendMessageOptions.DontRequireReceiver);
		Destroy(gameObject);
	}	
}
