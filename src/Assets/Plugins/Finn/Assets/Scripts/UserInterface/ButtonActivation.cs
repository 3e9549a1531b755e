/*
 * Shows or hides this object tree on enable, depending on whether dependOn's saved value is
 * positive.
 */
using UnityEngine;

public class ButtonActivation : MonoBehaviour {
	public PersistantData.Save dependOn = PersistantData.Save.None;
	private void OnEnable()
	{
		int value;
		PersistantData.Instance.GetData(dependOn, out value);
		Debug.Log(dependOn +" "+ value);
		gameObject.SetActiveRecursively(value > 0);
	}
}
