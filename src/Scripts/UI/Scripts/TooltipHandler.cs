/*
 * Clicking shows or hides a tooltip window, with a sound for each change. While the window is
 * shown, any left mouse press or three seconds open hides it.
 */
using UnityEngine;




public class TooltipHandler : MonoBehaviour
{
	public GameObject tooltipWindow;

	float t = 0.0f;

	float timer = 3.0f;

	private void OnClick()
	{
		Debug.Log("Toggling tooltip");
		// Resetting t gives each newly shown tooltip the full three seconds.
		t = 0.0f;

		if(tooltipWindow.activeSelf)
		{
			HideTooltip();
		}
		else
		{
			ShowTooltip();
		}
	}

	void Update()
	{
		if(tooltipWindow.activeSelf)
		{
			t += Time.deltaTime;
			if(t >= timer)
			{
				t = 0.0f;
				HideTooltip();
			}
			if(Input.GetMouseButtonDown(0)){
				HideTooltip();
			}
		}
	}

	private void ShowTooltip()
	{
		AudioManager.TriggerEvent("Play_UIPopUpAppear", AudioManager.instance.gameObject);
		tooltipWindow.SetActive(!tooltipWindow.activeSelf);
	}

	private void HideTooltip()
	{
		AudioManager.TriggerEvent("Play_UIPopUpDisappear", AudioManager.instance.gameObject);
		tooltipWindow.SetActive(false);
	}

}
