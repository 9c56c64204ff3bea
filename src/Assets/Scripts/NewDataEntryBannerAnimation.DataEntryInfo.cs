using UnityEngine;

public partial class NewDataEntryBannerAnimation : MonoBehaviour
{
	// What the banner shows for a newly discovered data log entry (DataLogUI fills it; type is the data log tab).
	[System.Serializable]
	public class DataEntryInfo
	{
		public string refID;
		public int type;
		public string itemName;
		public string description;
		public string spriteName;
		public int rarity;
		public bool animated;
		public GameObject aniPrefab;
		public int crystalAmount;
	}
}
