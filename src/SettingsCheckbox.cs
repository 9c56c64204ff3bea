using UnityEngine;

// An on/off box of the settings window: SettingsPanelHandler sends SetCheckbox with the new state.
public class SettingsCheckbox : MonoBehaviour
{
	public bool isChecked = true;
	public GameObject checkmark;

	void SetCheckbox(bool isOn)
	{
		isChecked = isOn;
		if(checkmark != null)
		{
			checkmark.SetActive(isOn);
		}
	}
}
