// What one scene tells the next: where the player came from and where to go.
public static class PersistantInfo {

	public enum FromMenuType { Main, Map, Comic, ComicMenu, Level, Blacksmith }

	public static bool SoundFX = true;
	public static bool SoundMusic = true;
	public static bool AnimateBlacksmithButton;
	public static bool NewGuest;

	public static FromMenuType FromType = FromMenuType.Main;
	public static FromMenuType ToType = FromMenuType.Main;
	public static int FromNumber = -1;
	public static int ToNumber = -1;
	public static string ToLevelString = "";
}
