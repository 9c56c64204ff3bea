// Stand-in for NGUI: Localization (the current language's `key = value` lines, kept in PlayerPrefs "Language") and UILocalize (puts a key's text on its label, or its sprite name on its sprite).
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour
{
	static Localization mInstance;

	// The one in the scene, else a new one kept across scenes.
	public static Localization instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = Object.FindObjectOfType(typeof(Localization)) as Localization;
				if (mInstance == null)
				{
					GameObject go = new GameObject("_Localization");
					DontDestroyOnLoad(go);
					mInstance = go.AddComponent<Localization>();
				}
			}
			return mInstance;
		}
	}

	public string startingLanguage = "English";
	// Language files by name; a language not listed is read with Resources.Load(name).
	public TextAsset[] languages;

	public Dictionary<string, string> mDictionary = new Dictionary<string, string>();
	[System.NonSerialized] string mLanguage;

	public string currentLanguage
	{
		get { return mLanguage; }
		set
		{
			if (mLanguage == value) return;
			startingLanguage = value;
			if (!string.IsNullOrEmpty(value))
			{
				if (languages != null)
					foreach (TextAsset asset in languages)
						if (asset != null && asset.name == value)
						{
							Load(asset);
							return;
						}
				TextAsset txt = Resources.Load(value, typeof(TextAsset)) as TextAsset;
				if (txt != null)
				{
					Load(txt);
					return;
				}
			}
			mDictionary.Clear();
		}
	}

	void Awake()
	{
		if (mInstance == null)
		{
			mInstance = this;
			DontDestroyOnLoad(gameObject);
			currentLanguage = PlayerPrefs.HasKey("Language") ? PlayerPrefs.GetString("Language") : startingLanguage;
			if (string.IsNullOrEmpty(mLanguage) && languages != null && languages.Length > 0) currentLanguage = languages[0].name;
		}
		else Destroy(gameObject);
	}

	void OnEnable() { if (mInstance == null) mInstance = this; }

	void OnDestroy() { if (mInstance == this) mInstance = null; }

	void Load(TextAsset asset)
	{
		mLanguage = asset.name;
		PlayerPrefs.SetString("Language", mLanguage);
		mDictionary = Read(asset.text);
		UILocalize.LocalizeAll();
	}

	// Lines `key = value`; `//` starts a comment line; `\n` in a value is a new line.
	static Dictionary<string, string> Read(string text)
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		foreach (string raw in text.Split('\n'))
		{
			string line = raw.Trim();
			if (line.StartsWith("//")) continue;
			int eq = line.IndexOf('=');
			if (eq <= 0) continue;
			string key = line.Substring(0, eq).Trim();
			if (key.Length > 0) dict[key] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
		}
		return dict;
	}

	// The text of the key in the current language; the key itself when it has none.
	public string Get(string key)
	{
		string val;
		return mDictionary.TryGetValue(key, out val) ? val : key;
	}

	public static string Localize(string key) { return instance != null ? instance.Get(key) : key; }
}

public class UILocalize : MonoBehaviour
{
	static readonly List<UILocalize> live = new List<UILocalize>();

	public string key;

	[System.NonSerialized] bool mStarted;

	void OnEnable()
	{
		live.Add(this);
		if (mStarted) Localize();
	}

	void OnDisable() { live.Remove(this); }

	void Start()
	{
		mStarted = true;
		Localize();
	}

	// Without a key, the label's text is the key (else the object's name).
	public void Localize()
	{
		Localization loc = Localization.instance;
		UIWidget w = GetComponent<UIWidget>();
		UILabel lbl = w as UILabel;
		UISprite sp = w as UISprite;
		if (string.IsNullOrEmpty(key) && lbl != null) key = lbl.text;
		string val = loc.Get(string.IsNullOrEmpty(key) ? name : key);
		if (lbl != null) lbl.text = val;
		else if (sp != null)
		{
			sp.spriteName = val;
			sp.MakePixelPerfect();
		}
	}

	// Every active UILocalize, when the language changes.
	internal static void LocalizeAll()
	{
		live.RemoveAll(l => !l);
		foreach (UILocalize l in live.ToArray()) if (l) l.Localize();
	}
}
