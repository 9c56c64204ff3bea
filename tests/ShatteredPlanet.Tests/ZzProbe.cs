using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;
public class ZzProbe
{
	[Fact]
	public void Probe()
	{
		var all = new List<Tuple<Type, MethodInfo, object[]>>();
		foreach (Type t in typeof(ZzProbe).Assembly.GetTypes())
		{
			if (t == typeof(ZzProbe)) continue;
			foreach (MethodInfo m in t.GetMethods())
			{
				bool fact = m.GetCustomAttributes(typeof(FactAttribute), false).Any() && !m.GetCustomAttributes(typeof(TheoryAttribute), false).Any();
				var datas = m.GetCustomAttributes(typeof(InlineDataAttribute), false).Cast<InlineDataAttribute>().Select(d => d.GetData(m).First()).ToList();
				if (fact) datas.Add(new object[0]);
				foreach (object[] a in datas) all.Add(Tuple.Create(t, m, a));
			}
		}
		var rng = new System.Random(int.Parse(System.Environment.GetEnvironmentVariable("PROBE_SEED")));
		all = all.OrderBy(x => rng.Next()).ToList();
		foreach (var x in all)
		{
			try { x.Item2.Invoke(Activator.CreateInstance(x.Item1), x.Item3); }
			catch (TargetInvocationException e) { Console.Error.WriteLine("PROBEFAIL " + x.Item1.Name + "." + x.Item2.Name + "(" + string.Join(",", x.Item3) + "): " + e.InnerException.Message.Replace("\n", " ") + " @ " + e.InnerException.StackTrace.Split('\n').FirstOrDefault(l => l.Contains("Tests.cs"))); }
		}
		Console.Error.WriteLine("probe done " + all.Count);
	}
}
