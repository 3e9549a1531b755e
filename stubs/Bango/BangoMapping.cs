// Stand-in for the Bango analytics mapping: prints each event it is sent.
using UnityEngine;

public static class BangoMapping
{
	public static void Send(string eventName, string eventValue, string section, string detail, string app, string partner)
	{
		Debug.Log("Bango: " + eventName + " | " + eventValue + " | " + section + " | " + detail + " | " + app + " | " + partner);
	}
}
