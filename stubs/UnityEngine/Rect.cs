// Stand-in for the Unity engine (UnityEngine): Rect and LayerMask (layer names by a fixed table).
namespace UnityEngine
{
	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

		public override string ToString() { return string.Format(Mathf.Inv, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height); }
	}

	public struct LayerMask
	{
		[SerializeField] int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int mask) { LayerMask m = new LayerMask(); m.m_Mask = mask; return m; }

		/// <summary>
		/// Layer names come from this fixed table; Unity reads them from the project's settings.
		/// </summary>
		static readonly string[] Layers = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Ground", "UIItems" };

		public static int NameToLayer(string layerName) { return System.Array.IndexOf(Layers, layerName); }

		public override string ToString() { return m_Mask.ToString(); }
	}
}
