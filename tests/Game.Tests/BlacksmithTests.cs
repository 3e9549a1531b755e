/*
 * Drives the blacksmith scene through Scene's helpers: the first visit's greeting before the menu
 * appears, a refusal when the player has too little junk, and a forge that turns given junk into a
 * new item, which is then equipped before the player returns to the map. The last two tests set
 * the met-the-blacksmith flag and the junk counts before Start loads the scene, so the scene finds
 * them from its first frame.
 */
using UnityEngine;
using Xunit;

public class BlacksmithTests : Scene
{
	/// <summary>
	/// Gives each of the five junk currencies the same count; Junk(0) leaves the player with
	/// nothing to give.
	/// </summary>
	static void Junk(int each)
	{
		foreach (PersistantData.Save s in new[] { PersistantData.Save.Candy, PersistantData.Save.Diamonds, PersistantData.Save.Fruits, PersistantData.Save.Metal, PersistantData.Save.Soulless })
			PersistantData.Instance.SetData(s, each);
	}

	[Fact]
	public void TheFirstVisitGreetsThePlayerBeforeTheMenuShows()
	{
		Start("BlacksmithMenu");
		Run(0.5f);
		// While the greeting runs, the menu's GUI root is not in the scene yet.
		Assert.Null(GameObject.Find("AllGUI"));
		Run(1.5f);
		// The greeting is clicked through in two rounds of two clicks, with a second of frames
		// between rounds; only after that does the menu appear and the first visit get saved.
		Press("DialogHandler", "DialogPanelClicked");
		Press("DialogHandler", "DialogPanelClicked");
		Run(1f);
		Press("DialogHandler", "DialogPanelClicked");
		Press("DialogHandler", "DialogPanelClicked");
		Run(1f);
		Assert.NotNull(GameObject.Find("AllGUI"));
		Assert.Equal(1, PlayerPrefs.GetInt("HasMetBlacksmith"));
	}

	[Fact]
	public void TooLittleJunkIsRefused()
	{
		PlayerPrefs.SetInt("HasMetBlacksmith", 1);
		Junk(0);
		Start("BlacksmithMenu");
		Run(0.5f);
		Press("BlacksmithMenu", "GiveCurrency");
		BlacksmithMenuControl menu = Find<BlacksmithMenuControl>();
		Assert.Equal(menu.blacksmithSaysTooLowCurrency, menu.blacksmithBubble.Text);
		Assert.False(BlacksmithDB.Instance.IsHammering);
	}

	[Fact]
	public void GivenJunkIsForgedIntoANewItemThatCanBeEquipped()
	{
		PlayerPrefs.SetInt("HasMetBlacksmith", 1);
		Junk(20);
		Start("BlacksmithMenu");
		Run(0.5f);
		BlacksmithDB db = BlacksmithDB.Instance;
		// A short hammering time, so that the waits below outlast it.
		db.hammeringSeconds = 0.5f;
		// Which part the blacksmith is working on decides which table, scroll list and saved slot
		// the rest of the test checks.
		bool blade = db.WorkingOnBlade >= 0;
		int candy, diamonds, fruits, metal, soulless;
		// The cost is read before giving, so the saved counts can be checked afterwards: with 20
		// of each and a candy cost of 5, 15 candy is left.
		db.GetBlacksmithCost(out candy, out diamonds, out fruits, out metal, out soulless, -1);
		Press("BlacksmithMenu", "GiveCurrency");
		Assert.True(db.IsHammering);
		Assert.Equal(20 - candy, Saved(PersistantData.Save.Candy));
		Assert.Equal(20 - diamonds, Saved(PersistantData.Save.Diamonds));
		// A real-time wait longer than hammeringSeconds, in addition to the frames run after it.
		System.Threading.Thread.Sleep(600);
		Run(3.5f);
		Assert.False(db.IsHammering);
		// After forging, the table holds two items, and the new one, at index 1, is the one the
		// list snaps to.
		Assert.Equal(2, blade ? db.GetBladeTableAsIndices().Length : db.GetHiltTableAsIndices().Length);
		BlacksmithMenuControl menu = Find<BlacksmithMenuControl>();
		Assert.Equal("GUI_Swordmaking", menu.CurrentPanel);
		UIScrollList list = blade ? menu.blades : menu.hilts;
		Assert.Equal(1, list.SnappedItem.Index);
		Assert.True(list.SnappedItem.gameObject.GetComponent<ContainerHelper>().IsSet);
		Press("BlacksmithMenu", "BuildButton");
		// Building saves table entry 1 as the equipped part, and the object named after that
		// index, such as Blade3, is then present.
		int equipped = Saved(blade ? PersistantData.Save.EquippedBlade : PersistantData.Save.EquippedHilt);
		Assert.Equal(blade ? db.GetBladeTableAsIndices()[1] : db.GetHiltTableAsIndices()[1], equipped);
		Assert.NotNull(GameObject.Find((blade ? "Blade" : "Hilt") + equipped));
		Press("BlacksmithMenu", "MapMenuButton");
		Run(1.5f);
		Assert.Equal("MapMenu", Application.loadedLevelName);
	}
}
