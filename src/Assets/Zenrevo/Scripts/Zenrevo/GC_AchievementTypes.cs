// Indices into GameCenterHandler.achievementIdStrings.
public enum GC_AchievementTypes {
	/// <summary>
	/// The values are explicit, so each member keeps its index if members are reordered.
	/// </summary>
	Adventurer = 0,
	Lacky = 1,
	MR_APAtheist = 2,
	FairyPrincess = 3,
	RM_RickMorty = 4,
	AS_AdventureFilmMaker = 5,
	AT_AdventureTimeWithFinnJake = 6,
	AJ_AdventureOfAJakecito = 7,
	Spree3x = 8
}
