// Stand-in for the Android Native plugin (Google Play): sign-in connects locally at once and raises the plugin's events; achievements and leaderboard scores are kept in memory and logged; the native UIs are logged.
using System.Collections.Generic;
using UnityEngine;

public enum GPConnectionState
{
	STATE_UNCONFIGURED,
	STATE_DISCONNECTED,
	STATE_CONNECTING,
	STATE_CONNECTED
}

public class GooglePlayConnection : Singletone<GooglePlayConnection>
{
	public const string PLAYER_CONNECTED = "player_connected";
	public const string PLAYER_DISCONNECTED = "player_disconnected";

	GPConnectionState connectionState = GPConnectionState.STATE_DISCONNECTED;

	public static GPConnectionState state
	{
		get { return _instance != null ? _instance.connectionState : GPConnectionState.STATE_DISCONNECTED; }
	}

	public static bool CheckState()
	{
		return state == GPConnectionState.STATE_CONNECTED;
	}

	// Already connected, the sign-in answers at once with its success (as Google Play's GameHelper does).
	public void connect()
	{
		if (connectionState == GPConnectionState.STATE_CONNECTING)
			return;
		// The plugin's sign-in finishes later, through Google Play; this stub connects at once and
		// dispatches PLAYER_CONNECTED before returning.
		connectionState = GPConnectionState.STATE_CONNECTING;
		Debug.Log("Google Play: connected (local)");
		connectionState = GPConnectionState.STATE_CONNECTED;
		dispatch(PLAYER_CONNECTED);
	}

	public void disconnect()
	{
		if (connectionState != GPConnectionState.STATE_CONNECTED)
			return;
		connectionState = GPConnectionState.STATE_DISCONNECTED;
		Debug.Log("Google Play: disconnected");
		dispatch(PLAYER_DISCONNECTED);
	}
}

public class GooglePlayManager : Singletone<GooglePlayManager>
{
	public List<string> unlockedAchievements = new List<string>();
	// Achievement id -> steps done.
	public Dictionary<string, int> achievementSteps = new Dictionary<string, int>();
	// Leaderboard id -> best score submitted.
	public Dictionary<string, long> leaderboardScores = new Dictionary<string, long>();

	public void reportAchievementById(string achievementId)
	{
		if (!unlockedAchievements.Contains(achievementId))
			unlockedAchievements.Add(achievementId);
		Debug.Log("Google Play: achievement " + achievementId + " unlocked");
	}

	public void incrementAchievementById(string achievementId, int numsteps)
	{
		int steps;
		achievementSteps.TryGetValue(achievementId, out steps);
		achievementSteps[achievementId] = steps + numsteps;
		Debug.Log("Google Play: achievement " + achievementId + " at " + (steps + numsteps) + " steps");
	}

	public void submitScore(string leaderboardId, long score)
	{
		long best;
		if (!leaderboardScores.TryGetValue(leaderboardId, out best) || score > best)
			leaderboardScores[leaderboardId] = score;
		Debug.Log("Google Play: score " + score + " submitted to " + leaderboardId);
	}

	public void showAchivmentsUI()
	{
		AndroidNative.showAchivmentsUI();
	}

	public void showLeaderBoardsUI()
	{
		AndroidNative.showLeaderBoardsUI();
	}

	public void showLeaderBoardsUI(string leaderboardId)
	{
		// This stub only logs; the plugin opens that leaderboard's screen.
		Debug.Log("Google Play: leaderboard UI " + leaderboardId);
	}
}

public class AndroidNative
{
	public static void showAchivmentsUI()
	{
		// This stub only logs; the plugin opens Google Play's achievements screen.
		Debug.Log("Google Play: achievements UI");
	}

	public static void showLeaderBoardsUI()
	{
		Debug.Log("Google Play: leaderboards UI");
	}
}
