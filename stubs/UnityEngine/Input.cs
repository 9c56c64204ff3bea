// Stand-in for the Unity engine (UnityEngine): Input and KeyCode (set by the player for one frame), Camera, GUILayout.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
	}

	public static class Input
	{
		static bool nextDown, down, wasDown;
		static readonly HashSet<KeyCode> nextKeys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get; private set; }
		/// <summary>
		/// Always zero here; Unity reports the device's accelerometer.
		/// </summary>
		public static Vector3 acceleration { get { return Vector3.zero; } }

		public static void SetMouse(bool down, Vector3 screenPosition) { nextDown = down; mousePosition = screenPosition; }
		public static void SetKey(KeyCode key) { nextKeys.Add(key); }

		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyDown(string name)
		{
			KeyCode key;
			if (name.Length == 1 && char.IsDigit(name[0])) name = "Alpha" + name;
			// An unknown key name gives false here, while Unity throws an ArgumentException.
			return Enum.TryParse(name, true, out key) && keys.Contains(key);
		}
		/// <summary>
		/// Only button 0 is tracked; Unity also reports buttons 1 and 2.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && down; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down && !wasDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !down && wasDown; }

		internal static void NextFrame()
		{
			wasDown = down;
			down = nextDown;
			nextDown = false;
			keys.Clear();
			keys.UnionWith(nextKeys);
			nextKeys.Clear();
		}
		internal static void Reset()
		{
			nextDown = down = wasDown = false;
			keys.Clear();
			nextKeys.Clear();
			mousePosition = Vector3.zero;
		}
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public RenderTexture targetTexture;

		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Camera c in allCameras)
				{
					if (c.tag == "MainCamera") return c;
					if (first == null) first = c;
				}
				// With no enabled camera tagged MainCamera, this gives the first enabled camera,
				// while Unity gives null.
				return first;
			}
		}
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> list = new List<Camera>();
				foreach (GameObject go in Engine.AllLive())
					if (go.activeInHierarchy)
						foreach (Component c in go.components)
							if (c is Camera && ((Camera)c).enabled) list.Add((Camera)c);
				return list.ToArray();
			}
		}

		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		float UnitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }

		/// <summary>
		/// Treats every camera as orthographic and unrotated, looking along +z; Unity uses the
		/// camera's own projection and rotation.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
		}
		public void Render() { }
	}

	public sealed class GUILayoutOption
	{
		internal GUILayoutOption() { }
	}

	public static class GUILayout
	{
		static string clicked, pending;

		public static void Click(string label) { pending = label; }
		internal static void NextFrame() { clicked = pending; pending = null; }
		internal static void EndFrame() { clicked = null; }
		internal static void Reset() { clicked = pending = null; }

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			if (clicked == null || clicked != text) return false;
			clicked = null;
			return true;
		}
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption(); }
		public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption(); }
	}
}
