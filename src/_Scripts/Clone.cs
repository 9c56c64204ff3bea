/*
 * Each Clone is one selectable character in the clone carousel, and each CloneTweenData describes
 * one carousel spot by the live local position and scale of a target transform plus a colour and
 * two alpha values. Initialize snaps a clone onto a spot and chooses between an instantiated bone
 * animation and a flat sprite. LerpToTarget then moves it between two spots: NGUI tweens handle
 * position, scale and alpha, while the coroutine blends the colour each frame. Clicks and drags
 * are forwarded to the parent carousel through SendMessage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[Serializable]
public class CloneTweenData
{
	public Color cloneColor;
	public float circleAlpha;
	public float lightAlpha;
	public Transform target;

	public CloneTweenData(Transform target, Color cloneColor, float circleAlpha, float lightAlpha)
	{
		this.target = target;
		this.cloneColor = cloneColor;
		this.circleAlpha = circleAlpha;
		this.lightAlpha = lightAlpha;
	}

	/// <summary>
	/// Reads the target's transform on every access, so a spot reflects wherever its target
	/// currently is rather than a stored copy.
	/// </summary>
	public Vector3 position
	{
		get
		{
			return target.localPosition;
		}
	}

	public Vector3 scale
	{
		get
		{
			return target.localScale;
		}
	}
}

public class Clone : MonoBehaviour
{
	public GameObject animPrefab;
	public CloneData data;
	public int index;
	[HideInInspector]
	public bool isLerping;

	/// <summary>
	/// Seconds elapsed in the current LerpToTarget run, reset to zero at its start.
	/// </summary>
	float t;

	TweenPosition tweenPos;
	TweenScale tweenScale;
	TweenAlpha tweenLightAlpha;
	TweenAlpha tweenCircleAlpha;

	SmoothMoves.BoneAnimation boneAnim;
	UISprite cloneSprite;
	UISprite lockSprite;
	/// <summary>
	/// Starts true and is only ever set false, when Initialize finds no BoneAnimation child.
	/// </summary>
	bool isUsingBoneAnim = true;

	public void Initialize(CloneTweenData tweenData, int index)
	{
		this.index = index;

		// The animation is only built for Available clones, so Locked and ComingSoon clones fall
		// back to the flat sprite. Once boneAnim has been cached, later Initialize calls do not
		// instantiate a second copy.
		if (animPrefab != null && boneAnim == null && data.state == CloneState.Available)
		{
			GameObject newAnim = Instantiate(animPrefab) as GameObject;
			newAnim.transform.parent = this.transform;
			newAnim.transform.localPosition = new Vector3(0,-85,-2f);
			newAnim.transform.localScale = new Vector3(1,1,1);
			newAnim.layer = LayerMask.NameToLayer("UI");
		}

		tweenPos = GetComponent<TweenPosition>();
		tweenScale = GetComponent<TweenScale>();
		tweenLightAlpha = transform.Find("SelectionLight").GetComponent<TweenAlpha>();
		tweenCircleAlpha = transform.Find("SelectionCircle").GetComponent<TweenAlpha>();

		// Picks up the animation instantiated just above, if there was one.
		boneAnim = GetComponentInChildren<SmoothMoves.BoneAnimation>();

		Transform cloneSpriteTransform = transform.Find("CloneSprite");
		if (cloneSpriteTransform != null)
		{
			cloneSprite = cloneSpriteTransform.GetComponent<UISprite>();
		}

		if (boneAnim == null)
		{
			if (cloneSprite != null)
			{
				cloneSprite.enabled = true;
			}
			isUsingBoneAnim = false;
		}
		else
		{
			if (cloneSprite != null)
			{
				cloneSprite.enabled = false;
			}
			boneAnim.Play("Front Idle");
		}


		transform.localPosition = tweenData.position;
		transform.localScale = tweenData.scale;

		tweenLightAlpha.GetComponent<UISprite>().alpha = tweenData.lightAlpha;
		tweenCircleAlpha.GetComponent<UISprite>().alpha = tweenData.circleAlpha;

		// Resets the chosen head to the default; the carousel overrides this afterwards for its
		// start clone.
		data.currentID = data.defaultID;

		Transform lockTransform = transform.Find("LockSprite");

		if (lockTransform != null)
		{
			lockSprite = lockTransform.GetComponent<UISprite>();
		}

		if (data.state == CloneState.Locked)
		{
			if (lockSprite != null)
			{
				lockSprite.enabled = true;
				// The lock icon copies the selection circle's alpha, and LerpToTarget keeps it in
				// step while moving.
				lockSprite.alpha = tweenCircleAlpha.alpha;
			}
		}
        else
        {
            if(lockSprite != null)
            {
                lockSprite.enabled = false;
            }
        }

		if (isUsingBoneAnim)
		{
			boneAnim.SetMeshColor(tweenData.cloneColor);
		}
		else
		{
			cloneSprite.color = tweenData.cloneColor;
		}

		// Fills in the sprite names that ChangeSprite swaps in, so it must run before any
		// ChangeSprite call.
		GenerateSpriteNames();
	}

	void OnClick()
	{
		// The carousel handler instantiates clones as its children, so it receives these messages;
		// the clicked clone's spot index becomes the move target.
		transform.parent.SendMessage("MoveCarouselToIndex", index ,SendMessageOptions.DontRequireReceiver);
	}

	void OnDrag(Vector2 delta)
	{
        
	    transform.parent.SendMessage("MoveCarouselByDelta", delta.x, SendMessageOptions.DontRequireReceiver);
	}

	void GenerateSpriteNames()
	{
		foreach (CloneSpriteNameSet spriteSet in data.spriteNames)
		{
			// Each name is a fixed prefix plus the set's id, e.g. id "3" gives "F_torso3".
			spriteSet.frontTorso = "F_torso" + spriteSet.id;
			spriteSet.frontHead = "F_head" + spriteSet.id;
			spriteSet.backHead = "B_head" + spriteSet.id;
			spriteSet.frontHair = "F_hair" + spriteSet.id;
			spriteSet.backHair = "B_hair" + spriteSet.id;
			spriteSet.ponytail = "hair2" + spriteSet.id;
		}
	}

    public void ChangeSprite(string id)
	{
        // Find yields null when no set has this id.
        CloneSpriteNameSet spriteSet = data.spriteNames.Find(delegate(CloneSpriteNameSet s) {return s.id == id;});
        
		if(boneAnim)
        {
            // Textures are restored first so each swap starts from the originals; every swap
            // replaces the default-id sprite with the chosen set's sprite, and the optional parts
            // depend on the clone's flags.
            boneAnim.RestoreTextures();

            if (data.useTorso)
            {
                boneAnim.SwapTexture(spriteSet.atlasName, "F_torso" + data.defaultID, spriteSet.atlasName, spriteSet.frontTorso);
            }

            boneAnim.SwapTexture(spriteSet.atlasName, "F_head" + data.defaultID, spriteSet.atlasName, spriteSet.frontHead);
            boneAnim.SwapTexture(spriteSet.atlasName, "B_head" + data.defaultID, spriteSet.atlasName, spriteSet.backHead);

            if (data.useFrontHair)
            {
                boneAnim.SwapTexture(spriteSet.atlasName, "F_hair" + data.defaultID, spriteSet.atlasName, spriteSet.frontHair);
            }
            boneAnim.SwapTexture(spriteSet.atlasName, "B_hair" + data.defaultID, spriteSet.atlasName, spriteSet.backHair);

            if (data.longHair)
            {
                boneAnim.SwapTexture(spriteSet.atlasName, "hair2" + data.defaultID, spriteSet.atlasName, spriteSet.ponytail);
            }
        }

        // Recorded even when there is no bone animation to change.
        data.currentID = id;
	}

	/// <summary>
	/// Position, scale and both alphas are handed to the tweens, each given the same duration and
	/// replayed from the start. The loop only drives the colour and the lock alpha, and it stops
	/// once t reaches duration.
	/// </summary>
	public IEnumerator LerpToTarget(CloneTweenData startData, CloneTweenData endData, float duration, int index)
	{
		this.index = index;
		t = 0;
		isLerping = true;

		tweenPos.from = startData.position;
		tweenPos.to = endData.position;
		tweenPos.duration = duration;
		tweenPos.Reset();

		tweenScale.from = startData.scale;
		tweenScale.to = endData.scale;
		tweenScale.duration = duration;
		tweenScale.Reset();

		tweenCircleAlpha.from = startData.circleAlpha;
		tweenCircleAlpha.to = endData.circleAlpha;
		tweenCircleAlpha.Reset();

		tweenLightAlpha.from = startData.lightAlpha;
		tweenLightAlpha.to = endData.lightAlpha;
		tweenLightAlpha.Reset();

		// The alpha durations are set after Reset, but before Play starts the forward run.
		tweenCircleAlpha.duration = tweenLightAlpha.duration = duration;
		tweenCircleAlpha.Play(true);
		tweenLightAlpha.Play(true);

		tweenPos.Play(true);
		tweenScale.Play(true);
		while(isLerping)
		{
			yield return null;
			t += Time.deltaTime;

			// The colour blends by elapsed fraction; with duration 0.5 and t 0.25 it is halfway,
			// and Color.Lerp clamps fractions above 1.
			Color tempColor = Color.Lerp(startData.cloneColor, endData.cloneColor, t / duration);

			if (isUsingBoneAnim)
			{
				boneAnim.SetMeshColor(tempColor);
			}
			else
			{
				cloneSprite.color = tempColor;
			}

			if (data.state == CloneState.Locked)
			{
				lockSprite.alpha = tweenCircleAlpha.alpha;
			}

			if (t >= duration)
			{
				isLerping = false;
			}
		}
		yield break;
	}
}
