// Stand-in for NGUI: the button scripts (UIButtonColor, UIButton, UIImageButton, UIButtonMessage, UIButtonTween) and UIInputSaved. They react to the messages NGUI's camera sends (OnClick, OnPress, OnHover, OnInput).
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public GameObject tweenTarget;
	public Color hover = new Color(0.6f, 1f, 0.2f, 1f);
	public Color pressed = Color.gray;
	public float duration = 0.2f;

	[System.NonSerialized] protected Color mColor;
	[System.NonSerialized] protected bool mStarted;

	// The target widget's own colour, kept the first time it is needed.
	protected void Init()
	{
		if (mStarted) return;
		mStarted = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		UIWidget w = tweenTarget.GetComponent<UIWidget>();
		if (w == null) w = tweenTarget.GetComponentInChildren<UIWidget>();
		mColor = w != null ? w.color : Color.white;
	}

	void Start() { Init(); }

	public virtual void OnHover(bool isOver)
	{
		if (!enabled) return;
		Init();
		TweenColor.Begin(tweenTarget, duration, isOver ? hover : mColor);
	}

	public virtual void OnPress(bool isPressed)
	{
		if (!enabled) return;
		Init();
		TweenColor.Begin(tweenTarget, duration, isPressed ? pressed : mColor);
	}
}

// A button is enabled while its collider is (NGUI's camera only clicks colliders); disabled, it takes the disabled colour.
public class UIButton : UIButtonColor
{
	public Color disabledColor = Color.gray;

	public bool isEnabled
	{
		get { Collider col = collider; return col != null && col.enabled; }
		set
		{
			Collider col = collider;
			if (col == null || col.enabled == value) return;
			col.enabled = value;
			Init();
			TweenColor.Begin(tweenTarget, 0.15f, value ? mColor : disabledColor);
		}
	}

	public override void OnHover(bool isOver) { if (isEnabled) base.OnHover(isOver); }
	public override void OnPress(bool isPressed) { if (isEnabled) base.OnPress(isPressed); }
}

public class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;

	void OnEnable()
	{
		if (target == null) target = GetComponentInChildren<UISprite>();
		UpdateImage();
	}

	void UpdateImage()
	{
		if (target == null) return;
		Collider col = collider;
		SetSprite(col != null && col.enabled ? normalSprite : disabledSprite);
	}

	void SetSprite(string sprite)
	{
		target.spriteName = sprite;
		target.MakePixelPerfect();
	}

	void OnHover(bool isOver) { if (target != null && collider.enabled) SetSprite(isOver ? hoverSprite : normalSprite); }

	void OnPress(bool isPressed)
	{
		if (target == null) return;
		if (isPressed) SetSprite(pressedSprite);
		else UpdateImage();
	}
}

// Sends functionName to target (this object when none), with this object as the argument, as NGUI does.
public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, OnDoubleClick }

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;
	public bool includeChildren;

	void OnHover(bool isOver)
	{
		if (enabled && ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut))) Send();
	}

	void OnPress(bool isPressed)
	{
		if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease))) Send();
	}

	void OnClick() { if (enabled && trigger == Trigger.OnClick) Send(); }

	void OnDoubleClick() { if (enabled && trigger == Trigger.OnDoubleClick) Send(); }

	void Send()
	{
		if (string.IsNullOrEmpty(functionName)) return;
		if (target == null) target = gameObject;
		if (includeChildren)
		{
			foreach (Transform t in target.GetComponentsInChildren<Transform>())
				t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
		else target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

// On click, plays the tweens of its group on the target (this object when none).
public class UIButtonTween : MonoBehaviour
{
	public enum Direction { Reverse = -1, Toggle = 0, Forward = 1 }

	public GameObject tweenTarget;
	public int tweenGroup;
	public Direction playDirection = Direction.Forward;
	public bool resetOnPlay;
	public bool includeChildren;

	void OnClick() { if (enabled) Play(true); }

	public void Play(bool forward)
	{
		GameObject go = tweenTarget == null ? gameObject : tweenTarget;
		if (!go.activeInHierarchy) return;
		if (playDirection == Direction.Reverse) forward = !forward;
		foreach (UITweener tw in go.GetComponentsInChildren<UITweener>())
		{
			if (tw.tweenGroup != tweenGroup || (!includeChildren && tw.gameObject != go)) continue;
			if (playDirection == Direction.Toggle) tw.Toggle();
			else
			{
				if (resetOnPlay) tw.Reset();
				tw.Play(forward);
			}
		}
	}
}

// A text input whose text is kept in PlayerPrefs under playerPrefsField. Typed text arrives as OnInput messages ('\b' erases).
public class UIInputSaved : MonoBehaviour
{
	public UILabel label;
	public string playerPrefsField;
	public int maxChars;

	[SerializeField] string mDefaultText = "";
	[SerializeField] string mText = "";

	// Shown while nothing is typed.
	public string defaultText
	{
		get { return mDefaultText; }
		set
		{
			if (label != null && label.text == mDefaultText) label.text = value;
			mDefaultText = value;
		}
	}

	// What was typed; until then, what the label shows.
	public string text
	{
		get { return !string.IsNullOrEmpty(mText) || label == null ? mText : label.text; }
		set
		{
			mText = value ?? "";
			if (label != null) label.text = mText.Length > 0 ? mText : mDefaultText;
			if (!string.IsNullOrEmpty(playerPrefsField)) PlayerPrefs.SetString(playerPrefsField, mText);
		}
	}

	void Start()
	{
		if (label == null) label = GetComponentInChildren<UILabel>();
		if (!string.IsNullOrEmpty(playerPrefsField) && PlayerPrefs.HasKey(playerPrefsField)) text = PlayerPrefs.GetString(playerPrefsField);
	}

	void OnInput(string input)
	{
		string s = mText;
		foreach (char c in input)
		{
			if (c == '\b') { if (s.Length > 0) s = s.Substring(0, s.Length - 1); }
			else if (c >= ' ' && (maxChars <= 0 || s.Length < maxChars)) s += c;
		}
		text = s;
	}
}
