// Stand-in for the Unity engine (UnityEngine): Resources, reading the game data under Engine.DataRoot/Assets/Resources.
using System;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type systemTypeInstance) { return GameData.Load(path, systemTypeInstance); }
		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
		public static Object[] LoadAll(string path, Type systemTypeInstance) { return GameData.LoadAll(path, systemTypeInstance); }
		/// <summary>
		/// Does nothing here; Unity unloads the asset from memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { done = true }; }
	}
}
