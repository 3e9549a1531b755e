/*
 * A map level button that, once unlocked, loads its level by name, or by index when no name is
 * set.
 */
using UnityEngine;

public class LevelButtonControl : MonoBehaviour 
{
	public bool IsOpened { get; set; }
	public int index;
	public string levelName;
	public MapMenuControl menu;

	void Start()
	{
		// Example: index 3 opens when guest 2's rescued state is above 0; indices up to 1 start
		// open.
		IsOpened = index <= 1 || SettingsContainer.GetGuestRescuedState(index - 1) > 0;
	}

	private void Pressed()
	{
		if(!IsOpened)
			return;
		
		BangoMapping.Send("BGO_APP_PAGEVIEW", "Stage select from Map", "Game", "", "AYAKM", "CN");
		BangoMapping.Send("Click", "Start Level", "Home", "", "AYAKM", "CN");
		
		PersistantInfo.ToType = PersistantInfo.FromMenuType.Level;
		
		if(levelName!=string.Empty)
		{
			menu.LoadLevel(levelName, index);
		}
		else
		{
			menu.LoadLevel(index);
		}
	}
}
