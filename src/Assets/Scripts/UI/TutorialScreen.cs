using UnityEngine;

// A tutorial shown over the game or the menu; once its screen is closed, the game goes on and what it blocked is lifted.
public class TutorialScreen : MonoBehaviour {

	public GameObject screen;
	public GameObject[] blocked;

	bool running;

	public void Run()
	{
		running = true;
		screen.SetActiveRecursively(true);
		PauseContainer.IsPaused = true;
	}

	// The screen's close button.
	public void Close()
	{
		screen.SetActiveRecursively(false);
	}

	void Update()
	{
		if (!running || screen.active)
			return;
		running = false;
		PauseContainer.IsPaused = false;
		foreach (GameObject go in blocked)
			go.SetActiveRecursively(false);
		if (GUIHandler.Instance)
			GUIHandler.Instance.GameIsRunning = true;
	}
}
