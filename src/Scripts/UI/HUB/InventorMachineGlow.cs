using UnityEngine;

// The glow of ROSA's fusion machine in the hub: lit while the inventor window is open (HUBInventorManager).
public class InventorMachineGlow : MonoBehaviour
{
	public GameObject glow;
	public bool isActive;

	void Awake()
	{
		HUBInventorManager.machineGlow = gameObject;
		if(glow != null)
		{
			glow.SetActive(isActive);
		}
	}

	void ActivateMachine()
	{
		isActive = true;
		if(glow != null)
		{
			glow.SetActive(true);
		}
	}

	void DeactivateMachine()
	{
		isActive = false;
		if(glow != null)
		{
			glow.SetActive(false);
		}
	}
}
