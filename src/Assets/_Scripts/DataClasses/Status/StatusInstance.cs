/*
 * Wraps a Status asset so it can be serialized as a runtime status entry.
 */
using UnityEngine;

[System.Serializable]
public class StatusInstance 
{
	public  Status statusData;
	
	public StatusInstance(Status statusData)
	{
		this.statusData = statusData;
			
	}
}
