/*
 * On start, rotates the impact effect to match the hero's facing, then starts the inherited
 * DestroyImpact coroutine by name.
 */
using UnityEngine;

public class MeleeImpactFXHandler : ImpactFXHandler {

	// Use this for initialization
	void Start () {
		SetFacing();
		StartCoroutine("DestroyImpact");
	}

	void SetFacing() {
		HeroAnimationManager playerAnimation = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroAnimationManager>();

		// The angles are mirror pairs (25/155, 205/335), and any other facing leaves the rotation
		// unchanged.
		switch(playerAnimation.facing) {
			case Facing.BackRight:
				transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 25));
				break;
			case Facing.BackLeft:
				transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 155));
				break;
			case Facing.FrontLeft:
				transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 205));
				break;
			case Facing.FrontRight:
				transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 335));
				break;
		}
	}
}
