using UnityEngine;

// The blade's trail, drawn between its two colours while it emits.
public class NewTrail : MonoBehaviour {

	public Color[] colors = new Color[] { Color.white, Color.white };
	public bool emit;
}
