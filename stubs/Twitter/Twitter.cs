// Stand-in for the Twitter sharing plugin: calls are logged; nothing is authorized or posted.
using UnityEngine;

public class Twitter
{
	static Twitter _instance;

	public static Twitter instance
	{
		get
		{
			if (_instance == null)
				_instance = new Twitter();
			return _instance;
		}
	}

	public bool isAuthorizing;

	public bool IsBinded;

	public void Authorize()
	{
		Debug.Log("Twitter: authorize (not available)");
	}

	public void ShareWithImage(string status, string imagePath)
	{
		Debug.Log("Twitter: share \"" + status + "\" with " + imagePath);
	}
}
