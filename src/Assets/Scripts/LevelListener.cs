/*
 * Keeps this object's UILabel showing the hero's level, registering with the hero's listener list
 * so OnHeroChanged refreshes the text.
 */
using UnityEngine;

public class LevelListener : MonoBehaviour {

	private HeroInstance hero;
	private UILabel label;
	
	void Start () {
		// Needs exactly one reachable object tagged "Hero" carrying HeroInstance; otherwise this
		// line throws.
		hero = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>();
		hero.uiListeners.Add(this.gameObject);
		label = GetComponent<UILabel>();
		label.text = hero.level.ToString();
	}
	
	public void OnHeroChanged()
	{
		label.text = hero.level.ToString();
	}
}
