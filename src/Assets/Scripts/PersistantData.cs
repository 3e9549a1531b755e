/*
 * Keeps the player's progress in PlayerPrefs through a lazily created singleton, using each Save
 * member's name as its key. Numbers, flags and strings are read with defaults, and flags are
 * stored as 1 or 0. The Reset methods clear groups of keys.
 */
using UnityEngine;
using System;

// The player's saved progress, kept in PlayerPrefs under the names of the Save members.
public class PersistantData {

	/// <summary>
	/// Keys are the member names, so renaming a member changes which stored value it reads.
	/// </summary>
	public enum Save {
		None,
		Candy,
		Diamonds,
		Fruits,
		Metal,
		Soulless,
		JunkPicked,
		AvoidersDestroyed,
		ControlsMethod,
		ControlsMethodPopup,
		EquippedBlade,
		EquippedHilt,
		RescuedGuest,
		SeenComic1,
		SeenComic2
	}

	static PersistantData instance;

	public static PersistantData Instance
	{
		get
		{
			if (instance == null)
				instance = new PersistantData();
			return instance;
		}
	}

	// A missing number reads back as -1.
	public void GetData(Save key, out int value)
	{
		value = PlayerPrefs.GetInt(key.ToString(), -1);
	}

	public void GetData(Save key, out bool value)
	{
		// A missing flag reads as false, because the default 0 is not above 0.
		value = PlayerPrefs.GetInt(key.ToString(), 0) > 0;
	}

	public void GetData(Save key, out string value)
	{
		value = PlayerPrefs.GetString(key.ToString(), "");
	}

	public void SetData(Save key, int value)
	{
		PlayerPrefs.SetInt(key.ToString(), value);
	}

	public void SetData(Save key, bool value)
	{
		PlayerPrefs.SetInt(key.ToString(), value ? 1 : 0);
	}

	public void SetData(Save key, string value)
	{
		PlayerPrefs.SetString(key.ToString(), value);
	}

	public void Write()
	{
		// Pushes the values set so far to storage.
		PlayerPrefs.Save();
	}

	public void ResetCurrency()
	{
		SetData(Save.Candy, 0);
		SetData(Save.Diamonds, 0);
		SetData(Save.Fruits, 0);
		SetData(Save.Metal, 0);
		SetData(Save.Soulless, 0);
	}

	public void ResetGuestsSave()
	{
		PlayerPrefs.DeleteKey(Save.RescuedGuest.ToString());
	}

	public void ResetSeenComics()
	{
		DeleteAllStartingWith("SeenComic");
	}

	public void ResetSeenIslands()
	{
		DeleteAllStartingWith("SeenIsland");
	}

	public void ResetControls()
	{
		PlayerPrefs.DeleteKey(Save.ControlsMethod.ToString());
		PlayerPrefs.DeleteKey(Save.ControlsMethodPopup.ToString());
	}

	void DeleteAllStartingWith(string prefix)
	{
		// Only names of Save members are deleted, so the prefix SeenComic matches SeenComic1 and
		// SeenComic2.
		foreach (string name in Enum.GetNames(typeof(Save)))
		{
			if (name.StartsWith(prefix))
				PlayerPrefs.DeleteKey(name);
		}
	}
}
