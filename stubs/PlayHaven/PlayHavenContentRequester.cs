// Stand-in for the PlayHaven ad SDK's content requester: records and prints each request and shows no ad.
using System.Collections.Generic;
using UnityEngine;

namespace PlayHaven
{
	public class PlayHavenContentRequester : MonoBehaviour
	{
		public string placement = "";
		public static List<string> requests = new List<string>();

		public void Request()
		{
			requests.Add(placement);
			Debug.Log("PlayHaven: content request for " + placement + " (no ad shown)");
		}
	}
}
