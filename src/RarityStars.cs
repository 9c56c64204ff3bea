using UnityEngine;
using System.Collections.Generic;

// The row of five rarity stars of the item windows: SetRarityLevel(n) lights the first n.
public class RarityStars : MonoBehaviour
{
	public List<GameObject> stars = new List<GameObject>();
	public int rarityLevel;

	void SetRarityLevel(int level)
	{
		rarityLevel = level;
		for(int i = 0; i < stars.Count; i++)
		{
			stars[i].SetActive(i < level);
		}
	}
}
