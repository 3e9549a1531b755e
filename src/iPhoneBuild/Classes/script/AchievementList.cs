// Indices into GameCenterHandler.achievementIdStrings for the tower's achievements.
public static class AchievementList {
	public const int destroyFlyingTower = 23;
	public const int towerNoLaser = 24;
}
