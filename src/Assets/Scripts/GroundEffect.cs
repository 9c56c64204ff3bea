/*
 * Manages a ground effect tied to one tile. It applies its effects and sends its buffs to objects
 * on the tile, counts down turns while fading, and then asks the map's GroundEffectManager to
 * remove it. The manager spawns it, sets its start and end positions, and calls BlastOutward and
 * Tick through SendMessage. Each Tick clears hasBeenEntered, so OnStay applies the effect again to
 * an object that stays on the tile.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GroundEffect : MonoBehaviour
{
	public List<Effect> effects;
	public List<BuffData> buffs;
	public GameObject source;
	public int maxDuration;
	[MovementMask] public MovementMode movementMask;
	public int currentTurnsLeft;
	[HideInInspector] public Vector3 startLocation;
	[HideInInspector] public Vector3 endLocation;

	/// <summary>
	/// OnEnter sets this and each Tick clears it; while it is false, OnStay applies the effects and
	/// buffs on every call.
	/// </summary>
	protected bool hasBeenEntered = false;
	protected GameObject stayingObject;

	public bool isProcessingTick = false;

	// Sound name
	public string soundName;

	void Start()
	{
		currentTurnsLeft = maxDuration;
	}

	public virtual void OnEnter(GameObject target)
	{
		foreach (Effect effect in effects)
		{
			effect.OnEffectApplied(target, null);
		}
		
		foreach (BuffData buff in buffs)
		{
			target.SendMessage("AddBuff", new BuffInstance(buff, target, source), SendMessageOptions.DontRequireReceiver);
		}
		
		hasBeenEntered = true;
		stayingObject = target;

		AudioManager.TriggerEvent(soundName, gameObject);
	}

	public virtual void OnStay(GameObject target)
	{
		if (stayingObject != target)
		{
			stayingObject = target;
		}

		if (!hasBeenEntered)
		{
			foreach (Effect effect in effects)
			{
				effect.OnEffectApplied(stayingObject, null);
			}
			
			foreach (BuffData buff in buffs)
			{
				stayingObject.SendMessage("AddBuff", new BuffInstance(buff, target, source), SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public virtual void OnExit(GameObject target)
	{
		stayingObject = null;
	}

	public virtual void Tick()
	{
		isProcessingTick = true;

		hasBeenEntered = false;

		currentTurnsLeft--;
		// At zero the manager removes the effect, but the fade below still runs this frame because
		// Unity defers destruction to the end of the frame.
		if (currentTurnsLeft <= 0)
		{
			isProcessingTick = false;
			GameObject.FindGameObjectWithTag("Map").GetComponent<GroundEffectManager>().DestroyGroundEffect(this);
		}

		// Example: with maxDuration 4 and two turns left, ratio is 0.5 and alpha is 0.25 + 0.375 =
		// 0.625, so the sprite never fades below 0.25.
		float ratio = ((float)currentTurnsLeft / (float)maxDuration);
		GetComponent<tk2dSprite>().color = new Color(1, 1, 1, 0.25f + 0.75f * ratio);
		isProcessingTick = false;
	}

	public virtual void Extinguish()
	{
		GameObject.FindGameObjectWithTag("Map").GetComponent<GroundEffectManager>().DestroyGroundEffect(this);
	}

	private bool isBlasting = false;
	public void BlastOutward()
	{
		// This guard stops a second call from starting an overlapping blast coroutine.
		if (isBlasting)
		{
			return;
		}

		isBlasting = true;
		StartCoroutine("blast");
	}

	public IEnumerator blast()
	{
		float t = 0.0f;
		float speed = 0.3f;
		while(t < 1.0f) {
			// Speed rises from 0.1 to 0.8 as t grows, so t advances less each frame and the effect
			// flies out fast and slows as it nears its tile.
			speed = Mathf.Lerp(0.1f, 0.8f, t);
			t += Time.deltaTime / speed;
			
			transform.position = Vector3.Lerp(startLocation, endLocation, t);
			transform.localScale = Vector3.Lerp(new Vector3(0.1f, 0.1f, 0.1f), new Vector3(1f, 1f, 1f), t);
			
			yield return null;    
		}

		transform.localScale = new Vector3(1f, 1f, 1f);
		isBlasting = false;
	}
}
