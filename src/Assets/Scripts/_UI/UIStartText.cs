/*
 * Shows the level start text with the hero's depth put in place of [distance]. Both labels are
 * hidden once displayDuration seconds have passed since Start.
 */
using UnityEngine;

public class UIStartText : MonoBehaviour 
{
	public UILabel distanceText = null;
	public UILabel findTeleporterText = null;
	
	public float displayDuration;
	private float startTime;
	
	void Start()
	{
		startTime = Time.time;
		
		HeroInstance hero = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>();
		
		distanceText.GetComponent<UILocalize>().key = "start_distance";
		// The label is localized first so that the [distance] replacement acts on the localized
		// text.
		distanceText.SendMessage("Localize",SendMessageOptions.DontRequireReceiver);
		
		distanceText.text = distanceText.text.Replace("[distance]",hero.levelDepth.ToString());
	}
	
	void Update()
	{
		if(Time.time - startTime > displayDuration)
		{
			distanceText.gameObject.SetActive(false);
			findTeleporterText.gameObject.SetActive(false);
		}
	}
}
