/*
 * Plays the two comic scenes. Swipes advance the pages and holding a touch skips the comic; in
 * both cases the comic's seen flag is saved before the next scene loads.
 */
using UnityEngine;
using Xunit;

public class ComicTests : Scene
{
	[Fact]
	public void PagesPlayInTurnASwipeHurriesThemAndTheComicIsMarkedSeen()
	{
		Start("Comic01");
		Animation pages = GameObject.Find("Pages").animation;
		Run(1f);
		Assert.True(pages.IsPlaying("Comic01_Page1"));
		// A left-to-right swipe across mid-screen, in viewport units.
		Swipe(0.3f, 0.5f, 0.8f, 0.5f);
		Run(0.5f);
		Assert.True(pages.IsPlaying("Comic01_Page2"));
		Run(1.5f);
		Assert.True(pages.IsPlaying("Comic01_Page2"));
		Swipe(0.3f, 0.5f, 0.8f, 0.5f);
		Run(2f);
		Swipe(0.3f, 0.5f, 0.8f, 0.5f);
		Run(2f);
		// After the last page the SeenComic1 flag is 1; Level_000 loads only 1.5 later.
		Assert.Equal(1, Saved(PersistantData.Save.SeenComic1));
		Run(1.5f);
		Assert.Equal("Level_000", Application.loadedLevelName);
	}

	[Fact]
	public void HoldingSkipsTheComicToTheMap()
	{
		Start("Comic02");
		Run(0.5f);
		// The touch is held through the 3 of Run and released only after the flag is checked.
		Host.TouchBegin(0, Host.Screen(0.5f, 0.5f));
		Run(3f);
		Assert.Equal(1, Saved(PersistantData.Save.SeenComic2));
		Host.TouchEnd(0, Host.Screen(0.5f, 0.5f));
		Run(1.5f);
		Assert.Equal("MapMenu", Application.loadedLevelName);
	}
}
