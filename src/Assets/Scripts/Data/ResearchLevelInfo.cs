/*
 * Holds a required count and a reward item instance, both set by the constructor.
 */
using UnityEngine;

public class ResearchLevelInfo{
	public int EntriesNeeded;
	public ItemInstance rewardItem;
	
	public ResearchLevelInfo(int entriesNeeded, ItemInstance _rewardItem)
	{
		this.EntriesNeeded = entriesNeeded;
		rewardItem = _rewardItem;
	}
}
