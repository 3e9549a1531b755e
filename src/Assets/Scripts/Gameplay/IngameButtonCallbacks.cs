/*
 * Pause toggle: flips PauseContainer.IsPaused, sets Time.timeScale to match, and shows or hides
 * the pause menu.
 */
using UnityEngine;

// The in-level HUD buttons.
public class IngameButtonCallbacks : MonoBehaviour {

	public GameObject pauseMenu;

	public void PauseButton()
	{
		PauseContainer.IsPaused = !PauseContainer.IsPaused;
		Time.timeScale = PauseContainer.IsPaused ? 0f : 1f;
		if (pauseMenu)
			pauseMenu.SetActiveRecursively(PauseContainer.IsPaused);
	}
}
