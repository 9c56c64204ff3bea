using UnityEngine;

/// <summary>
/// Base for a label that shows one hero stat. Subclasses choose the stat and rewrite the label on
/// each hero callback.
/// </summary>
public class StatListener : MonoBehaviour {
	protected HeroInstance hero;
	protected UILabel label;
	public bool includeBonus;
	protected bool init;
	
	protected virtual void Start() {
		//Grab the hero instance and add this itself to the UI Listeners
		hero = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>();
		// Requires an object tagged "Hero" with a HeroInstance to exist when Start runs.
		hero.uiListeners.Add(gameObject);
		
		//Grab our label
		label = gameObject.GetComponent<UILabel>();
		// OnEnable can run before Start, so subclasses must check init before reading hero or
		// label.
		init = true;
	}
	
	protected virtual void OnEnable(){
	}
	
	public virtual void OnHeroInventoryChanged() {
	}
	
	public virtual void OnHeroChanged() {
	}

	//Gets the stat info ready for printing to the UI
	public string StatInfo(int baseValue, int tempValue, int bonus){
		string statText = string.Empty;

		string yellowColor = " [FFF599]+ ";
		string purpleColor = " [D187FF]- ";
		string blueLightColor = " [8FB2FF]+ ";
		string blueDarkColor = " [8FB2FF]- ";

		// Example: base 10, temp 3, bonus -2 gives "10 [FFF599]+ 3[-] [8FB2FF]- 2[-]". "[-]" ends
		// the colour, and a zero value adds nothing.
		if(includeBonus == true){
			//Print the basic stat to the interface
			statText = baseValue.ToString();
			
			//Handle temporary bonuses. Color gold and add a plus
			if(tempValue != 0){
				//Add the "+" symbol if this is a positive bonus
				if(tempValue >= 0){
					statText += yellowColor + tempValue.ToString() + "[-]";}
				else{
					//Add the "-" symbol if this is a negative modifier (only from spells)
					statText += purpleColor + Mathf.Abs(tempValue).ToString() + "[-]";}
			}
			
			//Handle permanent bonuses. Color blue, add a plus
			if(bonus != 0){
				//Add the "+" symbol if this is a positive bonus
				if(bonus >= 0){
					statText += blueLightColor + bonus.ToString() + "[-]";}
				else{
					//Add the "-" symbol if this is a negative modifier (only from spells)
					statText += blueDarkColor + Mathf.Abs(bonus).ToString() + "[-]";}
			}
		}else{
			// Without bonus detail only the sum shows: 10 + 3 - 2 = "11".
			statText = (baseValue + tempValue + bonus).ToString();
		}

		return statText;
	}
}
