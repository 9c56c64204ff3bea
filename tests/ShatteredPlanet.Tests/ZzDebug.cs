using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
public class ZzDebug
{
	readonly ITestOutputHelper o; public ZzDebug(ITestOutputHelper o) { this.o = o; }
	[Fact]
	public void Dump()
	{
		var sw = new System.IO.StringWriter(); var old = System.Console.Out; System.Console.SetOut(sw);
		try {
		GamePlayer p = Play.Start("loadscreen");
		p.Execute("wait 1");
		p.Execute("send \"UI Root (2D)(Clone)/Camera/Incoming Messages\" OnMessageClicked");
		MapInstance map = GameObject.FindGameObjectWithTag("Map").GetComponent<MapInstance>();
		var tl = map.placeableObjects.Select(x => x.GetComponent<TeleportLogic>()).First(x => x != null);
		tl.OnInteract(GameObject.FindGameObjectWithTag("Hero"));
		sw.WriteLine(p.Execute("wait 1"));
		sw.WriteLine(p.Execute("send \"UI Root (2D)(Clone)/Camera/Incoming Messages\" OnMessageClicked"));
		for (int i = 0; i < 6; i++) { sw.WriteLine(p.Execute("wait 1")); sw.WriteLine("== " + Application.loadedLevelName); }
		} finally { System.Console.SetOut(old); }
		foreach (var l in sw.ToString().Split('\n')) if (!l.Contains("Wwise") && !l.Contains("   at System")) o.WriteLine(l);
	}
}
