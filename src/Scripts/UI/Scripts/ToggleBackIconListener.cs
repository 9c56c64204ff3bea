using UnityEngine;

public class ToggleBackIconListener : MonoBehaviour {
	public GameObject defaultIcon;
	public GameObject miniInfo;
	
	public bool isShowing {
		get{ return !miniInfo.activeSelf; }
	}
	
	public void OnClick() {
		//flip the play button over the y axis
		defaultIcon.transform.localScale = new Vector3(defaultIcon.transform.localScale.x, defaultIcon.transform.localScale.y * - 1, defaultIcon.transform.localScale.z);
		//activate the mini info panel
		miniInfo.SetActive(! miniInfo.activeSelf);
	}
}
