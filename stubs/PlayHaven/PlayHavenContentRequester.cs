// Stand-in for the PlayHaven ad SDK's content requester: prints each request and shows no ad.
using UnityEngine;

namespace PlayHaven
{
	public class PlayHavenContentRequester : MonoBehaviour
	{
		public string placement = "";

		public void Request()
		{
			Debug.Log("PlayHaven: content request for " + placement + " (no ad shown)");
		}
	}
}
