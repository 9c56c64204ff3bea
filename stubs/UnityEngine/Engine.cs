// Stand-in for the Unity engine (UnityEngine): Engine, the driver the player and tests use (frames, scenes, reset), and the lifecycle and message dispatch behind it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal class Invocation { public MonoBehaviour owner; public string method; public float due; }

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<Object> pendingDestroys = new List<Object>();
		internal static string pendingLevel;
		internal static AsyncOperation pendingOperation;
		internal static int loading;
		static string dataRoot;

		public static IEnumerable<GameObject> RootObjects
		{
			get { return AllLive().Where(go => go.transform.parent == null).ToArray(); }
		}
		public static bool QuitRequested { get; internal set; }
		public static string DataRoot
		{
			get { return dataRoot ?? AppContext.BaseDirectory; }
			set { dataRoot = value; GameData.ClearCache(); }
		}

		public static void Reset()
		{
			foreach (GameObject go in objects)
			{
				foreach (Component c in go.components) c.destroyed = true;
				go.destroyed = true;
			}
			objects.Clear();
			coroutines.Clear();
			invokes.Clear();
			pendingDestroys.Clear();
			pendingLevel = null;
			pendingOperation = null;
			loading = 0;
			QuitRequested = false;
			Application.quitting = false;
			Application.loadedLevelName = "";
			Time.Reset();
			Input.Reset();
			GUILayout.Reset();
			GameData.ClearCache();
			PlayerPrefs.ClearCache();
		}

		public static void LoadScene(string name)
		{
			string path = GameData.ScenePath(name);
			if (path == null) { Debug.LogError("Level '" + name + "' couldn't be loaded: no scene of that name"); return; }
			foreach (GameObject root in RootObjects.ToArray()) if (!root.dontDestroy) DestroyNow(root);
			objects.RemoveAll(go => go.destroyed);
			coroutines.RemoveAll(c => c.done);
			Application.loadedLevelName = System.IO.Path.GetFileNameWithoutExtension(path);
			GameData.LoadScene(path);
		}

		// As Unity does: a script whose object is already marked for Destroy gets no Start.
		static bool DestroyPending(MonoBehaviour mb)
		{
			if (pendingDestroys.Count == 0) return false;
			if (pendingDestroys.Contains(mb)) return true;
			for (Transform t = mb.transform; t != null; t = t.parent)
				if (pendingDestroys.Contains(t.gameObject)) return true;
			return false;
		}

		public static void RunFrame()
		{
			Time.NextFrame();
			Input.NextFrame();
			GUILayout.NextFrame();
			List<MonoBehaviour> all = Behaviours();
			for (int pass = 0; pass < 10; pass++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in all)
					if (!mb.started && mb.enabledCalled && !mb.destroyed && !DestroyPending(mb))
					{
						mb.started = true;
						any = true;
						Messages.Call(mb, "Start", null);
					}
				if (!any) break;
				all = Behaviours();
			}
			// RunFrame sends only Update, LateUpdate and OnGUI each frame and never FixedUpdate,
			// unlike Unity, which calls FixedUpdate on its fixed timestep zero or more times a
			// frame.
			Each(all, "Update");
			foreach (Invocation inv in invokes.ToArray())
			{
				if (inv.due > Time.time) continue;
				invokes.Remove(inv);
				if (inv.owner) Messages.Call(inv.owner, inv.method, null);
			}
			RunCoroutines(false);
			Each(Behaviours(), "LateUpdate");
			// OnGUI is sent once a frame in this stub, unlike Unity, which calls it at least twice
			// a frame (for a layout event and a repaint event) and again for each input event.
			Each(Behaviours(), "OnGUI");
			GUILayout.EndFrame();
			RunCoroutines(true);
			while (pendingDestroys.Count > 0)
			{
				Object[] batch = pendingDestroys.ToArray();
				pendingDestroys.Clear();
				foreach (Object o in batch) DestroyNow(o);
			}
			objects.RemoveAll(go => go.destroyed);
			coroutines.RemoveAll(c => c.done);
			if (Application.quitting && !QuitRequested)
			{
				QuitRequested = true;
				Each(Behaviours(), "OnApplicationQuit");
				// As Unity does on quitting: every object is destroyed (OnDisable, OnDestroy), then PlayerPrefs are written.
				foreach (GameObject root in RootObjects.ToArray()) DestroyNow(root);
				PlayerPrefs.Save();
			}
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				AsyncOperation op = pendingOperation;
				pendingLevel = null;
				pendingOperation = null;
				LoadScene(level);
				if (op != null) op.done = true;
			}
		}

		static void Each(List<MonoBehaviour> list, string method)
		{
			foreach (MonoBehaviour mb in list)
				if (mb.started && mb.enabledCalled && !mb.destroyed) Messages.Call(mb, method, null);
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done) continue;
				if (!c.owner || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
				if (c.Ready(endOfFrame)) c.Step();
			}
		}

		internal static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in objects)
				if (!go.destroyed)
					foreach (Component c in go.components)
						if (c is MonoBehaviour) list.Add((MonoBehaviour)c);
			return list;
		}

		internal static void Register(GameObject go)
		{
			objects.Add(go);
		}

		// The live scene objects in creation order; callers must not create or destroy objects while they walk it.
		internal static IEnumerable<GameObject> AllLive()
		{
			foreach (GameObject go in objects) if (!go.destroyed) yield return go;
		}

		// Brings the lifecycle of every behaviour under go (or only 'only') in line with its active and enabled state.
		internal static void Refresh(GameObject go, Component only = null)
		{
			if (loading > 0 || go == null || go.isAsset || go.destroyed) return;
			bool live = go.activeInHierarchy;
			foreach (Component c in go.components.ToArray())
			{
				if (only != null && c != only) continue;
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed) continue;
				if (live && !mb.awoken)
				{
					mb.awoken = true;
					Messages.Call(mb, "Awake", null);
					if (mb.destroyed || go.destroyed) continue;
				}
				bool on = go.activeInHierarchy && mb.enabled;
				if (on && !mb.enabledCalled)
				{
					mb.enabledCalled = true;
					Messages.Call(mb, "OnEnable", null);
				}
				else if (!on && mb.enabledCalled)
				{
					mb.enabledCalled = false;
					Messages.Call(mb, "OnDisable", null);
				}
				if (!go.activeInHierarchy) StopCoroutines(mb);
			}
			if (only != null) return;
			foreach (Transform child in go.transform.children.ToArray()) Refresh(child.gameObject);
		}

		static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (Coroutine c in coroutines) if (c.owner == mb) c.done = true;
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray()) DestroyComponent(c);
				go.transform.DetachQuiet();
				go.transform.destroyed = true;
				go.destroyed = true;
				return;
			}
			Component comp = obj as Component;
			if (comp is Transform) { Debug.LogError("Can't destroy Transform component of '" + comp.name + "'."); return; }
			if (comp != null) { DestroyComponent(comp); comp.gameObject.components.Remove(comp); return; }
			obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !mb.destroyed)
			{
				if (mb.enabledCalled) { mb.enabledCalled = false; Messages.Call(mb, "OnDisable", null); }
				if (mb.awoken && !mb.gameObject.isAsset) Messages.Call(mb, "OnDestroy", null);
				StopCoroutines(mb);
			}
			if (!(c is Transform)) c.destroyed = true;
		}
	}

	// Calls methods by name, of any access, as SendMessage and the lifecycle do.
	internal static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static MethodInfo[] Methods(Type type, string name)
		{
			(Type, string) key = (type, name);
			MethodInfo[] found;
			if (cache.TryGetValue(key, out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(Flags))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1 && !list.Any(x => x.GetBaseDefinition() == m.GetBaseDefinition()))
						list.Add(m);
			found = list.ToArray();
			cache[key] = found;
			return found;
		}

		internal static bool TryInvoke(object target, string name, object arg, out object result)
		{
			result = null;
			MethodInfo[] methods = Methods(target.GetType(), name);
			MethodInfo chosen = null;
			object[] args = null;
			foreach (MethodInfo m in methods)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1 && arg != null && ps[0].ParameterType.IsInstanceOfType(arg)) { chosen = m; args = new object[] { arg }; break; }
			}
			if (chosen == null)
				foreach (MethodInfo m in methods)
				{
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0) { chosen = m; args = new object[0]; break; }
					object converted;
					if (Convert(arg, ps[0].ParameterType, out converted)) { chosen = m; args = new object[] { converted }; }
				}
			if (chosen == null) return false;
			try { result = chosen.Invoke(target, args); }
			catch (TargetInvocationException e) { LogException(e.InnerException); }
			return true;
		}

		static bool Convert(object arg, Type type, out object converted)
		{
			converted = null;
			if (arg == null) { converted = type.IsValueType ? Activator.CreateInstance(type) : null; return true; }
			try
			{
				if (type.IsEnum && arg is string) { converted = Enum.Parse(type, (string)arg, true); return true; }
				if (arg is IConvertible && (type.IsPrimitive || type == typeof(string))) { converted = System.Convert.ChangeType(arg, type, System.Globalization.CultureInfo.InvariantCulture); return true; }
			}
			catch (Exception) { }
			return false;
		}

		// Calls the method; one that returns IEnumerator is started as a coroutine, as Unity does.
		internal static bool Call(Component target, string name, object arg)
		{
			object result;
			if (!TryInvoke(target, name, arg, out result)) return false;
			IEnumerator routine = result as IEnumerator;
			MonoBehaviour mb = target as MonoBehaviour;
			if (routine != null && mb != null && !mb.destroyed) Coroutine.Start(mb, routine, name);
			return true;
		}

		internal static void LogException(Exception e)
		{
			Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}
	}
}
