// Stand-in for PlayHaven (PlayHavenContentRequester): the title screen's "more games" requester; the request is logged, no content is shown.
using UnityEngine;

public class PlayHavenContentRequester : MonoBehaviour
{
	public string placement;

	public void RequestPlayHavenContent()
	{
		Debug.Log("PlayHaven: content request \"" + placement + "\" (not available)");
	}
}
