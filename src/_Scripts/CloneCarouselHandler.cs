/*
 * Lays out a row of clones over a longer list of spots, with clone i sitting on spot offset+i, and
 * treats whichever clone is on spot 4 as the current one. Moves shift every clone one spot per
 * step. Each step lasts duration/|amount|, and a separate timer coroutine sets sectionFinished
 * when a step ends. isMoving blocks new moves until all steps are done, and only then is offset
 * updated and the panel refreshed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CloneCarouselHandler : MonoBehaviour
{
	public ClonePanelHandler clonePanelHandler;
	public int offset;
	public float duration = 10;
	public List<CloneTweenData> spots = new List<CloneTweenData>();
	public List<GameObject> clonePrefabs = new List<GameObject>();
	public Clone startClone;
	public bool isMoving;
	bool sectionFinished;

	List<Clone> clones = new List<Clone>();

	public Clone CurrentClone
	{
		get
		{
			// Null if no clone currently sits on spot 4.
			return clones.Find(clone => clone.index == 4);
		}
	}

	public void InitializeClones()
	{
		HeroAnimationManager hero = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroAnimationManager>();
		// Clones are only instantiated when the counts differ, so repeated calls reuse the
		// existing ones.
		if (clones.Count != clonePrefabs.Count)
		{
			for (int i = 0; i < clonePrefabs.Count; i++)
			{
				GameObject cloneObject = Instantiate(clonePrefabs[i]) as GameObject;
				cloneObject.transform.parent = transform;
				clones.Add(cloneObject.GetComponent<Clone>());
			}
		}
		
		for (int i = 0; i < clones.Count; i++)
		{
			if(clones[i].data.iapID != string.Empty && IAPShopHandler.purchasedPermanentItems.Contains(clones[i].data.iapID))
			{
				clones[i].data.state = CloneState.Available;
				Debug.Log(clones[i].data.name + " is now available");
			}

			// Requires spots to hold at least offset+clones.Count entries.
			clones[i].Initialize(spots[offset+i], offset+i);
			// The start clone is the one sharing the hero's animation prefab.
			if(clones[i].animPrefab == hero.HeroAnimationPrefab)
			{
				startClone = clones[i];
			}
		}

		if (startClone != null)
		{
			startClone.data.currentID = hero.currentID;
		}
	}

	public void CheckForPurchase()
	{

		for (int i = 0; i < clones.Count; i++)
		{

		}
	}

	void MoveLeft()
	{
		if (isMoving)
			return;
		if (offset + clones.Count < spots.Count)
		{
			StartCoroutine("MoveCarousel", 1);
		}
	}

	void MoveRight()
	{
		if (isMoving)
			return;
		if (offset - 1 >= 0)
		{
			StartCoroutine("MoveCarousel", -1);
		}
	}

	public void MoveCarouselToIndex(int index)
	{
		if (isMoving)
			return;
		// Example: the current clone is on spot 4 and the clicked one on spot 6, giving amount -2.
		// Every clone then moves two spots down, landing the clicked clone on spot 4.
		int amount = CurrentClone.index - index;
		StartCoroutine("MoveCarousel", amount);
	}

	public void MoveCarouselToCloneIndex(int cloneIndex)
	{
		int index = clones[cloneIndex].index;
		int amount = CurrentClone.index - index;
		StartCoroutine("MoveCarousel", amount);
	}

	void MoveCarouselByDelta(float xDelta)
	{
		if (isMoving)
			return;
		

		// A leftward drag gives a step of -1, a rightward drag a step of +1.
		if(xDelta < 0)
		{
			MoveRight();
		}
		else if (xDelta > 0)
		{
			MoveLeft();
		}
			
		
	}

	IEnumerator MoveCarousel(int amount)
	{
		clonePanelHandler.selectionLineParent.SetActive(false);
		Debug.LogWarning("Move amount: " + amount);
		isMoving = true;
		int baseUnit = amount > 0 ? 1 : -1;
		for (int i = 1; i <= Mathf.Abs(amount); i++)
		{
			for (int j = 0; j < clones.Count; j++)
			{
				// Clears the flag so the lerp from the previous step stops at its next frame.
				clones[j].StopAllCoroutines();
				clones[j].isLerping = false;
				// Step i moves clone j from spot j+offset+baseUnit*(i-1) to j+offset+baseUnit*i;
				// clones whose target falls outside the spot list stay put for that step.
				if (j + offset + (baseUnit * i) < spots.Count && j + offset + (baseUnit * i) >= 0)
				{
					// With duration 10 and amount 2, each of the two steps takes 5 seconds.
					StartCoroutine(clones[j].LerpToTarget(spots[j + offset + (baseUnit * i) - baseUnit], spots[j + offset + (baseUnit * i)], duration / Mathf.Abs(amount), j + offset + (baseUnit * i)));
				}
			}
			StartCoroutine("WaitTillMoveSectionFinish", amount);
			while (!sectionFinished)
			{
				yield return null;
			}
		}
		Debug.Log("Section finished");
		clonePanelHandler.UpdateCurrentClone();
		// Offset is only updated after every step, so the spot formula above stays relative to the
		// starting offset.
		offset += amount;
		isMoving = false;
	}

	IEnumerator WaitTillMoveSectionFinish(int amount)
	{
		sectionFinished = false;
		yield return new WaitForSeconds(duration / Mathf.Abs(amount));
		sectionFinished = true;
	}

	IEnumerator WaitTillMoveFinish()
	{
		isMoving = true;
		yield return new WaitForSeconds(duration);
		isMoving = false;

	}
}
