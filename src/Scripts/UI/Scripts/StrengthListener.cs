using UnityEngine;

/// <summary>
/// Keeps a label showing strength along with its temporary and item bonuses.
/// </summary>
public class StrengthListener : StatListener {
	protected override void Start(){
		base.Start();

		//Update str
		label.text = StatInfo(hero.strength, hero.tempStrength, hero.StrItemBonus);
	}
	
	/// <summary>
	/// On first activation this runs before Start, so init is false here and Start does the first
	/// refresh.
	/// </summary>
	protected override void OnEnable(){
		base.OnEnable();
		
		//Whenever the panel is turned on, it should update its gui
		if(init){

			//Update str
			label.text = StatInfo(hero.strength, hero.tempStrength, hero.StrItemBonus);
		}
	}
	
	public override void OnHeroInventoryChanged(){
		base.OnHeroInventoryChanged();

		//Update str
		label.text = StatInfo(hero.strength, hero.tempStrength, hero.StrItemBonus);
	}
	
	public override void OnHeroChanged() {
		base.OnHeroChanged();

		//Update str
		label.text = StatInfo(hero.strength, hero.tempStrength, hero.StrItemBonus);
		
	}
}
