// Stand-in for EZ GUI's UIPanelManager: brings in the child panel of a name, hiding the current one, and dismisses it.
using UnityEngine;

public class UIPanelManager : MonoBehaviour
{
	public static UIPanelManager instance;
	public GameObject CurrentPanel { get; private set; }

	void Awake() { instance = this; }

	public void BringIn(string panelName)
	{
		Transform panel = transform.Find(panelName);
		if (panel == null) { Debug.LogWarning("No panel named " + panelName); return; }
		Dismiss();
		CurrentPanel = panel.gameObject;
		CurrentPanel.SetActiveRecursively(true);
	}
	public void Dismiss()
	{
		if (CurrentPanel != null) CurrentPanel.SetActiveRecursively(false);
		CurrentPanel = null;
	}
}
