using UnityEngine;

public class StatusListener : MonoBehaviour
{
	HeroInstance hero;
	public TweenPosition tweenPos;
	
	public GameObject swooshObject;
	bool tweenAnimating;
	
	UILabel label;
	
	string previousStatus = string.Empty;
	
	void Start()
	{
		//Grab the hero instance and add this itself to the UI Listeners
		hero = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>();
		hero.uiListeners.Add(gameObject);
		
		//Update our label with the gender clip on the end of the status text key
		label = GetComponent<UILabel>();

		string terminatedKey = "_" + hero.gender;
		if(hero.Status != null && hero.Status.statusData != null){
			label.GetComponent<UILocalize>().key = hero.Status.statusData.name + "_name" + terminatedKey;}
		else{
			label.GetComponent<UILocalize>().key = "Curious_name" + terminatedKey; //First Time = Curio.
		}

		label.SendMessage("Localize", SendMessageOptions.DontRequireReceiver);
		
		//Flag the current status
		previousStatus = label.text;
	}
	
	public void OnHeroChanged()
	{
		//Set our new status only if it is not NULL
		if(hero.Status != null && hero.Status.statusData != null)
		{
			string terminatedKey = "_"+hero.gender;
			//combines the status name and the player's gender
			label.GetComponent<UILocalize>().key = hero.Status.statusData.name+"_name"+terminatedKey;
			label.SendMessage("Localize", SendMessageOptions.DontRequireReceiver);
			
			
			//Have to play the movement stuff manually because it would just constantly replay every time this function was called which is not desired.
			if(!tweenAnimating && label.text != previousStatus && previousStatus != string.Empty)
			{
				gameObject.SendMessage("Reset", SendMessageOptions.DontRequireReceiver);
				gameObject.SendMessage("Play", true, SendMessageOptions.DontRequireReceiver); //only have to call play on the forward because it automatically plays the second
				swooshObject.SendMessage("Reset", SendMessageOptions.DontRequireReceiver);
				swooshObject.SendMessage("Play", true, SendMessageOptions.DontRequireReceiver); //only have to call play on the forward because it automatically plays the second
				tweenAnimating = true;
			}
			
			//Flag the current status, in case we change places later.
			previousStatus = label.text;
		}
	}
	
	void TweenFinished(){
		tweenAnimating = false;}
}
