/*
 * Shows the hero's fate through StatInfo from base, temporary and item-bonus values. It refreshes
 * in Start, on re-enable once init is set, and on hero or inventory changes.
 */
using UnityEngine;

public class FateListener : StatListener {
	

	protected override void Start () {
		base.Start ();
		
		label.text = StatInfo(hero.fate, hero.tempFate, hero.FateItemBonus);
	}
	
	protected override void OnEnable () {
		base.OnEnable ();
		
		if (init) label.text = StatInfo(hero.fate, hero.tempFate, hero.FateItemBonus);
	}
	
	#region updating
	
	public override void OnHeroInventoryChanged () {
		base.OnHeroInventoryChanged();
		
		label.text = StatInfo(hero.fate, hero.tempFate, hero.FateItemBonus);
	}
	
	public override void OnHeroChanged () {
		base.OnHeroChanged ();
		
		label.text = StatInfo(hero.fate, hero.tempFate, hero.FateItemBonus);
	}
	#endregion
}
