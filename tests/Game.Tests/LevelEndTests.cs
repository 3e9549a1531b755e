/*
 * Runs the end of Level_003. Finn is placed near the frozen guest, and three slices free it, which
 * is saved as the fourth character of RescuedGuest. The dialog is clicked through, and the 3 junk
 * collected are added to the 5 saved, for 8, before the map loads.
 */
using UnityEngine;
using Xunit;

public class LevelEndTests : Scene
{

	[Fact]
	public void SlicingTheIceFreesTheGuestCountsTheJunkAndGoesToTheMap()
	{
		PersistantData.Instance.SetData(PersistantData.Save.Candy, 5);
		Start("Level_003");
		Run(0.5f);
		FinnMovement finn = FinnMovement.Instance;
		finn.charControllerRef.transform.position = new Vector3(930, 10, 0);
		finn.CollectedCandy = 3;
		Run(1f);
		FrozenGuest guest = Find<FrozenGuest>();
		for (int i = 0; i < 3; i++)
			SliceAt(guest.transform.position, 0.1f);
		Assert.Equal(1, SettingsContainer.GetGuestRescuedState(3));
		Assert.Equal('1', PlayerPrefs.GetString("RescuedGuest")[3]);
		// Eight clicks, one second apart, are enough to get through the rescue dialog.
		for (int i = 0; i < 8; i++)
		{
			Run(1f);
			Host.Press(GameObject.Find("DialogHandler"), "DialogPanelClicked");
		}
		Run(6f);
		Assert.Equal(8, Saved(PersistantData.Save.Candy));
		Assert.Equal("MapMenu", Application.loadedLevelName);
	}
}
