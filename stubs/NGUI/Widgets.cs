// Stand-in for NGUI: the widgets (UIWidget, UILabel, UISprite, UITexture), UIPanel, UIRoot, UISlider and UIScrollBar. They hold their values; nothing is drawn.
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int depth;

	public float alpha { get { return color.a; } set { color.a = value; } }

	// As NGUI's base widget does: whole-pixel position, whole-pixel size (the scale is the size in pixels).
	public virtual void MakePixelPerfect()
	{
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), Mathf.Round(p.z));
		Vector3 s = transform.localScale;
		transform.localScale = new Vector3(Mathf.Round(s.x), Mathf.Round(s.y), 1f);
	}
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public string spriteName = "";
}

public class UITexture : UIWidget
{
	public Material material;
	[SerializeField] Texture mTexture;

	// The material's texture when there is a material, as NGUI draws it.
	public Texture mainTexture
	{
		get { return material != null ? material.mainTexture : mTexture; }
		set { mTexture = value; if (material != null) material.mainTexture = value; }
	}

	public override void MakePixelPerfect()
	{
		Texture2D tex = mainTexture as Texture2D;
		if (tex != null) transform.localScale = new Vector3(tex.width, tex.height, 1f);
		base.MakePixelPerfect();
	}
}

public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
	// Clipped area in the panel's own space: centre x, y and size z, w (size 0: the screen).
	public Vector4 clipRange;

	// NGUI rebuilds its draw buffers here; nothing is drawn in the stand-in.
	public void Refresh() { }
}

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;

	void Start() { Update(); }

	// One unit of the UI is one pixel of a screen manualHeight high (the UI camera shows 2 units).
	void Update()
	{
		if (manualHeight > 0)
		{
			float size = 2f / manualHeight;
			transform.localScale = new Vector3(size, size, size);
		}
	}
}

public class UISlider : MonoBehaviour
{
	[SerializeField] float rawValue = 1f;

	public float sliderValue { get { return rawValue; } set { rawValue = Mathf.Clamp01(value); } }
}

public class UIScrollBar : MonoBehaviour
{
	public float scrollValue;
	public float barSize = 1f;
}
