using UnityEngine;
using Xunit;
public class CombatScratch
{
	[Fact]
	public void LoadAll()
	{
		var p = Play.Start("nothing");
		foreach (var n in new[] { "Enemies/Crablet", "Enemies/Glowbug", "Enemies/CrabletNest", "Enemies/Companions/CompanionGlowbug" })
		{
			var go = Resources.Load(n) as GameObject;
			Assert.NotNull(go);
			Assert.NotNull(go.GetComponent<EnemyInstance>().idleBehaviour);
		}
		Assert.Equal(4, Resources.LoadAll("Enemies", typeof(EnemyInstance)).Length);
	}
}
