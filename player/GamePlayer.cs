// The player's command interpreter: loads the first scene, then runs frames and passes input only when a command says so; `show` prints the scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

public class GamePlayer
{
	/// <summary>
	/// `wait` turns seconds into frames at this rate. For example, `wait 0.5` gives round(15) = 15
	/// frames. `wait 0.01` rounds to 0 and is raised to 1 frame.
	/// </summary>
	const int FramesPerSecond = 30;
	/// <summary>
	/// Every number the commands parse or print goes through the invariant culture, so "0.5" reads
	/// the same whatever the machine's locale.
	/// </summary>
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

	/// <summary>
	/// Only the quit/exit command sets this. Finished also turns true when the game itself has
	/// requested a quit.
	/// </summary>
	bool quit;

	// What the player says on loading the first scene.
	public string Opening { get; private set; }

	// True after `quit` or once the game has called Application.Quit.
	public bool Finished { get { return quit || Engine.QuitRequested; } }

	/// <summary>
	/// Engine.Reset runs first, so each player starts from a fresh engine. The data folder is
	/// created and its full path becomes Application.persistentDataPath. A given seed is set before
	/// the scene loads, so its scripts draw a repeatable sequence. A missing scene file is reported
	/// in Opening instead of throwing.
	/// </summary>
	public GamePlayer(string dataDir, int? seed, string scene)
	{
		Engine.Reset();
		Directory.CreateDirectory(dataDir);
		Application.persistentDataPath = Path.GetFullPath(dataDir);
		if (seed.HasValue) UnityEngine.Random.seed = seed.Value;
		Opening = Run(delegate (StringBuilder o)
		{
			// The typed name is matched case-insensitively against the .scene files, but LoadScene
			// still receives the name as typed.
			string file = SceneFile(scene);
			if (file == null)
			{
				o.AppendLine("Missing scene file: " + Path.Combine(Engine.DataRoot, "Assets", "Scenes", scene + ".scene"));
				return;
			}
			Engine.LoadScene(scene);
			o.AppendLine("Scene " + scene + " loaded.");
		});
	}

	/// <summary>
	/// Returns the first *.scene file in Assets/Scenes under the data root whose name, without its
	/// extension, equals scene ignoring case. Returns null when the folder or any match is absent.
	/// </summary>
	static string SceneFile(string scene)
	{
		string dir = Path.Combine(Engine.DataRoot, "Assets", "Scenes");
		if (!Directory.Exists(dir)) return null;
		foreach (string f in Directory.GetFiles(dir, "*.scene"))
			if (string.Equals(Path.GetFileNameWithoutExtension(f), scene, StringComparison.OrdinalIgnoreCase)) return f;
		return null;
	}

	// Runs one command line; returns what the player prints for it.
	public string Execute(string line)
	{
		return Run(delegate (StringBuilder o) { Command(line, o); });
	}

	/// <summary>
	/// Everything an action prints is collected here. An exception ends the action, and its type,
	/// message and stack trace go into the output instead of escaping, so the input loop keeps
	/// going after a failing command. Reflected calls wrap their exception in
	/// TargetInvocationException, so the inner exception is the one reported.
	/// </summary>
	static string Run(Action<StringBuilder> action)
	{
		StringBuilder o = new StringBuilder();
		try { action(o); }
		catch (Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			o.AppendLine("Error: " + e.GetType().Name + ": " + e.Message);
			o.AppendLine(e.StackTrace);
		}
		return o.ToString();
	}

	void Command(string line, StringBuilder o)
	{
		List<string> args = Split(line);
		if (args.Count == 0) return;
		// Command names are case-insensitive, while the arguments keep their case.
		string cmd = args[0].ToLowerInvariant();
		switch (cmd)
		{
			case "wait":
			{
				// Without an argument, `wait` runs exactly one frame.
				int frames = 1;
				if (args.Count > 1)
				{
					float seconds;
					if (!float.TryParse(args[1], NumberStyles.Float, Inv, out seconds)) { o.AppendLine("wait: not a number of seconds: " + args[1]); return; }
					frames = Math.Max(1, (int)Math.Round(seconds * FramesPerSecond));
				}
				Frames(frames);
				break;
			}
			case "send":
			{
				if (args.Count < 3) { o.AppendLine("usage: send <object path> <message> [value]"); return; }
				// GameObject.Find only reaches active objects. `show` uses Lookup, which also
				// reaches inactive ones.
				GameObject go = GameObject.Find(args[1]);
				if (go == null) { o.AppendLine("No active object has the path " + args[1]); return; }
				// Every word after the message name is rejoined with single spaces and typed by
				// Value. For example, `send Hero AddScrap 5` passes the int 5.
				if (args.Count > 3) go.SendMessage(args[2], Value(string.Join(" ", args.GetRange(3, args.Count - 3))));
				else go.SendMessage(args[2]);
				break;
			}
			case "tap":
			{
				float x, y;
				if (args.Count < 3 || !float.TryParse(args[1], NumberStyles.Float, Inv, out x) || !float.TryParse(args[2], NumberStyles.Float, Inv, out y))
				{
					o.AppendLine("usage: tap <x> <y>");
					return;
				}
				Camera cam = Camera.main;
				if (cam == null) { o.AppendLine("No main camera in the scene: cannot tap."); return; }
				// The tap is given in world units at z 0. The main camera turns it into the screen
				// point where that spot is drawn.
				Vector3 screen = cam.WorldToScreenPoint(new Vector3(x, y, 0f));
				// The press and the release land in separate frames. The release is skipped when
				// the press frame ended the game, because no further frames would run.
				Input.SetMouse(true, screen);
				Frames(1);
				if (Finished) return;
				Input.SetMouse(false, screen);
				Frames(1);
				break;
			}
			case "key":
			{
				KeyCode key;
				// KeyCode names parse ignoring case, so `key escape` works. Numbers also parse as
				// enum values.
				if (args.Count < 2 || !Enum.TryParse(args[1], true, out key)) { o.AppendLine("usage: key <KeyCode>, e.g. key Escape"); return; }
				Input.SetKey(key);
				Frames(1);
				break;
			}
			case "gui":
			{
				if (args.Count < 2) { o.AppendLine("usage: gui <button label>"); return; }
				// The label is rejoined from all remaining words, so a quoted or unquoted label
				// containing spaces both work.
				GUILayout.Click(string.Join(" ", args.GetRange(1, args.Count - 1)));
				Frames(1);
				break;
			}
			case "show":
				if (args.Count < 2) ShowRoots(o);
				else ShowObject(string.Join(" ", args.GetRange(1, args.Count - 1)), o);
				break;
			// Both words end the session, and Finished reads true afterwards. A game that has
			// already requested a quit is not quit a second time.
			case "quit":
			case "exit":
				// The application closes as Unity's does: OnApplicationQuit, objects destroyed, PlayerPrefs written.
				if (!Engine.QuitRequested) { Application.Quit(); Engine.RunFrame(); }
				quit = true;
				break;
			default:
				o.AppendLine("Unknown command: " + cmd + " (wait [seconds], send <path> <message> [value], tap <x> <y>, key <KeyCode>, gui <label>, show [path], quit)");
				break;
		}
	}

	/// <summary>
	/// Stops as soon as a quit is requested, so a long `wait` does not run frames past the game's
	/// own quit. A count of 0 runs nothing.
	/// </summary>
	void Frames(int count)
	{
		for (int i = 0; i < count && !Engine.QuitRequested; i++) Engine.RunFrame();
	}

	// Words split on blanks; "double quotes" keep a name with spaces together.
	static List<string> Split(string line)
	{
		// A double quote toggles quoting and starts a word even if nothing follows, so `""` yields
		// an empty word. The quote characters themselves are dropped. An unclosed quote keeps the
		// rest of the line as one word. Example: `send "Main Camera" Shake` gives three words.
		List<string> words = new List<string>();
		StringBuilder w = null;
		bool quoted = false;
		foreach (char c in line)
		{
			if (c == '"') { quoted = !quoted; if (w == null) w = new StringBuilder(); }
			else if (char.IsWhiteSpace(c) && !quoted) { if (w != null) words.Add(w.ToString()); w = null; }
			else { if (w == null) w = new StringBuilder(); w.Append(c); }
		}
		if (w != null) words.Add(w.ToString());
		return words;
	}

	/// <summary>
	/// The int test comes first, so "5" becomes an int and "5.5" a float. Only the lowercase forms
	/// "true" and "false" become bools; "True" stays a string.
	/// </summary>
	static object Value(string s)
	{
		int i;
		float f;
		if (int.TryParse(s, NumberStyles.Integer, Inv, out i)) return i;
		if (float.TryParse(s, NumberStyles.Float, Inv, out f)) return f;
		if (s == "true") return true;
		if (s == "false") return false;
		return s;
	}

	// ---- the screen ----

	static string State(GameObject go) { return go.activeSelf ? (go.activeInHierarchy ? "active" : "active, parent inactive") : "inactive"; }

	/// <summary>
	/// Prints one line per root object with its state and direct child count, or a single notice
	/// when there are no roots.
	/// </summary>
	static void ShowRoots(StringBuilder o)
	{
		int n = 0;
		foreach (GameObject go in Engine.RootObjects)
		{
			o.AppendLine(go.name + " [" + State(go) + "]" + (go.transform.childCount > 0 ? " " + go.transform.childCount + " children" : ""));
			n++;
		}
		if (n == 0) o.AppendLine("(the scene is empty)");
	}

	// GameObject.Find, or else the same path among inactive objects too (a bare name at any depth).
	static GameObject Lookup(string path)
	{
		// Active objects are found the usual way first. Otherwise the first path segment is
		// matched against root names, and the rest is resolved with Transform.Find, which also
		// walks inactive children. For example, "Canvas/Panel" under an inactive Canvas is found
		// here.
		GameObject found = GameObject.Find(path);
		if (found != null) return found;
		string p = path.TrimStart('/');
		int slash = p.IndexOf('/');
		string first = slash < 0 ? p : p.Substring(0, slash);
		List<Transform> all = new List<Transform>();
		foreach (GameObject root in Engine.RootObjects)
		{
			if (root.name == first)
			{
				Transform t = slash < 0 ? root.transform : root.transform.Find(p.Substring(slash + 1));
				if (t != null) return t.gameObject;
			}
			all.Add(root.transform);
		}
		// A path with a slash or a leading slash is only ever resolved from a root. Only a bare
		// name goes on to the search by name.
		if (slash >= 0 || path.StartsWith("/")) return null;
		// The list grows while this loop reads it, which makes a breadth-first walk: every root
		// first, then their children, and so on. The shallowest object with the name wins.
		for (int i = 0; i < all.Count; i++)
		{
			if (all[i].gameObject.name == p) return all[i].gameObject;
			foreach (Transform c in all[i]) all.Add(c);
		}
		return null;
	}

	static void ShowObject(string path, StringBuilder o)
	{
		GameObject go = Lookup(path);
		if (go == null) { o.AppendLine("No object has the path " + path); return; }
		// The default tag "Untagged" and layer 0 are left out of the header to keep it short.
		StringBuilder head = new StringBuilder(go.name + " [" + State(go) + "]");
		if (!string.IsNullOrEmpty(go.tag) && go.tag != "Untagged") head.Append(" tag " + go.tag);
		if (go.layer != 0) head.Append(" layer " + go.layer);
		head.Append(" position " + go.transform.position);
		o.AppendLine(head.ToString());
		if (go.transform.childCount > 0)
		{
			List<string> children = new List<string>();
			foreach (Transform c in go.transform) children.Add(c.gameObject.name + (c.gameObject.activeSelf ? "" : " (inactive)"));
			o.AppendLine("  children: " + string.Join(", ", children.ToArray()));
		}
		foreach (Component c in Components(go))
		{
			// Null entries are skipped, and so is the Transform, since its position is already in
			// the header.
			if (c == null || c is Transform) continue;
			Behaviour b = c as Behaviour;
			o.AppendLine("  " + c.GetType().Name + (b != null && !b.enabled ? " (disabled)" : ""));
			foreach (FieldInfo f in SerializedFields(c.GetType()))
				o.AppendLine("    " + f.Name + " = " + Format(f.GetValue(c), 0));
		}
	}

	// The object's own components, inactive or not (the engine stand-in keeps them in GameObject.components; its public lookups skip inactive objects).
	static IEnumerable<Component> Components(GameObject go)
	{
		// Reads GameObject's "components" field by reflection, so components of inactive objects
		// appear too. When no such field exists, it falls back to GetComponentsInChildren and
		// keeps only the components whose gameObject is this object.
		FieldInfo f = typeof(GameObject).GetField("components", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
		IEnumerable list = f != null ? f.GetValue(go) as IEnumerable : null;
		List<Component> result = new List<Component>();
		if (list != null) { foreach (object c in list) result.Add(c as Component); }
		else { foreach (Component c in go.GetComponentsInChildren<Component>()) if (c.gameObject == go) result.Add(c); }
		return result;
	}

	// Fields Unity would serialize (public or [SerializeField]; not static, readonly or [NonSerialized]), base class first, below the engine's own bases.
	static List<FieldInfo> SerializedFields(Type type)
	{
		List<FieldInfo> result = new List<FieldInfo>();
		// Climbs the base-class chain and stops at object or any engine base class, so only
		// game-declared fields are listed. Each class's fields are inserted at the front, so
		// base-class fields print before subclass fields.
		for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
			&& t != typeof(Component) && t != typeof(ScriptableObject) && t != typeof(UnityEngine.Object); t = t.BaseType)
		{
			List<FieldInfo> own = new List<FieldInfo>();
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsNotSerialized && !f.IsInitOnly) own.Add(f);
			result.InsertRange(0, own);
		}
		return result;
	}

	/// <summary>
	/// Sequences longer than this are shortened to their indexed non-empty entries.
	/// </summary>
	const int FewItems = 4;

	/// <summary>
	/// Values nested deeper than 2 print only their type name, which stops cycles and long dumps.
	/// Example: a List&lt;int&gt; of 0,0,3,0,0,0 prints "[6 items; 2: 3]", and an all-zero list
	/// prints "[6 items, all empty]". Strings are quoted with backslashes, newlines and quotes
	/// escaped.
	/// </summary>
	static string Format(object v, int depth)
	{
		if (v == null) return "null";
		UnityEngine.Object uo = v as UnityEngine.Object;
		// The cast to object tests the real reference. `!uo` then uses Unity's overloaded test, so
		// a destroyed object prints "null". GameObjects print by name.
		if ((object)uo != null) return !uo ? "null" : uo is GameObject ? uo.name : uo.ToString();
		string s = v as string;
		if (s != null) return "\"" + s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\"", "\\\"") + "\"";
		if (v is bool) return (bool)v ? "true" : "false";
		if (v is float) return ((float)v).ToString("0.###", Inv);
		if (v is double) return ((double)v).ToString("0.###", Inv);
		Type type = v.GetType();
		if (type.IsPrimitive || type.IsEnum || v is decimal) return Convert.ToString(v, Inv);
		// Engine structs such as Vector3 use their own ToString.
		if (type.Namespace == "UnityEngine" && type.IsValueType) return v.ToString();
		if (depth > 2) return type.Name;
		IDictionary dict = v as IDictionary;
		if (dict != null)
		{
			List<string> parts = new List<string>();
			foreach (DictionaryEntry e in dict) parts.Add(Format(e.Key, depth + 1) + ": " + Format(e.Value, depth + 1));
			return "{" + string.Join(", ", parts.ToArray()) + "}";
		}
		IEnumerable seq = v as IEnumerable;
		if (seq != null)
		{
			List<object> items = new List<object>();
			foreach (object item in seq) items.Add(item);
			List<string> parts = new List<string>();
			if (items.Count <= FewItems)
				foreach (object item in items) parts.Add(Format(item, depth + 1));
			else
			{
				for (int i = 0; i < items.Count; i++)
					if (!IsDefault(items[i])) parts.Add(i + ": " + Format(items[i], depth + 1));
				return "[" + items.Count + " items" + (parts.Count > 0 ? "; " + string.Join(", ", parts.ToArray()) : ", all empty") + "]";
			}
			return "[" + string.Join(", ", parts.ToArray()) + "]";
		}
		List<string> fields = new List<string>();
		foreach (FieldInfo f in SerializedFields(type)) fields.Add(f.Name + ": " + Format(f.GetValue(v), depth + 1));
		return "{" + string.Join(", ", fields.ToArray()) + "}";
	}

	/// <summary>
	/// These count as empty: null, a destroyed engine object, an empty string, an empty collection,
	/// or a value type equal to its default (0, false, Vector3.zero). Any other reference object
	/// never counts as empty.
	/// </summary>
	static bool IsDefault(object v)
	{
		if (v == null) return true;
		UnityEngine.Object uo = v as UnityEngine.Object;
		if ((object)uo != null) return !uo;
		if (v is string) return ((string)v).Length == 0;
		ICollection c = v as ICollection;
		if (c != null) return c.Count == 0;
		Type t = v.GetType();
		return t.IsValueType && v.Equals(Activator.CreateInstance(t));
	}
}
