/*
 * Drives the map menu through the shared Scene helpers: each test seeds saved progress or
 * PersistantInfo flags, starts MapMenu, presses buttons and runs the clock, then checks the loaded
 * scene name, the current panel or which objects exist. The Run after each press gives any scene
 * load time to finish before Application.loadedLevelName is read.
 */
using UnityEngine;
using Xunit;

public class MapTests : Scene
{
	[Fact]
	public void OpenLevelButtonsLoadTheirLevelAndClosedOnesDont()
	{
		// Saved before Start, so the data is already in place when the scene is built.
		PersistantData.Instance.SetData(PersistantData.Save.RescuedGuest, "11");
		Start("MapMenu");
		Run(0.1f);
		// Press finds the object by name, sends it the named method and steps one 1/30 s frame.
		Press("Level3", "Pressed");
		Run(1.5f);
		// After a press on Level3, the map is still loaded 1.5 s later.
		Assert.Equal("MapMenu", Application.loadedLevelName);
		Press("Level2", "Pressed");
		Run(1.5f);
		Assert.Equal("Level_002", Application.loadedLevelName);
	}

	[Fact]
	public void StoryButtonsReplayComicsThroughTheLoader()
	{
		PersistantData.Instance.SetData(PersistantData.Save.SeenComic2, 1);
		Start("MapMenu");
		Run(0.1f);
		// A story button shows once its comic has been seen.
		Assert.Null(GameObject.Find("Story1Button"));
		Assert.NotNull(GameObject.Find("Story2Button"));
		Press("MapMenu", "Story2Button");
		Run(1.3f);
		Assert.Equal("Comic02", Application.loadedLevelName);
	}

	[Fact]
	public void ThePartyShowsTheRescuedGuestsAndClearsTheNews()
	{
		PersistantData.Instance.SetData(PersistantData.Save.RescuedGuest, "1010");
		PersistantInfo.NewGuest = true;
		Start("MapMenu");
		Run(0.5f);
		Vector3 pulsing = GameObject.Find("ConcertButton").transform.localScale;
		// Half a second in, the concert button's scale is no longer one, so it is being animated
		// while NewGuest is set.
		Assert.NotEqual(Vector3.one, pulsing);
		Press("MapMenu", "GuestListButton");
		Assert.Equal("GUI_Guestlist", Find<MapMenuControl>().CurrentPanel);
		// Back is called directly to leave the guest list before the party button is pressed.
		Find<MapMenuControl>().Back();
		Press("MapMenu", "PartyButton");
		Run(1.2f);
		Assert.Equal("GUI_Party", Find<MapMenuControl>().CurrentPanel);
		Assert.False(PersistantInfo.NewGuest);
		Assert.Null(GameObject.Find("Guest1"));
		Assert.NotNull(GameObject.Find("Guest2"));
		Assert.Null(GameObject.Find("Guest3"));
	}

	[Fact]
	public void TheBlacksmithButtonLoadsTheBlacksmith()
	{
		Start("MapMenu");
		Run(0.5f);
		Assert.NotEqual(Vector3.one, GameObject.Find("BlacksmithButton").transform.localScale);
		Press("MapMenu", "BlacksmithButton");
		Run(1.1f);
		Assert.Equal("BlacksmithMenu", Application.loadedLevelName);
	}
}
