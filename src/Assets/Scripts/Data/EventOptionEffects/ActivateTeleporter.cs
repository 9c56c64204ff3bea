using UnityEngine;

public class ActivateTeleporter : EventOptionEffect 
{
	public override void OnEffectApplied(GameObject target, GameObject src = null)
	{
		base.OnEffectApplied(target, src);
		
		GameObject map = GameObject.FindGameObjectWithTag("Map");
		MapInstance instance = map.GetComponent<MapInstance>();
		instance.teleporter.GetComponent<TeleportLogic>().ActivateByEvent();
	}
}
