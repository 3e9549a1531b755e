// Stand-in for the PoorManPush push-notice plug-in: a component whose static Instance is set in Awake.
using UnityEngine;

public class PoorManPush : MonoBehaviour
{
	public static PoorManPush Instance;
	void Awake() { Instance = this; }
}
