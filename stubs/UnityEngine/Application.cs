// Stand-in for the Unity engine (UnityEngine): Application, Debug, Time, Screen, Handheld, NetworkReachability.
using System;
using System.IO;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

	public static class Application
	{
		static string dataPath;
		internal static bool quitting;

		public static string loadedLevelName { get; internal set; } = "";
		public static string persistentDataPath
		{
			get { return dataPath ?? Path.Combine(Path.GetTempPath(), "ShatteredPlanet"); }
			set { dataPath = value; PlayerPrefs.ClearCache(); }
		}
		// The player's --server (e.g. http://127.0.0.1:8080): Ping and WWW go to that host; unset, no network.
		public static string server;
		public static NetworkReachability internetReachability { get { return server == null ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; } }

		public static void LoadLevel(string name) { Engine.pendingLevel = name; Engine.pendingOperation = null; }
		public static AsyncOperation LoadLevelAsync(string name)
		{
			LoadLevel(name);
			Engine.pendingOperation = new AsyncOperation();
			return Engine.pendingOperation;
		}
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
		public static void Quit() { quitting = true; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message == null ? "Null" : message.ToString()); }
		public static void LogWarning(object message) { Log("Warning: " + message); }
		public static void LogError(object message) { Log("Error: " + message); }
	}

	public static class Time
	{
		const float FrameTime = 1f / 30f;
		static float scale = 1f;

		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get { return scale; } set { scale = value; } }

		internal static void NextFrame()
		{
			frameCount++;
			// Every frame lasts a fixed 1/30 s times timeScale, and realtimeSinceStartup steps by
			// 1/30 s; Unity measures real elapsed time.
			deltaTime = FrameTime * scale;
			time += deltaTime;
			realtimeSinceStartup += FrameTime;
		}
		internal static void Reset()
		{
			scale = 1f;
			deltaTime = time = realtimeSinceStartup = 0f;
			frameCount = 0;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 960 by 640, whereas Unity reports the actual screen or window size.
		/// </summary>
		public static int width { get { return 960; } }
		public static int height { get { return 640; } }
	}

	public static class Handheld
	{
		public static void StartActivityIndicator() { }
		public static void StopActivityIndicator() { }
	}
}
