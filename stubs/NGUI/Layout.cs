// Stand-in for NGUI: layout and scrolling (UIGrid, UIDraggablePanel, UICenterOnChild) and NGUITools. Widget sizes are their scales, as in NGUI 2.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow;
	public bool sorted;
	public bool hideInactive = true;

	[System.NonSerialized] bool mStarted;

	void Start()
	{
		mStarted = true;
		Reposition();
	}

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	// Lays the children out in cells, left to right and top to bottom (before Start: on Start).
	public void Reposition()
	{
		if (!mStarted)
		{
			repositionNow = true;
			return;
		}
		List<Transform> list = new List<Transform>();
		foreach (Transform t in transform) if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		if (sorted) list.Sort((a, b) => string.Compare(a.name, b.name));
		int x = 0, y = 0;
		foreach (Transform t in list)
		{
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal ? new Vector3(cellWidth * x, -cellHeight * y, z) : new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}

// A panel whose content moves within its clip area (scale: the axes it moves along).
public class UIDraggablePanel : MonoBehaviour
{
	public Vector3 scale = new Vector3(0f, 1f, 0f);

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel p = panel;
		if (p == null) return;
		Vector4 cr = p.clipRange;
		cr.x -= relative.x;
		cr.y -= relative.y;
		p.clipRange = cr;
	}

	// Brings the content back inside the clip area: at once, or springing there.
	public bool RestrictWithinBounds(bool instant)
	{
		Vector3 min, max;
		if (!ContentBounds(out min, out max)) return false;
		Vector4 cr = ClipArea();
		Vector3 c = new Vector3(Constrain(min.x, max.x, cr.x, cr.z), Constrain(min.y, max.y, cr.y, cr.w), 0f);
		if (c.sqrMagnitude <= 0.000001f) return false;
		if (instant) MoveRelative(c);
		else SpringPanel.Begin(gameObject, transform.localPosition + c, 13f);
		return true;
	}

	// Puts the content's top-left corner at the clip area's top-left corner.
	public void ResetPosition()
	{
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null) sp.enabled = false;
		Vector3 min, max;
		if (!ContentBounds(out min, out max) || min.x == max.x || min.y == max.y) return;
		Vector4 cr = ClipArea();
		float ox = min.x + cr.z * 0.5f, oy = max.y - cr.w * 0.5f;
		MoveRelative(new Vector3(scale.x != 0f ? cr.x - ox : 0f, scale.y != 0f ? cr.y - oy : 0f, 0f));
	}

	Vector4 ClipArea()
	{
		UIPanel p = panel;
		Vector4 cr = p != null ? p.clipRange : new Vector4(0f, 0f, 0f, 0f);
		if (cr.z <= 0f) cr.z = Screen.width;
		if (cr.w <= 0f) cr.w = Screen.height;
		return cr;
	}

	// The active widgets' rectangles (centred on them, scale-sized) in the panel's space.
	bool ContentBounds(out Vector3 min, out Vector3 max)
	{
		min = new Vector3(float.MaxValue, float.MaxValue, 0f);
		max = new Vector3(float.MinValue, float.MinValue, 0f);
		bool any = false;
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
		{
			Vector3 a = NGUITools.ToAncestor(transform, w.transform, new Vector3(-0.5f, -0.5f, 0f));
			Vector3 b = NGUITools.ToAncestor(transform, w.transform, new Vector3(0.5f, 0.5f, 0f));
			min = new Vector3(Mathf.Min(min.x, Mathf.Min(a.x, b.x)), Mathf.Min(min.y, Mathf.Min(a.y, b.y)), 0f);
			max = new Vector3(Mathf.Max(max.x, Mathf.Max(a.x, b.x)), Mathf.Max(max.y, Mathf.Max(a.y, b.y)), 0f);
			any = true;
		}
		return any;
	}

	// NGUI's ConstrainRect on one axis: the move that brings [min, max] inside the area (or the area inside it when larger).
	static float Constrain(float min, float max, float center, float size)
	{
		float lo = center - size * 0.5f, hi = center + size * 0.5f;
		float extra = (max - min) - size;
		if (extra > 0f)
		{
			lo -= extra;
			hi += extra;
		}
		float offset = 0f;
		if (min < lo) offset += lo - min;
		if (max > hi) offset -= max - hi;
		return offset;
	}
}

// Springs the draggable panel above it so that the child nearest the clip area's centre is centred.
public class UICenterOnChild : MonoBehaviour
{
	public float springStrength = 8f;
	public SpringPanel.OnFinished onFinished;

	[System.NonSerialized] GameObject mCenteredObject;

	public GameObject centeredObject { get { return mCenteredObject; } }

	void OnEnable() { Recenter(); }

	public void Recenter()
	{
		UIDraggablePanel drag = null;
		for (Transform t = transform; t != null && drag == null; t = t.parent) drag = t.GetComponent<UIDraggablePanel>();
		if (drag == null)
		{
			Debug.LogWarning("UICenterOnChild requires UIDraggablePanel on a parent object in order to work (" + name + ")");
			enabled = false;
			return;
		}
		UIPanel panel = drag.panel;
		if (panel == null) return;
		Transform dt = panel.transform;
		Vector3 center = new Vector3(panel.clipRange.x, panel.clipRange.y, 0f);
		Transform closest = null;
		float best = float.MaxValue;
		foreach (Transform t in transform)
		{
			if (!t.gameObject.activeInHierarchy) continue;
			float d = (NGUITools.ToAncestor(dt, t, Vector3.zero) - center).sqrMagnitude;
			if (d < best)
			{
				best = d;
				closest = t;
			}
		}
		if (closest == null)
		{
			mCenteredObject = null;
			return;
		}
		mCenteredObject = closest.gameObject;
		Vector3 offset = NGUITools.ToAncestor(dt, closest, Vector3.zero) - center;
		if (drag.scale.x == 0f) offset.x = 0f;
		if (drag.scale.y == 0f) offset.y = 0f;
		offset.z = 0f;
		SpringPanel.Begin(drag.gameObject, dt.localPosition - offset, springStrength).onFinished = onFinished;
	}
}

public static class NGUITools
{
	// Unparents a GameObject at once (so its parent's children no longer count it) and destroys it at the end of the frame.
	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		Object.Destroy(obj);
	}

	// A point of t's own space in the space of its ancestor (UI transforms are not rotated).
	internal static Vector3 ToAncestor(Transform ancestor, Transform t, Vector3 p)
	{
		for (; t != null && t != ancestor; t = t.parent)
		{
			Vector3 s = t.localScale;
			p = new Vector3(p.x * s.x, p.y * s.y, p.z * s.z) + t.localPosition;
		}
		return p;
	}
}
