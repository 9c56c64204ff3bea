/*
 * Event option effect that runs the base effect, then activates the map's teleporter through
 * TeleportLogic.
 */
using UnityEngine;

public class ActivateTeleporter : EventOptionEffect 
{
	public override void OnEffectApplied(GameObject target, GameObject src = null)
	{
		base.OnEffectApplied(target, src);
		
		GameObject.FindGameObjectWithTag("Map").GetComponent<MapInstance>().teleporter.GetComponent<TeleportLogic>().ActivateByEvent();
	}
}
