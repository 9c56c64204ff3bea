/*
 * Plays a SmoothMoves bone animation for a map character that has four isometric facings.
 * SetFacing turns a grid direction or a target tile into a facing, and the play methods pick a
 * Front or Back clip, mirroring the x scale for right-hand facings. Coroutines drive knockback,
 * teleport, falling, and fire, blight and poison deaths; the three effect deaths spawn a child
 * prefab. Completion goes out by SendMessage as OnAnimationFinished or OnDeathAnimationFinished,
 * either when a coroutine ends or when a clip's user trigger reaches animationTrigger. Once
 * playingDeathAnim is set, walk, idle and special requests do nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SmoothMoves;

public class BaseAnimManager : MonoBehaviour 
{
	/// <summary>
	/// The play methods use this directly, so it must be set before they run; only SetAlpha waits
	/// for it.
	/// </summary>
	protected BoneAnimation boneAnimation; // Contains the bones
	public bool useFacing = true;
	public float moveAnimSpeed = 1.0f;
	
	/// <summary>
	/// Label of the last clip request. The walk method compares against it so it does not restart
	/// the same clip, while idle, special and death store labels that never match a walk clip.
	/// </summary>
	public string oldAnimName = string.Empty;
	[HideInInspector]
	public Facing facing;
	/// <summary>
	/// Once set, walk, idle and special requests are ignored; Fall also reads it to choose which
	/// finish message to send.
	/// </summary>
	[HideInInspector]
	public bool playingDeathAnim;
	public bool isInvisible = false;
	public GameObject deathFirePrefab;
	public GameObject deathBlightPrefab;
	public GameObject deathPoisonPrefab;
	public tk2dSprite shadow;
	
	/// <summary>
	/// Bone animation of the most recently spawned death-effect prefab.
	/// </summary>
	protected BoneAnimation tempBoneAnimation;
	
	
	public void SetFacing(Vector3 direction) // Direction is coordinates in iso grid
	{
		// Near-zero directions are ignored: (0.05, 0.05) has squared length 0.005, so the facing
		// is kept.
		if(direction.sqrMagnitude < 0.01f)
			return;
		
		if(direction.x > 0 && direction.y > 0) // BackRight
			facing = Facing.BackRight;
		else if(direction.x > 0 && direction.y < 0) // FrontRight
			facing = Facing.FrontRight;
		else if(direction.x < 0 && direction.y > 0) // BackLeft
			facing = Facing.BackLeft;
		else if(direction.x < 0 && direction.y < 0) // FrontLeft
			facing = Facing.FrontLeft;
		else if(direction.x == 0 && direction.y > 0) // Back
		{
			// A straight up or down move is resolved by the current mirroring: a positive x scale
			// gives the left-hand facing.
			if(transform.localScale.x > 0)
				facing = Facing.BackLeft;
			else
				facing = Facing.BackRight;
		}
		else if(direction.x == 0 && direction.y < 0) // Front
		{
			if(transform.localScale.x > 0)
				facing = Facing.FrontLeft;
			else
				facing = Facing.FrontRight;
		}
		else if(direction.x > 0 && direction.y == 0) // Right
		{
			// A purely horizontal move keeps the Back or Front half: moving right while BackLeft
			// gives BackRight, and while FrontLeft gives FrontRight.
			if(facing == Facing.BackLeft || facing == Facing.BackRight)
				facing = Facing.BackRight;
			else
				facing = Facing.FrontRight;
		}
		else if(direction.x < 0 && direction.y == 0) // Left
		{
			if(facing == Facing.BackLeft || facing == Facing.BackRight)
				facing = Facing.BackLeft;
			else
				facing = Facing.FrontLeft;
		}
	}
	
	/// <summary>
	/// Faces a map tile relative to the owner's LocatableObject, with x checked before y: a tile at
	/// (+1,+1) gives FrontRight. The owner's own tile leaves the facing unchanged.
	/// </summary>
	public void SetFacing(MapCoordinate coord)
	{
		MapCoordinate ownercoord = GetComponent<LocatableObject>().location;
		
		if(coord.x > ownercoord.x)
			facing = Facing.FrontRight;
		else if(coord.x < ownercoord.x)
			facing = Facing.BackLeft;
		else if(coord.y > ownercoord.y)
			facing = Facing.BackRight;
		else if(coord.y < ownercoord.y)
			facing = Facing.FrontLeft;
	}
	
	
	public void BecomeInvisible()
	{
		// isInvisible changes at once, but the alpha is applied only once boneAnimation exists.
		StartCoroutine("SetAlpha", 0);
		isInvisible = true;
	}
	
	public void BecomeVisible()
	{
		StartCoroutine("SetAlpha", 1);
		isInvisible = false;
	}
	
	/// <summary>
	/// Applies a white tint with the given alpha after waiting for boneAnimation, so an early call
	/// is delayed rather than lost.
	/// </summary>
	public IEnumerator SetAlpha(float alpha)
	{
		while(boneAnimation == null)
			yield return null;
		
		boneAnimation.SetMeshColor(new Color(1,1,1,alpha));
	}
	
	
	public virtual void PlayWalkAnimation()
	{
		if(playingDeathAnim)
			return;
		
		string animToPlay = string.Empty;
		// Right-hand facings reuse the left-hand clips, mirrored with an x scale of -1.
		switch(facing)
		{
			case Facing.BackRight:
				animToPlay = "Back Walk";
				boneAnimation.transform.localScale = new Vector3(-1,1,1);
				break;
			case Facing.FrontRight:
				animToPlay = "Front Walk";
				boneAnimation.transform.localScale = new Vector3(-1,1,1);
				break;
			case Facing.BackLeft:
				animToPlay = "Back Walk";
				boneAnimation.transform.localScale = new Vector3(1,1,1);
				break;
			case Facing.FrontLeft:
				animToPlay = "Front Walk";
				boneAnimation.transform.localScale = new Vector3(1,1,1);
				break;
		}
		// The same clip is not restarted on every step, and the speed is set only when a new clip
		// starts.
		if(animToPlay != oldAnimName)
		{
			boneAnimation[animToPlay].speed = moveAnimSpeed;
			boneAnimation.Play(animToPlay);
		}
		oldAnimName = animToPlay;
	}
	
	public virtual void PlayIdleAnimation()
	{
		if(playingDeathAnim)
			return;
		
		// Characters that do not use facing play a single Idle clip.
		if(useFacing)
		{
			switch(facing)
			{
				case Facing.BackRight:
					boneAnimation.CrossFade("Back Idle");
					boneAnimation.transform.localScale = new Vector3(-1,1,1);
					break;
				case Facing.FrontRight:
					boneAnimation.CrossFade("Front Idle");
					boneAnimation.transform.localScale = new Vector3(-1,1,1);
					break;
				case Facing.BackLeft:
					boneAnimation.CrossFade("Back Idle");
					boneAnimation.transform.localScale = new Vector3(1,1,1);
					break;
				case Facing.FrontLeft:
					boneAnimation.CrossFade("Front Idle");
					boneAnimation.transform.localScale = new Vector3(1,1,1);
					break;
			}
		}
		else
			boneAnimation.CrossFade("Idle");
		
		// This label matches no walk clip name, so the next walk call starts its clip again.
		oldAnimName = "idle";
	}
	
	public virtual void PlaySpecialAnimation()
	{
		if(playingDeathAnim)
			return;
		
		string animToPlay = string.Empty;
		switch(facing)
		{
			case Facing.BackRight:
				animToPlay = "Back Special";
				boneAnimation.transform.localScale = new Vector3(-1,1,1);
				break;
			case Facing.FrontRight:
				animToPlay = "Front Special";
				boneAnimation.transform.localScale = new Vector3(-1,1,1);
				break;
			case Facing.BackLeft:
				animToPlay = "Back Special";
				boneAnimation.transform.localScale = new Vector3(1,1,1);
				break;
			case Facing.FrontLeft:
				animToPlay = "Front Special";
				boneAnimation.transform.localScale = new Vector3(1,1,1);
				break;
		}
		// This skips the oldAnimName check, so repeated calls restart the clip; completion is
		// reported only if the clip raises SpecialEnd.
		boneAnimation.Play(animToPlay);
		
		oldAnimName = "special";
	}
	
	// Knockback
	public void StartKnockback()
	{
		// The push direction comes from the hero's facing, not this character's.
		StartCoroutine("KnockBack", GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroAnimationManager>().facing);
	}
	
	/// <summary>
	/// Waits 0.3 s, then moves the bone root toward destPos and back. t rises by 1/0.2 per second,
	/// so each phase takes about 0.1 s; the coroutine ends at local zero and sends
	/// OnAnimationFinished.
	/// </summary>
	public IEnumerator KnockBack(Facing direction)
	{
		float t = 0f;
		float amount = 30f;
		float duration = 0.2f;
		float delay = 0.3f;
		Vector3 originalPos = boneAnimation.transform.localPosition;
		Vector3 destPos = Vector3.zero;
		
		switch(direction)
		{
			case Facing.BackRight:
				// A diagonal isometric push of 30 units across and 21 (30 × 0.7) vertically.
				destPos = boneAnimation.transform.localPosition + new Vector3(amount, amount*0.7f, 0f);
				break;
			case Facing.FrontRight:
				destPos = boneAnimation.transform.localPosition + new Vector3(amount, -amount*0.7f, 0f);
				break;
			case Facing.BackLeft:
				destPos = boneAnimation.transform.localPosition + new Vector3(-amount, amount*0.7f, 0f);
				break;
			case Facing.FrontLeft:
				destPos = boneAnimation.transform.localPosition + new Vector3(-amount, -amount*0.7f, 0f);
				break;
		}
		
		// Delay
		while(t < 1.0f)
		{
			t += Time.deltaTime / delay;
			yield return 0;
		}
		t = 0f;
		while(t < 0.5f)
		{
			t += Time.deltaTime / duration;
			boneAnimation.transform.localPosition = Vector3.Lerp(originalPos, destPos, t);
			yield return 0;
		}
		while(t < 1.0f)
		{
			t += Time.deltaTime / duration;
			boneAnimation.transform.localPosition = Vector3.Lerp(destPos, originalPos, t);
			yield return 0;
		}
		boneAnimation.transform.localPosition = Vector3.zero;
		
		SendMessage("OnAnimationFinished", SendMessageOptions.DontRequireReceiver);
	}
	
	public virtual void PlayTeleportAnimation(bool playForward)
	{
		StartCoroutine("Teleport", playForward);
	}
	
	/// <summary>
	/// Forward runs t from 0 up to 0.5 s; backward starts at 0.5 and counts down, replaying the
	/// same frames in reverse.
	/// </summary>
	private IEnumerator Teleport(bool playForward)
	{
		Vector3 startPos = boneAnimation.transform.localPosition;
		float t = 0f;
		float xScale = 1f;
		float yScale = 1f;
		float duration = 0.5f;
		
		if(!playForward)
			t = duration;
		
		while(playForward ? t < duration : t > 0f)
		{
			// scale from 1 to 0 x and 1 to 2 y
			xScale = Mathf.Lerp(1f, 0.01f, t/duration*2f);
			yScale = Mathf.Lerp(1f, 2f, (t/duration*2f)-0.5f);
			boneAnimation.transform.localScale = Vector3.Lerp(Vector3.one, new Vector3(xScale, yScale, 0f), t/duration);
			// move up y 100
			boneAnimation.transform.localPosition = Vector3.Lerp(startPos, startPos+new Vector3(0f, 100f, 0f), t*2f/duration);
			// alpha from 1 to 0
			boneAnimation.SetMeshColor(Color.Lerp(Color.white, new Color(1,1,1,0), t*1.5f/duration));
			
			if(playForward)
				t += Time.deltaTime;
			else
				t -= Time.deltaTime;
			
			yield return null;
		}
		
		Debug.Log("Teleport finished");
		SendMessage("OnAnimationFinished", SendMessageOptions.DontRequireReceiver);
	}
	
	public virtual void PlayDeathAnimation()
	{
		// Set before the clip starts, so walk, idle and special calls cannot replace the death
		// pose.
		playingDeathAnim = true;
		if(useFacing)
		{
			switch(facing)
			{
				case Facing.BackRight:
					boneAnimation.Play("Back Death");
					boneAnimation.transform.localScale = new Vector3(-1,1,1);
					break;
				case Facing.FrontRight:
					boneAnimation.Play("Front Death");
					boneAnimation.transform.localScale = new Vector3(-1,1,1);
					break;
				case Facing.BackLeft:
					boneAnimation.Play("Back Death");
					boneAnimation.transform.localScale = new Vector3(1,1,1);
					break;
				case Facing.FrontLeft:
					boneAnimation.Play("Front Death");
					boneAnimation.transform.localScale = new Vector3(1,1,1);
					break;
			}
		}
		else
		{
			boneAnimation.CrossFade("Death");
		}
		
		oldAnimName = "death";
	}
	
	public virtual void PlayDeathFireAnimation()
	{
		// disable bone animation
		boneAnimation.enabled = false;
		// The skeleton is hidden so only the spawned fire prefab shows; Blight and Poison follow
		// the same pattern.
		boneAnimation.renderer.enabled = false;
		// play fire anim
		StartCoroutine("Burn");
	}
	
	public virtual void PlayDeathBlightAnimation()
	{
		// disable bone animation
		boneAnimation.enabled = false;
		boneAnimation.renderer.enabled = false;
		// play blight anim
		StartCoroutine("Blight");
	}
	
	public virtual void PlayDeathPoisonAnimation()
	{
		Debug.Log("Playing poison death anim");
		// disable bone animation
		boneAnimation.enabled = false;
		boneAnimation.renderer.enabled = false;
		// play poison anim
		StartCoroutine("Poison");
	}
	
	public virtual void PlayDeathFallAnimation()
	{
		// Setting this first makes Fall send OnDeathAnimationFinished instead of
		// OnAnimationFinished.
		playingDeathAnim = true;
		StartCoroutine("Fall");
	}
	
	private IEnumerator Burn()
	{
		// Spawns the effect as a child at the character's origin and routes its user triggers to
		// animationTrigger. It then waits the prefab's clip length before reporting that the death
		// has finished.
		GameObject deathFireAnim = Instantiate(deathFirePrefab) as GameObject;
		deathFireAnim.transform.parent = transform;
		deathFireAnim.transform.localScale = Vector3.one;
		deathFireAnim.transform.localPosition = Vector3.zero;
		tempBoneAnimation = deathFireAnim.GetComponent<BoneAnimation>();
		tempBoneAnimation.RegisterUserTriggerDelegate(animationTrigger);
		playingDeathAnim = true;
		
		float t = 0;
		while(t < deathFireAnim.animation.clip.length)
		{
			t += Time.deltaTime;
			yield return null;
		}
		
		SendMessage("OnDeathAnimationFinished", SendMessageOptions.DontRequireReceiver);
	}
	
	private IEnumerator Blight()
	{
		GameObject deathBlightAnim = Instantiate(deathBlightPrefab) as GameObject;
		deathBlightAnim.transform.parent = transform;
		deathBlightAnim.transform.localScale = Vector3.one;
		deathBlightAnim.transform.localPosition = Vector3.zero;
		tempBoneAnimation = deathBlightAnim.GetComponent<BoneAnimation>();
		tempBoneAnimation.RegisterUserTriggerDelegate(animationTrigger);
		playingDeathAnim = true;
		
		float t = 0;
		while(t < deathBlightAnim.animation.clip.length)
		{
			t += Time.deltaTime;
			yield return null;
		}
		
		SendMessage("OnDeathAnimationFinished", SendMessageOptions.DontRequireReceiver);
	}
	
	private IEnumerator Poison()
	{
		GameObject deathPoisonAnim = Instantiate(deathPoisonPrefab) as GameObject;
		deathPoisonAnim.transform.parent = transform;
		deathPoisonAnim.transform.localScale = Vector3.one;
		deathPoisonAnim.transform.localPosition = Vector3.zero;
		tempBoneAnimation = deathPoisonAnim.GetComponent<BoneAnimation>();
		tempBoneAnimation.RegisterUserTriggerDelegate(animationTrigger);
		playingDeathAnim = true;
		
		float t = 0;
		while(t < deathPoisonAnim.animation.clip.length)
		{
			t += Time.deltaTime;
			yield return null;
		}
		
		SendMessage("OnDeathAnimationFinished", SendMessageOptions.DontRequireReceiver);
	}
	
	public virtual void PlayFallAnimation()
	{
		StartCoroutine("Fall");
	}
	
	protected virtual IEnumerator Fall()
	{
		// Hides the child named Shadow and moves the skeleton to the Ground layer for the drop.
		transform.Find("Shadow").gameObject.SetActive(false);
		boneAnimation.gameObject.layer = LayerMask.NameToLayer("Ground");
		Vector3 targetPos = boneAnimation.transform.position - new Vector3(0f, 500f, 0f);
		// Drops 500 units at 600 units per second, which takes about 0.83 s.
		while(boneAnimation.transform.position.y > targetPos.y)
		{
			boneAnimation.transform.position -= new Vector3(0f, Time.deltaTime * 600f, 0f);
			yield return null;
		}
		// Reset it in case it was falling into a chasm
		boneAnimation.transform.position = transform.position;
		
		if(playingDeathAnim)
			SendMessage("OnDeathAnimationFinished", SendMessageOptions.DontRequireReceiver);
		else
			SendMessage("OnAnimationFinished", SendMessageOptions.DontRequireReceiver);
	}
	
	public virtual void PlayLandAnimation()
	{
		// There is no landing clip here; completion is reported at once.
		SendMessage("OnAnimationFinished", SendMessageOptions.DontRequireReceiver);
	}
	
	public virtual void animationTrigger(UserTriggerEvent triggerEvent)
	{
		// Maps clip user-trigger tags to finish messages: AttackEnd, SpecialEnd and TeleportEnd
		// send OnAnimationFinished, and DeathEnd sends OnDeathAnimationFinished. Other tags are
		// ignored.
		switch(triggerEvent.tag)
		{
			case "AttackEnd":
				SendMessage("OnAnimationFinished", SendMessageOptions.DontRequireReceiver);
			break;
			case "SpecialEnd":
				SendMessage("OnAnimationFinished", SendMessageOptions.DontRequireReceiver);
			break;
			case "TeleportEnd":
				SendMessage("OnAnimationFinished", SendMessageOptions.DontRequireReceiver);
			break;
			case "DeathEnd":
				SendMessage("OnDeathAnimationFinished", SendMessageOptions.DontRequireReceiver);
			break;
		}
	}
}
