// Whether the game is paused (by a dialog, the pause button or the end of a level).
public static class PauseContainer {
	public static bool IsPaused;
}
