// Stand-in for the Unity engine (UnityEngine): the game data reader (JSON prefabs, assets, text and scenes under Engine.DataRoot) and the object copier behind Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
	internal static class GameData
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		static Dictionary<string, Type> types;
		/// <summary>
		/// Only files with these extensions are found under Resources, and only .txt becomes a
		/// TextAsset, unlike Unity, which also reads .json, .bytes, .xml, .csv and other text
		/// extensions as TextAsset.
		/// </summary>
		static readonly string[] extensions = { ".prefab", ".asset", ".txt" };
		static readonly JsonDocumentOptions jsonOptions = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };

		class Context
		{
			public string file;
			public bool asset;
			public readonly List<GameObject> roots = new List<GameObject>();
			public readonly List<KeyValuePair<Object, JsonElement>> fills = new List<KeyValuePair<Object, JsonElement>>();
		}

		internal static void ClearCache() { cache.Clear(); }

		static string ResourcesDir { get { return Path.Combine(Engine.DataRoot, "Assets", "Resources"); } }

		// Resolves a relative path under baseDir, matching each part whatever its case.
		static string Resolve(string baseDir, string relative)
		{
			string current = baseDir;
			foreach (string part in relative.Split('/', '\\'))
			{
				if (part.Length == 0) continue;
				string exact = Path.Combine(current, part);
				if (Directory.Exists(exact) || File.Exists(exact)) { current = exact; continue; }
				if (!Directory.Exists(current)) return null;
				current = Directory.EnumerateFileSystemEntries(current).FirstOrDefault(e => string.Equals(Path.GetFileName(e), part, StringComparison.OrdinalIgnoreCase));
				if (current == null) return null;
			}
			return current;
		}

		static string FindFile(string dir, string name, string[] exts)
		{
			if (dir == null || !Directory.Exists(dir)) return null;
			foreach (string ext in exts)
			{
				string exact = Path.Combine(dir, name + ext);
				if (File.Exists(exact)) return exact;
			}
			foreach (string ext in exts)
				foreach (string f in Directory.EnumerateFiles(dir))
					if (string.Equals(Path.GetFileName(f), name + ext, StringComparison.OrdinalIgnoreCase)) return f;
			return null;
		}

		static string FindResource(string path)
		{
			path = path.Replace('\\', '/').Trim('/');
			int slash = path.LastIndexOf('/');
			string dir = slash < 0 ? ResourcesDir : Resolve(ResourcesDir, path.Substring(0, slash));
			return FindFile(dir, path.Substring(slash + 1), extensions);
		}

		internal static string ScenePath(string name)
		{
			// A scene is found by name as a .scene file in Assets/Scenes, unlike Unity, whose
			// scene files end in .unity and which loads only scenes listed in the build settings.
			return FindFile(Path.Combine(Engine.DataRoot, "Assets", "Scenes"), name, new[] { ".scene" });
		}

		internal static Object Load(string path, Type type)
		{
			string file = FindResource(path);
			return file == null ? null : Adapt(LoadFile(file), type);
		}

		// Every asset of the type in the folder and its subfolders (as Unity does), or the one file the path names.
		internal static Object[] LoadAll(string path, Type type)
		{
			string dir = Resolve(ResourcesDir, path.Replace('\\', '/').Trim('/'));
			if (dir == null || !Directory.Exists(dir))
			{
				Object single = Load(path, type);
				return single != null ? new[] { single } : new Object[0];
			}
			List<Object> list = new List<Object>();
			foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
			{
				if (!extensions.Contains(Path.GetExtension(f).ToLowerInvariant())) continue;
				Object o = Adapt(LoadFile(f), type);
				if (o != null) list.Add(o);
			}
			return list.ToArray();
		}

		static Object Adapt(Object o, Type type)
		{
			if (o == null) return null;
			if (type.IsInstanceOfType(o)) return o;
			GameObject go = o as GameObject;
			if (go != null && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			Component c = o as Component;
			if (c != null && type == typeof(GameObject)) return c.gameObject;
			return null;
		}

		static Object LoadFile(string file)
		{
			Object o;
			if (cache.TryGetValue(file, out o)) return o;
			string name = Path.GetFileNameWithoutExtension(file);
			string ext = Path.GetExtension(file).ToLowerInvariant();
			if (ext == ".txt")
			{
				TextAsset t = new TextAsset();
				t.name = name;
				t.content = File.ReadAllText(file);
				cache[file] = t;
				return t;
			}
			Context ctx = new Context { file = file, asset = true };
			using (JsonDocument doc = Parse(file))
			{
				JsonElement e = doc.RootElement;
				Engine.loading++;
				try
				{
					if (ext == ".asset")
					{
						Type type = FindType(Str(e, "type", ctx), ctx);
						if (!typeof(ScriptableObject).IsAssignableFrom(type)) throw Error(ctx, "'" + type.Name + "' is not a ScriptableObject");
						o = (Object)New(type);
						o.name = name;
						cache[file] = o;
						Fill(o, e, ctx, "type");
						object enabled;
						Messages.TryInvoke(o, "OnEnable", null, out enabled); // as Unity does when it loads a ScriptableObject
					}
					else
					{
						GameObject root = Build(e, null, ctx);
						if (!e.TryGetProperty("name", out _)) root.name = name;
						cache[file] = root;
						FillAll(ctx);
						o = root;
					}
				}
				finally { Engine.loading--; }
			}
			return o;
		}

		internal static void LoadScene(string file)
		{
			Context ctx = new Context { file = file };
			using (JsonDocument doc = Parse(file))
			{
				Engine.loading++;
				try
				{
					foreach (JsonProperty p in doc.RootElement.EnumerateObject())
					{
						if (p.Name != "objects") throw Error(ctx, "unknown key '" + p.Name + "'");
						foreach (JsonElement e in p.Value.EnumerateArray()) Build(e, null, ctx);
					}
					FillAll(ctx);
				}
				finally { Engine.loading--; }
			}
			foreach (GameObject root in ctx.roots) Engine.Refresh(root);
		}

		static JsonDocument Parse(string file)
		{
			// Prefabs, assets and scenes are read here as JSON, with comments and trailing commas
			// allowed, unlike Unity, which stores them in its own YAML-based serialization format.
			try { return JsonDocument.Parse(File.ReadAllText(file), jsonOptions); }
			catch (JsonException e) { throw new InvalidDataException(file + ": " + e.Message, e); }
		}

		static Exception Error(Context ctx, string message) { return new InvalidDataException(ctx.file + ": " + message); }

		static string Str(JsonElement e, string key, Context ctx)
		{
			// The first "type" names the class; a second one (or "@type") is a field of that name.
			if (e.ValueKind == JsonValueKind.Object)
				foreach (JsonProperty p in e.EnumerateObject())
					if (p.Name == key && p.Value.ValueKind == JsonValueKind.String) return p.Value.GetString();
			throw Error(ctx, "missing \"" + key + "\"");
		}

		static GameObject Build(JsonElement e, Transform parent, Context ctx)
		{
			JsonElement v;
			GameObject go = new GameObject(e.TryGetProperty("name", out v) ? v.GetString() : "GameObject", !ctx.asset);
			go.isAsset = ctx.asset;
			if (parent != null) go.transform.AttachQuiet(parent);
			else ctx.roots.Add(go);
			foreach (JsonProperty p in e.EnumerateObject())
			{
				switch (p.Name)
				{
					case "name": break;
					case "tag": go.tag = p.Value.GetString(); break;
					case "layer": go.layer = p.Value.GetInt32(); break;
					case "active": go.active = p.Value.GetBoolean(); break;
					case "position": go.transform.localPosition = (Vector3)Convert(p.Value, typeof(Vector3), ctx, 0); break;
					case "scale": go.transform.localScale = (Vector3)Convert(p.Value, typeof(Vector3), ctx, 0); break;
					case "rotation": go.transform.localEulerAngles = (Vector3)Convert(p.Value, typeof(Vector3), ctx, 0); break;
					case "components":
						foreach (JsonElement c in p.Value.EnumerateArray())
						{
							Type type = FindType(Str(c, "type", ctx), ctx);
							if (!typeof(Component).IsAssignableFrom(type) || type == typeof(Transform)) throw Error(ctx, "'" + type.Name + "' is not a component that can be listed");
							ctx.fills.Add(new KeyValuePair<Object, JsonElement>(go.AddComponent(type), c));
						}
						break;
					case "children":
						foreach (JsonElement c in p.Value.EnumerateArray()) Build(c, go.transform, ctx);
						break;
					default: throw Error(ctx, "unknown key '" + p.Name + "' on object '" + go.name + "'");
				}
			}
			return go;
		}

		static void FillAll(Context ctx)
		{
			foreach (KeyValuePair<Object, JsonElement> f in ctx.fills) Fill(f.Key, f.Value, ctx, "type");
		}

		static void Fill(object target, JsonElement e, Context ctx, string skip)
		{
			Type type = target.GetType();
			if (e.ValueKind != JsonValueKind.Object) throw Error(ctx, "an object is needed for " + type.Name);
			HashSet<string> given = new HashSet<string>();
			bool skipped = false;
			foreach (JsonProperty p in e.EnumerateObject())
			{
				if (p.Name == skip && !skipped) { skipped = true; continue; }
				string fieldName = p.Name.StartsWith("@") ? p.Name.Substring(1) : p.Name; // "@type": a field named like the class key
				given.Add(fieldName);
				FieldInfo f = Fields(type).FirstOrDefault(x => x.Name == fieldName);
				if (f != null) { f.SetValue(target, Convert(p.Value, f.FieldType, ctx, 0)); continue; }
				if (p.Name == "enabled" && target is Behaviour) { ((Behaviour)target).enabled = p.Value.GetBoolean(); continue; }
				PropertyInfo prop = type.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public);
				if (prop != null && prop.CanWrite && prop.DeclaringType.Assembly == typeof(Object).Assembly) { prop.SetValue(target, Convert(p.Value, prop.PropertyType, ctx, 0)); continue; }
				if (p.Name == "name" && target is ScriptableObject) { ((Object)target).name = p.Value.GetString(); continue; }
				throw Error(ctx, "unknown field '" + p.Name + "' of " + type.Name);
			}
			FillDefaults(target, given, 0);
		}

		// As Unity's serializer does: strings "", arrays and lists empty, [Serializable] classes a new instance.
		static void FillDefaults(object target, HashSet<string> given, int depth)
		{
			foreach (FieldInfo f in Fields(target.GetType()))
			{
				if ((given != null && given.Contains(f.Name)) || f.GetValue(target) != null) continue;
				object d = Default(f.FieldType, depth);
				if (d != null) f.SetValue(target, d);
			}
		}

		static object Default(Type t, int depth)
		{
			if (t == typeof(string)) return "";
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			if (IsList(t)) return Activator.CreateInstance(t);
			if (IsSerializableClass(t) && depth < 7)
			{
				object o = New(t);
				FillDefaults(o, null, depth + 1);
				return o;
			}
			return null;
		}

		static object Convert(JsonElement v, Type t, Context ctx, int depth)
		{
			try { return ConvertValue(v, t, ctx, depth); }
			catch (InvalidDataException) { throw; }
			catch (Exception e) when (e is InvalidOperationException || e is FormatException || e is ArgumentException || e is OverflowException)
			{
				throw Error(ctx, "cannot read " + v.GetRawText() + " as " + t.Name + " (" + e.Message + ")");
			}
		}

		static object ConvertValue(JsonElement v, Type t, Context ctx, int depth)
		{
			if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (typeof(Object).IsAssignableFrom(t)) return Reference(v, t, ctx);
			if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			if (t == typeof(bool)) return v.ValueKind == JsonValueKind.Number ? v.GetDouble() != 0 : v.GetBoolean();
			if (t.IsEnum)
			{
				if (v.ValueKind == JsonValueKind.Number) return Enum.ToObject(t, v.GetInt64());
				long bits = 0;
				foreach (string part in v.GetString().Split('|', ','))
					if (part.Trim().Length > 0) bits |= System.Convert.ToInt64(Enum.Parse(t, part.Trim(), true));
				return Enum.ToObject(t, bits);
			}
			if (t.IsPrimitive) return System.Convert.ChangeType(v.ValueKind == JsonValueKind.String ? double.Parse(v.GetString(), System.Globalization.CultureInfo.InvariantCulture) : v.GetDouble(), t);
			if (t.IsArray)
			{
				Type el = t.GetElementType();
				JsonElement[] items = v.EnumerateArray().ToArray();
				Array a = Array.CreateInstance(el, items.Length);
				for (int i = 0; i < items.Length; i++) a.SetValue(Convert(items[i], el, ctx, depth + 1), i);
				return a;
			}
			if (IsList(t))
			{
				IList list = (IList)Activator.CreateInstance(t);
				foreach (JsonElement item in v.EnumerateArray()) list.Add(Convert(item, t.GetGenericArguments()[0], ctx, depth + 1));
				return list;
			}
			if (t.IsValueType && v.ValueKind == JsonValueKind.Array)
			{
				JsonElement[] items = v.EnumerateArray().ToArray();
				ConstructorInfo ctor = t.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == items.Length && c.GetParameters().All(p => p.ParameterType.IsPrimitive));
				if (ctor == null) throw Error(ctx, "no " + t.Name + " of " + items.Length + " numbers");
				ParameterInfo[] ps = ctor.GetParameters();
				return ctor.Invoke(ps.Select((p, i) => System.Convert.ChangeType(items[i].GetDouble(), p.ParameterType)).ToArray());
			}
			if ((t.IsValueType || IsSerializableClass(t)) && v.ValueKind == JsonValueKind.Object && depth < 20)
			{
				object o = New(t);
				Fill(o, v, ctx, null);
				return o;
			}
			throw Error(ctx, "cannot read " + v.GetRawText() + " as " + t.Name);
		}

		static Object Reference(JsonElement v, Type t, Context ctx)
		{
			JsonElement path;
			Object found = null;
			string what = v.GetRawText();
			if (v.ValueKind == JsonValueKind.Object && v.TryGetProperty("asset", out path))
			{
				string file = FindResource(path.GetString());
				if (file == null) throw Error(ctx, "no asset " + what);
				found = Adapt(LoadFile(file), t);
			}
			else if (v.ValueKind == JsonValueKind.Object && v.TryGetProperty("object", out path))
			{
				GameObject go = FindObject(ctx, path.GetString());
				if (go == null) throw Error(ctx, "no object " + what + " in this file");
				found = Adapt(go, t);
			}
			else throw Error(ctx, "a reference {\"asset\": path} or {\"object\": path} is needed for " + t.Name + ", not " + what);
			if (found == null) throw Error(ctx, what + " has no " + t.Name);
			return found;
		}

		static GameObject FindObject(Context ctx, string path)
		{
			path = path.Trim('/');
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			foreach (GameObject root in ctx.roots)
			{
				if (root.name != first) continue;
				Transform t = slash < 0 ? root.transform : root.transform.Find(path.Substring(slash + 1));
				if (t != null) return t.gameObject;
			}
			foreach (GameObject root in ctx.roots)
			{
				Transform t = root.transform.Find(path);
				if (t != null) return t.gameObject;
			}
			return null;
		}

		static Type FindType(string name, Context ctx)
		{
			Type t;
			if (types != null && types.TryGetValue(name, out t)) return t;
			types = new Dictionary<string, Type>();
			try { Assembly.Load("ShatteredPlanet"); } catch (Exception) { }
			Assembly stubs = typeof(Object).Assembly;
			IEnumerable<Assembly> asms = AppDomain.CurrentDomain.GetAssemblies()
				.Where(a => a == stubs || a.GetReferencedAssemblies().Any(r => r.Name == stubs.GetName().Name))
				.OrderBy(a => a.GetName().Name == "ShatteredPlanet" ? 0 : a == stubs ? 1 : 2);
			foreach (Assembly a in asms)
			{
				Type[] all;
				try { all = a.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types.Where(x => x != null).ToArray(); }
				foreach (Type x in all)
					if (typeof(Object).IsAssignableFrom(x) && !x.IsAbstract)
					{
						types.TryAdd(x.Name, x);
						types.TryAdd(x.FullName, x);
					}
			}
			if (types.TryGetValue(name, out t)) return t;
			throw Error(ctx, "unknown type '" + name + "'");
		}

		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		static bool IsSerializableClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
				&& t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType;
		}

		internal static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && !IsList(t.GetElementType()) && IsSerializable(t.GetElementType());
			if (IsList(t)) { Type el = t.GetGenericArguments()[0]; return !el.IsArray && !IsList(el) && IsSerializable(el); }
			if (t.IsValueType) return !t.IsGenericType && !t.IsPointer;
			return IsSerializableClass(t);
		}

		// The serialized fields: public or [SerializeField], not static, const, readonly or [NonSerialized]; every field for the engine's and plugins' own classes.
		internal static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] found;
			if (fieldCache.TryGetValue(type, out found)) return found;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && !IsEngineBase(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					bool own = t.Assembly == typeof(Object).Assembly;
					if (f.IsInitOnly || f.IsNotSerialized || (!own && f.IsDefined(typeof(CompilerGeneratedAttribute), false)) || !IsSerializable(f.FieldType)) continue;
					if (f.IsPublic || own || f.IsDefined(typeof(SerializeField), false)) list.Add(f);
				}
			found = list.ToArray();
			fieldCache[type] = found;
			return found;
		}

		static bool IsEngineBase(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(GameObject);
		}

		internal static object New(Type t)
		{
			if (t.IsValueType) return Activator.CreateInstance(t);
			try { return Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
		}
	}

	// Instantiate: deep copy of a GameObject tree or an asset.
	internal static class Cloner
	{
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			Component comp = original as Component;
			GameObject go = comp != null ? comp.gameObject : original as GameObject;
			if (go == null)
			{
				Object copy = (Object)GameData.New(original.GetType());
				CopyFields(original, copy, map, 0);
				if (original is TextAsset) ((TextAsset)copy).content = ((TextAsset)original).content;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject root;
			Engine.loading++;
			try
			{
				root = CopyTree(go, null, map);
				foreach (KeyValuePair<object, object> pair in map.ToArray())
				{
					if (pair.Key is Transform || !(pair.Key is Component)) continue;
					CopyFields(pair.Key, pair.Value, map, 0);
					if (pair.Key is Behaviour) ((Behaviour)pair.Value).enabled = ((Behaviour)pair.Key).enabled;
				}
				root.name = go.name + "(Clone)";
				root.transform.localPosition = position ?? go.transform.position;
				root.transform.localRotation = rotation ?? go.transform.rotation;
			}
			finally { Engine.loading--; }
			Engine.Refresh(root);
			return comp != null ? (Object)map[comp] : root;
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			GameObject c = new GameObject(src.name);
			c.tag = src.tag;
			c.layer = src.layer;
			c.active = src.activeSelf;
			map[src] = c;
			map[src.transform] = c.transform;
			c.transform.localPosition = src.transform.localPosition;
			c.transform.localRotation = src.transform.localRotation;
			c.transform.localScale = src.transform.localScale;
			if (parent != null) c.transform.AttachQuiet(parent);
			foreach (Component k in src.components)
				if (!(k is Transform) && !k.destroyed) map[k] = c.AddComponent(k.GetType());
			foreach (Transform child in src.transform.children) CopyTree(child.gameObject, c.transform, map);
			return c;
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
		{
			foreach (FieldInfo f in GameData.Fields(src.GetType())) f.SetValue(dst, Copy(f.GetValue(src), map, depth));
		}

		static object Copy(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			object mapped;
			if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
			if (v is Array)
			{
				Array a = (Array)v;
				Array copy = Array.CreateInstance(v.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (v is IList)
			{
				IList list = (IList)GameData.New(v.GetType());
				foreach (object item in (IList)v) list.Add(Copy(item, map, depth + 1));
				return list;
			}
			if (depth > 20) return null;
			object o = GameData.New(v.GetType());
			CopyFields(v, o, map, depth + 1);
			return o;
		}
	}
}
