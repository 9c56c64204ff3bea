using UnityEngine;
using System.Collections;


public class EnemyAnimationManager : BaseAnimManager 
{
	public GameObject EnemyAnimationPrefab;
	public GameObject EnemyCorruptedAnimationPrefab;

	public GameObject EnemyAnimationObject;							//convenience pointer to the instantiated animation prefab of this enemy

	public Color32 startingColor = new Color32(255,255,255,255);
	private Color32 blightColor = new Color32(25,25,25,255);
	
	void Start()
	{
		//store the boneAnimation component of the enemy prefab
		EnemyAnimationObject = (GameObject)Instantiate(EnemyAnimationPrefab, transform.position, Quaternion.identity);
		EnemyAnimationObject.transform.parent = transform;
		boneAnimation = EnemyAnimationObject.GetComponent<SmoothMoves.BoneAnimation>();
		boneAnimation.SetMeshColor(startingColor);
		
		//register the delegate to play the attack animation
		boneAnimation.RegisterUserTriggerDelegate(animationTrigger);	
		
		PlayIdleAnimation();
	}

	void UseCorruptedAnimation()
	{
		boneAnimation.SetMeshColor(blightColor);
	}

	/* 
	 * Notes on animation priority
	 * 
	 * The later a play animation command is called, the higher its animation priority is. Animation priorities can't be set
	 * via smoothmoves as setting the animation priority in the animator will only raise the priority of the particular
	 * animation. This priority order is NOT based on the animation length, so if you call 'Idle' and THEN 'Attack', the
	 * 'Attack' animation won't suddenly fade into the idle animation. It will fade into the attack animation like it was
	 * meant to and once it has finished, we have specified in this prefab a crossfadeQueued command, referencing the 
	 * 'Idle' animation (notice how i didn't have to specify the idle animation to play? thats super convenient).
	 */
	

	//Call this function in the attack animation clips as a UserTrigger
	public void PlayAttackAnimation()
	{		
		if(playingDeathAnim)
			return;
		
		switch (facing)
		{
		case Facing.BackRight:
			boneAnimation.Play("Back Attack");//play the attack animation
			boneAnimation.CrossFadeQueued("Back Idle");//play the idle in the queue
			boneAnimation.transform.localScale = new Vector3(-1, 1, 1);
			break;
		case Facing.FrontRight:
			boneAnimation.Play("Front Attack");//play the attack animation
			boneAnimation.CrossFadeQueued("Front Idle");//play the idle in the queue
			boneAnimation.transform.localScale = new Vector3(-1, 1, 1);
			break;
		case Facing.BackLeft:
			boneAnimation.Play("Back Attack");//play the attack animation
			boneAnimation.CrossFadeQueued("Back Idle");//play the idle in the queue
			boneAnimation.transform.localScale = new Vector3(1, 1, 1);
			break;
		case Facing.FrontLeft:
			boneAnimation.Play("Front Attack");//play the attack animation
			boneAnimation.CrossFadeQueued("Front Idle");//play the idle in the queue
			boneAnimation.transform.localScale = new Vector3(1, 1, 1);
			break;
		}
		GetComponent<EnemyInstance>().Invoke("OnBulletSpawn", 0.1f);
	}
	
	public void PlaySpecialAnimation()
	{		
		if(playingDeathAnim)
			return;
		
		switch (facing)
		{
		case Facing.BackRight:
			boneAnimation.Play("Back Special");//play the special animation
			boneAnimation.CrossFadeQueued("Back Idle");//play the idle in the queue
			boneAnimation.transform.localScale = new Vector3(-1, 1, 1);
			break;
		case Facing.FrontRight:
			boneAnimation.Play("Front Special");//play the special animation
			boneAnimation.CrossFadeQueued("Front Idle");//play the idle in the queue
			boneAnimation.transform.localScale = new Vector3(-1, 1, 1);
			break;
		case Facing.BackLeft:
			boneAnimation.Play("Back Special");//play the special animation
			boneAnimation.CrossFadeQueued("Back Idle");//play the idle in the queue
			boneAnimation.transform.localScale = new Vector3(1, 1, 1);
			break;
		case Facing.FrontLeft:
			boneAnimation.Play("Front Special");//play the special animation
			boneAnimation.CrossFadeQueued("Front Idle");//play the idle in the queue
			boneAnimation.transform.localScale = new Vector3(1, 1, 1);
			break;
		}
	}
	
	public void PlayDamagedAnimation()
	{		
		if(playingDeathAnim)
			return;
		
		switch (facing)
		{
		case Facing.BackRight:
			boneAnimation.Play("Back Damage");//play the damage animation
			boneAnimation.CrossFadeQueued("Back Idle");//play the idle in the queue
			boneAnimation.transform.localScale = new Vector3(-1, 1, 1);
			break;
		case Facing.FrontRight:
			boneAnimation.Play("Front Damage");//play the damage animation
			boneAnimation.CrossFadeQueued("Front Idle");//play the idle in the queue
			boneAnimation.transform.localScale = new Vector3(-1, 1, 1);
			break;
		case Facing.BackLeft:
			boneAnimation.Play("Back Damage");//play the damage animation
			boneAnimation.CrossFadeQueued("Back Idle");//play the idle in the queue
			boneAnimation.transform.localScale = new Vector3(1, 1, 1);
			break;
		case Facing.FrontLeft:
			boneAnimation.Play("Front Damage");//play the damage animation
			boneAnimation.CrossFadeQueued("Front Idle");//play the idle in the queue
			boneAnimation.transform.localScale = new Vector3(1, 1, 1);
			break;
		}
	}

	public override void PlayDeathAnimation()
	{
		//we don't want to crossfade back to idle, so just break this so that it won't
		EnemyAnimationObject.GetComponent<SmoothMoves.BoneAnimation>().Stop();
		base.PlayDeathAnimation();
	}

	public void PlayDeathTeleportAnimation()
	{
		//we don't want to crossfade back to idle, so just break this so that it won't
		EnemyAnimationObject.GetComponent<SmoothMoves.BoneAnimation>().Stop();
		StartCoroutine("DeathTeleport");
	}
	
	
	public IEnumerator DeathTeleport()
	{
		Vector3 startPos = EnemyAnimationObject.transform.localPosition;
		
		float t = 0.0f;
		float xScale = 1.0f;
		float yScale = 1.0f;
		float duration = 0.4f;
		
		while (t < duration)
		{
			xScale = Mathf.Lerp(1f, 2f, (t / duration * 2 - 0.5f));
			yScale = Mathf.Lerp(1f, 0.01f, t / duration * 2);
			EnemyAnimationObject.transform.localScale = Vector3.Lerp(Vector3.one, new Vector3(xScale, yScale, 0), t / duration);
			EnemyAnimationObject.transform.localPosition = Vector3.Lerp(startPos, startPos - new Vector3(0, 30, 0), t * 2 / duration);
			boneAnimation.SetMeshColor(Color.Lerp(Color.white, new Color(1, 1, 1, 0), t * 1.5f / duration));
			t += Time.deltaTime;
			yield return null;
		}
		SendMessage("OnDeathAnimationFinished", SendMessageOptions.DontRequireReceiver);
	}

	public void PlaySpawnAnimation(Vector3 destination)
	{
		StartCoroutine(
			Spawn(
				destination,
				1200.0f, //height
				0.7f //approximate length of spawn animation
				)
		);
	}

	public IEnumerator Spawn(Vector3 destination, float jumpPower, float jumpTime)
	{
		Vector3 startPos = transform.position;
		float height = 0.0f;
		float verticalVelocity = jumpPower;
		float curTime =  0.0f;
		
		Transform thisTransform = transform;
		
		while (curTime < jumpTime)
		{
			curTime += Time.deltaTime;
			height += verticalVelocity * Time.deltaTime;
			verticalVelocity = Mathf.Lerp(jumpPower, -jumpPower, curTime / jumpTime);
			Vector3 basePos = Vector3.Lerp(startPos, destination, curTime / jumpTime);
			Vector3 resultantPos = basePos + Vector3.up * height;
			thisTransform.position = resultantPos;

			//Since enemy pops up, we wish to fade shadow in as falling so it doesn't look odd.
			if(shadow) shadow.color = new Color(1,1,1,(curTime / jumpTime * 3 - 2));
			yield return null;
		}
		
		thisTransform.position = destination;
		SendMessage("OnAnimationFinished", SendMessageOptions.DontRequireReceiver);
	}
}
