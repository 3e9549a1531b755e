/*
 * Keeps a single blacksmith job and the lists of owned blades and hilts, and saves every change to
 * PlayerPrefs through Store. Awake registers the instance and loads the saved state, or resets to
 * the starter items when nothing is saved. A caller picks a job with GetAndAllocateRandomIndex,
 * and StartHammering then sets a finish time hammeringSeconds ahead. Update checks the clock each
 * frame; FinishHammering moves the item into its owned list, clears the job and reports it to the
 * registered callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// The blacksmith's table of blades and hilts, what he works on, and what the player owns.
// Item indices point into blades and hilts; table indices are places in the list of owned items,
// in the order they were made (the first of each table is the one the player starts with).
// The state is kept in PlayerPrefs so that it lasts; each menu scene has the table.
public class BlacksmithDB : MonoBehaviour {

	/// <summary>
	/// Receives the finished item's position in its owned list (-1 if it is not found) and whether
	/// that item is a hilt.
	/// </summary>
	public delegate void BlacksmithCallback(int lastItemIndex, bool hilt);

	[Serializable]
	public class Blade
	{
		public string name;
		public GameObject visualObject;
		public int costCandy;
		public int costDiamond;
		public int costFruit;
		public int costMetal;
		public int costSoulless;
	}

	[Serializable]
	public class Hilt : Blade
	{
	}

	public Blade[] blades = new Blade[0];
	public Hilt[] hilts = new Hilt[0];
	public float hammeringSeconds = 600f;

	static BlacksmithDB instance;
	/// <summary>
	/// Only one callback is kept; registering another replaces it.
	/// </summary>
	BlacksmithCallback callback;
	List<int> ownedBlades = new List<int>();
	List<int> ownedHilts = new List<int>();

	public static BlacksmithDB Instance
	{
		get { return instance; }
	}

	/// <summary>
	/// -1 means no job. The code sets at most one of WorkingOnBlade and WorkingOnHilt, since
	/// allocating needs both clear and finishing clears both.
	/// </summary>
	public int WorkingOnBlade { get; private set; }
	public int WorkingOnHilt { get; private set; }
	public int LastFinishedBlade { get; set; }
	public int LastFinishedHilt { get; set; }
	public bool IsHammering { get; private set; }
	public DateTime StartDate { get; private set; }
	public DateTime FinishDate { get; private set; }

	void Awake()
	{
		instance = this;
		Load();
	}

	void Update()
	{
		// Uses the wall clock, so a job whose finish time passed while the game was closed
		// completes on the first frame after Load restores it.
		if (IsHammering && DateTime.Now >= FinishDate)
			FinishHammering();
	}

	public void RegisterCallback(BlacksmithCallback cb)
	{
		callback = cb;
	}

	public void Reset()
	{
		ownedBlades = new List<int>{ 0 };
		ownedHilts = new List<int>{ 0 };
		WorkingOnBlade = WorkingOnHilt = -1;
		LastFinishedBlade = LastFinishedHilt = -1;
		IsHammering = false;
		StartDate = FinishDate = DateTime.MinValue;
		Store();
	}

	public void StartHammering()
	{
		// Needs an allocated job; calling it again during a job restarts the countdown from now.
		if (WorkingOnBlade < 0 && WorkingOnHilt < 0)
			return;
		StartDate = DateTime.Now;
		FinishDate = StartDate.AddSeconds(hammeringSeconds);
		IsHammering = true;
		Store();
	}

	void FinishHammering()
	{
		IsHammering = false;
		bool hilt = WorkingOnBlade < 0;
		if (hilt)
		{
			ownedHilts.Add(WorkingOnHilt);
			LastFinishedHilt = WorkingOnHilt;
		}
		else
		{
			ownedBlades.Add(WorkingOnBlade);
			LastFinishedBlade = WorkingOnBlade;
		}
		WorkingOnBlade = WorkingOnHilt = -1;
		Store();
		// The callback runs after Store, so the new item is already saved when it is reported.
		if (callback != null)
			callback(hilt ? GetHiltTableIndexOfLast() : GetBladeTableIndexOfLast(), hilt);
	}

	public void UpdateLastFinished()
	{
		Store();
	}

	// Picks an item not owned yet to work on next; false when there is none.
	public bool GetAndAllocateRandomIndex()
	{
		// An existing job is kept and counts as success without a new pick.
		if (WorkingOnBlade >= 0 || WorkingOnHilt >= 0)
			return true;
		List<int> free = new List<int>();
		for (int i = 0; i < blades.Length; i++)
			if (!ownedBlades.Contains(i)) free.Add(i);
		// Hilts share one numbering with blades, offset by blades.Length. With 3 blades and 2
		// hilts, owning blade 0 and hilt 0 gives free = {1, 2, 4}, and a pick of 4 becomes hilt 1.
		for (int i = 0; i < hilts.Length; i++)
			if (!ownedHilts.Contains(i)) free.Add(blades.Length + i);
		if (free.Count == 0)
			return false;
		int pick = free[UnityEngine.Random.Range(0, free.Count)];
		if (pick < blades.Length)
			WorkingOnBlade = pick;
		else
			WorkingOnHilt = pick - blades.Length;
		Store();
		return true;
	}

	// The cost of an item; a negative index means the one being worked on.
	public bool GetBlacksmithCost(out int candy, out int diamonds, out int fruits, out int metal, out int soulless, int index)
	{
		Blade item = null;
		// A non-negative index is always read as a blade, never a hilt; only the negative case can
		// reach the hilt job.
		if (index >= 0)
			item = GetBladeInfoFromIndex(index);
		else if (WorkingOnBlade >= 0)
			item = GetBladeInfoFromIndex(WorkingOnBlade);
		else if (WorkingOnHilt >= 0)
			item = GetHiltInfoFromIndex(WorkingOnHilt);
		candy = diamonds = fruits = metal = soulless = 0;
		if (item == null)
			return false;
		candy = item.costCandy;
		diamonds = item.costDiamond;
		fruits = item.costFruit;
		metal = item.costMetal;
		soulless = item.costSoulless;
		return true;
	}

	public int[] GetBladeTableAsIndices() { return ownedBlades.ToArray(); }
	public int[] GetHiltTableAsIndices() { return ownedHilts.ToArray(); }

	public Blade GetBladeInfoFromIndex(int index) { return index >= 0 && index < blades.Length ? blades[index] : null; }
	public Hilt GetHiltInfoFromIndex(int index) { return index >= 0 && index < hilts.Length ? hilts[index] : null; }

	// The table index of an item; nothing saved yet means the first item.
	public int GetIndexOfBlade(int index) { return ownedBlades.IndexOf(Math.Max(index, 0)); }
	/// <summary>
	/// As in GetIndexOfBlade, -1 (no hilt finished yet) is raised to 0, the starter's position; an
	/// item that is not owned gives -1 from IndexOf.
	/// </summary>
	public int GetIndexOfHilt(int index) { return ownedHilts.IndexOf(Math.Max(index, 0)); }

	// The item at a table index, or -1 where nothing is owned yet.
	public int GetBladeTableIndexOfIndex(int tableIndex) { return tableIndex >= 0 && tableIndex < ownedBlades.Count ? ownedBlades[tableIndex] : -1; }
	public int GetHiltTableIndexOfIndex(int tableIndex) { return tableIndex >= 0 && tableIndex < ownedHilts.Count ? ownedHilts[tableIndex] : -1; }

	public int GetBladeTableIndexOfLast() { return ownedBlades.IndexOf(LastFinishedBlade); }
	public int GetHiltTableIndexOfLast() { return ownedHilts.IndexOf(LastFinishedHilt); }

	void Load()
	{
		// A missing saved blade list counts as a new game: Reset sets the starter state and stores
		// it.
		if (!PlayerPrefs.HasKey("BlacksmithBlades"))
		{
			Reset();
			return;
		}
		ownedBlades = ReadList(PlayerPrefs.GetString("BlacksmithBlades"));
		ownedHilts = ReadList(PlayerPrefs.GetString("BlacksmithHilts"));
		WorkingOnBlade = PlayerPrefs.GetInt("BlacksmithWorkingOnBlade", -1);
		WorkingOnHilt = PlayerPrefs.GetInt("BlacksmithWorkingOnHilt", -1);
		LastFinishedBlade = PlayerPrefs.GetInt("BlacksmithLastFinishedBlade", -1);
		LastFinishedHilt = PlayerPrefs.GetInt("BlacksmithLastFinishedHilt", -1);
		IsHammering = PlayerPrefs.GetInt("BlacksmithHammering", 0) == 1;
		// Dates are saved as tick counts. The default "0" gives DateTime.MinValue, and text that
		// is not a number makes long.Parse throw.
		StartDate = new DateTime(long.Parse(PlayerPrefs.GetString("BlacksmithStartDate", "0")));
		FinishDate = new DateTime(long.Parse(PlayerPrefs.GetString("BlacksmithFinishDate", "0")));
	}

	void Store()
	{
		PlayerPrefs.SetString("BlacksmithBlades", string.Join(",", ownedBlades));
		PlayerPrefs.SetString("BlacksmithHilts", string.Join(",", ownedHilts));
		PlayerPrefs.SetInt("BlacksmithWorkingOnBlade", WorkingOnBlade);
		PlayerPrefs.SetInt("BlacksmithWorkingOnHilt", WorkingOnHilt);
		PlayerPrefs.SetInt("BlacksmithLastFinishedBlade", LastFinishedBlade);
		PlayerPrefs.SetInt("BlacksmithLastFinishedHilt", LastFinishedHilt);
		PlayerPrefs.SetInt("BlacksmithHammering", IsHammering ? 1 : 0);
		PlayerPrefs.SetString("BlacksmithStartDate", StartDate.Ticks.ToString());
		PlayerPrefs.SetString("BlacksmithFinishDate", FinishDate.Ticks.ToString());
		PlayerPrefs.Save();
	}

	static List<int> ReadList(string text)
	{
		List<int> list = new List<int>();
		// Empty parts are skipped, so an empty string gives an empty list.
		foreach (string part in text.Split(','))
			if (part != "") list.Add(int.Parse(part));
		return list;
	}
}
