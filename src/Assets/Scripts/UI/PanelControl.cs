using UnityEngine;
using System.Collections.Generic;

// Base of the menus: brings their panels in through the UIPanelManager, remembers the way back,
// and calls what is registered for a panel when it comes in or goes.
public class PanelControl : MonoBehaviour {

	public delegate void PanelCallback();

	// The panel shown when the menu starts.
	public string startPanel;

	Stack<string> history = new Stack<string>();
	Dictionary<string, PanelCallback> bringInCallbacks = new Dictionary<string, PanelCallback>();
	Dictionary<string, PanelCallback> dismissCallbacks = new Dictionary<string, PanelCallback>();
	string currentPanel = "";

	public string CurrentPanel
	{
		get { return currentPanel; }
	}

	protected virtual void Awake()
	{
	}

	protected virtual void Start()
	{
		if (!string.IsNullOrEmpty(startPanel))
			Show(startPanel);
	}

	public void AddBringInCallback(string panel, PanelCallback callback)
	{
		PanelCallback old;
		bringInCallbacks.TryGetValue(panel, out old);
		bringInCallbacks[panel] = old + callback;
	}

	public void AddDismissCallback(string panel, PanelCallback callback)
	{
		PanelCallback old;
		dismissCallbacks.TryGetValue(panel, out old);
		dismissCallbacks[panel] = old + callback;
	}

	public void Goto(string panel)
	{
		if (currentPanel != "")
			history.Push(currentPanel);
		Show(panel);
	}

	public void Back()
	{
		if (history.Count > 0)
			Show(history.Pop());
	}

	void Show(string panel)
	{
		PanelCallback callback;
		if (dismissCallbacks.TryGetValue(currentPanel, out callback) && callback != null)
			callback();
		UIPanelManager.instance.BringIn(panel);
		currentPanel = panel;
		if (bringInCallbacks.TryGetValue(panel, out callback) && callback != null)
			callback();
	}
}
