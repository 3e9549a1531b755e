using System;
using UnityEngine;

// Builds a scene of the game by name, as Unity would load it from its scene file.
public static class Scenes
{
	/// The name of a scene the game asked for that the example has no layout for, if any.
	public static string Missing;

	public static void Load(string name)
	{
		Action build = Find(name);
		if (build == null)
		{
			Missing = name;
			Console.WriteLine("The example has no layout for the scene \"" + name + "\".");
			return;
		}
		build();
	}

	static Action Find(string name)
	{
		switch (name)
		{
			case "Splash": return Menus.Splash;
			case "MainMenu": return Menus.MainMenu;
			case "MapMenu": return Menus.MapMenu;
			case "BlacksmithMenu": return Menus.BlacksmithMenu;
			case "LoadLevel": return Menus.LoadLevel;
			case "Boss_01": return Bosses.Ash;
			case "Boss_02": return Bosses.IceKing;
			case "Boss_03": return Bosses.Lemongrab;
			case "Boss_04": return Bosses.Witch;
		}
		if (name.StartsWith("Comic"))
			return () => Menus.Comic(name);
		int number;
		if (name.StartsWith("Level_") && int.TryParse(name.Substring(6), out number))
			return () => Level.Layout(name);
		return null;
	}
}
