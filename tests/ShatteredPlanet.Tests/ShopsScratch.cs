using System;
using System.IO;
using UnityEngine;
using Xunit;
public class ShopsScratch
{
	[Fact]
	public void Cheat()
	{
		var w = new StringWriter();
		GamePlayer p = ShopTests.Start("hubscene");
		var sl = GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>();
		w.WriteLine("cm enabled " + sl.CheatManager.enabled + " debug " + sl.CheatManager.debug);
		var col = GameObject.Find("UI Root (2D)(Clone)/Camera/Anchor(Top Left)/DebugMenuCollider");
		w.WriteLine("collider " + (col != null));
		w.WriteLine(p.Execute("send \"UI Root (2D)(Clone)/Camera/Anchor(Top Left)/DebugMenuCollider\" OnPress"));
		Input.SetMouse(true, new Vector3(10, 630, 0));
		w.WriteLine(p.Execute("wait 1.2"));
		Input.SetMouse(false, new Vector3(10, 630, 0));
		w.WriteLine(p.Execute("wait"));
		w.WriteLine("cm enabled " + sl.CheatManager.enabled);
		w.WriteLine(p.Execute("gui 1000 SCRAP"));
		w.WriteLine("scrap " + ShopTests.Hero().Scrap);
		File.WriteAllText("/tmp/shops-scratch.log", w.ToString());
	}
}
