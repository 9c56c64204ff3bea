using UnityEngine;
using Xunit;
public class CombatScratch
{
	[Fact]
	public void LoadAll()
	{
		var p = Play.Start("nothing");
		Assert.Equal(5, Resources.LoadAll("Enemies", typeof(EnemyInstance)).Length);
		Assert.Equal(16, Resources.LoadAll("Buffs", typeof(BuffData)).Length);
		Assert.Equal(25, Resources.LoadAll("Effects", typeof(Effect)).Length);
		Assert.Equal(2, Resources.LoadAll("Enemies/Specials", typeof(EnemySpecialAttackData)).Length);
		Assert.True(Resources.LoadAll("FX", typeof(GameObject)).Length > 10);
		Assert.True(Resources.LoadAll("Animations", typeof(GameObject)).Length >= 4);
	}
}
