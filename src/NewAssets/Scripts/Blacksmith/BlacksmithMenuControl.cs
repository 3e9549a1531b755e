/*
 * Drives the blacksmith scene. On opening, BlacksmithOpened reads BlacksmithDB's state and shows a
 * countdown, a finished item, or the cost of the next item. GiveCurrency pays that cost from the
 * saved currencies and starts hammering. When BlacksmithDB reports completion through the
 * registered callback, BlacksmithFinished records which blade or hilt to highlight and, after a
 * delay, switches to the swordmaking panel, whose opening scrolls the two lists and fills in their
 * visuals. Snapping or stepping through the lists toggles the arrow and equip buttons, and
 * BuildButton saves the chosen pair. A fade plane covers entry to the scene and the exit to the
 * map.
 */
using UnityEngine;
using System.Collections;

public class BlacksmithMenuControl : PanelControl 
{
	public UIScrollList blades;
	public UIScrollList hilts;
	public GameObject giveButton;
	public GameObject equipButton;
	public GameObject costNode;
	public SpriteText blacksmithBubble;
	public SpriteText costForProductionCandy;
	public SpriteText costForProductionDiamonds;
	public SpriteText costForProductionFruit;
	public SpriteText costForProductionMetal;
	public SpriteText costForProductionSoulless;
	public SpriteText currentFundingCandy;
	public SpriteText currentFundingDiamonds;
	public SpriteText currentFundingFruit;
	public SpriteText currentFundingMetal;
	public SpriteText currentFundingSoulless;
	/// <summary>
	/// Bubble texts; blacksmithSaysFinishedIn is a format string that receives the remaining hours,
	/// minutes and seconds as arguments 0, 1 and 2.
	/// </summary>
	public string blacksmithSaysNeededForNext;
	public string blacksmithSaysTooLowCurrency;
	public string blacksmithSaysFinishedIn;
	public string blacksmithSaysDone;
	public string blacksmithSaysAllDone;
	/// <summary>
	/// Seconds the done message stays up before the swordmaking panel opens.
	/// </summary>
	public float blacksmithSaysDoneTimer = 2f;
	public GameObject bladeEffect;
	public GameObject hiltEffect;
	public IngameSwordHandler swordHandlerRef;
	public AudioClip enoughSound;
	public AudioClip notEnoughSound;
	public AudioClip swordDoneSound;
	public AudioClip anvilSound;
	public AudioClip faceSound;
	public AudioClip gruntSound;
	public GameObject fadePlane;
	public GameObject nextBladeBtn;
	public GameObject prevBladeBtn;
	public GameObject nextHiltBtn;
	public GameObject prevHiltBtn;

	/// <summary>
	/// Guards BlacksmithBuilds so only one countdown loop runs at a time; it is reset when the loop
	/// ends.
	/// </summary>
	protected bool isBuildingCoroutineRunning = false;
	
	// If the unlock is for a hilt or a blade we have to scroll over both lists.
	// It is down to weShouldScrollInHilt.
	protected int weShouldScrollTo=-1;
	/// <summary>
	/// Set by BlacksmithFinished and read once by SwordmakingOpened, which then resets
	/// weShouldScrollTo to -1.
	/// </summary>
	protected bool weShouldScrollInHilt=false;
	
	/// <summary>
	/// Duration in seconds of both fades and of the wait before a scene load, so the load starts as
	/// the screen reaches black.
	/// </summary>
	protected float fadeTime = 1f;
	
	public GameObject blacksmithSprite;
	public GameObject allGUI;
	public DialogContainer helloDialog;
	
	/// <summary>
	/// Panel callbacks are registered here so they exist before any panel is brought in; the two
	/// snap delegates keep the arrow and equip buttons in step with the lists.
	/// </summary>
	protected override void Awake() 
	{
		base.Awake();
		AddBringInCallback("GUI_Blacksmith", BlacksmithOpened);
		AddDismissCallback("GUI_Blacksmith", BlacksmithClosed);
		AddBringInCallback("GUI_Swordmaking", SwordmakingOpened);
		blades.AddItemSnappedDelegate(ScrollListItemSnapped);
		hilts.AddItemSnappedDelegate(ScrollListItemSnappedForHilt);
	}

	protected override void Start()
	{
		base.Start ();
		
		// The listener volume is global, so turning sound effects off mutes all audio in the
		// scene.
		AudioListener.volume = PersistantInfo.SoundFX ? 1 : 0;
		
		// Start scene
		TriggerFadeIn();
		
		
		// First visit only: the GUI is hidden for the greeting, and the key is written right away
		// so the greeting does not repeat even if the dialog is left early.
		if(PlayerPrefs.GetInt("HasMetBlacksmith") == 0)
		{
			allGUI.SetActiveRecursively(false);
			
			gameObject.active = true;
			blacksmithSprite.SetActiveRecursively(true);
			StartCoroutine(Hello());
			
			PlayerPrefs.SetInt("HasMetBlacksmith", 1);
		}
	}
	
	/// <summary>
	/// Waits a second, runs the greeting dialog to its end, then brings back the GUI that Start
	/// hid.
	/// </summary>
	IEnumerator Hello()
	{
		yield return new WaitForSeconds(1.0f);
		
		yield return StartCoroutine(helloDialog.DialogPlayer());
		
		allGUI.SetActiveRecursively(true);
	}
	
	#region Panelcallbacks
	/// <summary>
	/// Switches to the swordmaking panel unless it is already current, so repeated presses do
	/// nothing.
	/// </summary>
	public void SwordmakingButton()
	{
		if(CurrentPanel!="GUI_Swordmaking")
		{
			// If we are not switching, trigger goto.
			Goto("GUI_Swordmaking");
		}
	}
	
	/// <summary>
	/// Converts the saved equipped blade and hilt into list positions so both lists open on them,
	/// unless an item was just finished; in that case the matching list opens on the new item and
	/// its effect is shown.
	/// </summary>
	void SwordmakingOpened()
	{
		int equippedBlade;
		PersistantData.Instance.GetData(PersistantData.Save.EquippedBlade, out equippedBlade);
		int equippedHilt;
		PersistantData.Instance.GetData(PersistantData.Save.EquippedHilt, out equippedHilt);
		
		// Look which blade and hilt we have equipped
		int bladeIndex = BlacksmithDB.Instance.GetIndexOfBlade(equippedBlade);
		int hiltIndex = BlacksmithDB.Instance.GetIndexOfHilt(equippedHilt);
		
		// Was one of the things "just" unlocked?
		if(weShouldScrollTo>=0)
		{
			// In that case, use that blade as the equipped one to show
			if(weShouldScrollInHilt)
			{
				hiltIndex = weShouldScrollTo;					
				hiltEffect.SetActiveRecursively(true);
				bladeEffect.SetActiveRecursively(false);
			}
			else
			{
				bladeIndex = weShouldScrollTo;
				hiltEffect.SetActiveRecursively(false);
				bladeEffect.SetActiveRecursively(true);
			}
		
			// Reset so the highlight appears only on the first opening after a completion.
			weShouldScrollTo=-1;
		}
		else
		{
			hiltEffect.SetActiveRecursively(false);
			bladeEffect.SetActiveRecursively(false);
		}
		
		blades.ScrollPosition = 1.0f;
		blades.ScrollToItem(bladeIndex, 1.0f);

		hilts.ScrollPosition = 1.0f;
		hilts.ScrollToItem(hiltIndex, 1.0f);
		
		// Set the blades
		int[] bladeTable = BlacksmithDB.Instance.GetBladeTableAsIndices();
		
		// List position i shows table entry bladeTable[i]; containers whose helper is already set
		// are skipped so visuals are created once across repeated openings, and containers without
		// a helper are skipped too.
		for(int i=0; i<bladeTable.Length; i++)
		{
			UIListItemContainer container = blades.GetItem(i) as UIListItemContainer;
			
			if(container)
			{
				ContainerHelper helper = container.gameObject.GetComponent<ContainerHelper>();
				
				if(!helper || (helper && helper.IsSet))
				{
					Debug.Log ("Skipping " + i + " " + helper + " " + (helper ? helper.IsSet.ToString() : "null"));
					continue;
				}
				BlacksmithDB.Blade info = BlacksmithDB.Instance.GetBladeInfoFromIndex(bladeTable[i]);
				
				helper.Set(info.visualObject);
			}
		}
		
		// Set the hilts
		int[] hiltTable = BlacksmithDB.Instance.GetHiltTableAsIndices();
		
		// Same filling for hilts, with position i showing hiltTable[i].
		for(int i=0; i<hiltTable.Length; i++)
		{
			UIListItemContainer container = hilts.GetItem(i) as UIListItemContainer;
			
			if(container)
			{
				ContainerHelper helper = container.gameObject.GetComponent<ContainerHelper>();
				
				if(!helper || (helper && helper.IsSet))
				{
					Debug.Log ("Skipping " + i + " " + helper + " " + (helper ? helper.IsSet.ToString() : "null"));
					continue;
				}
				BlacksmithDB.Hilt info = BlacksmithDB.Instance.GetHiltInfoFromIndex(hiltTable[i]);
				
				helper.Set(info.visualObject);
			}
		}
		// Visiting this panel stops the blacksmith button's animation; the equip button shows only
		// when the centred pair differs from the equipped one.
		PersistantInfo.AnimateBlacksmithButton = false;
		ActivateEquipbutton(!SelectedIsSameAsEquipped());
	}
	#endregion
	
	#region Swordmaker
	/// <summary>
	/// Called through the BlacksmithDB callback, or from BlacksmithOpened with a list position. It
	/// queues the highlight, shows the done message, schedules the panel switch and allocates the
	/// next item, showing that item's cost when one exists.
	/// </summary>
	public void BlacksmithFinished(int lastItemIndex, bool hilt)
	{
		weShouldScrollTo = lastItemIndex;
		weShouldScrollInHilt = hilt;
		
		// Reset flags so that we don't show this again.
		BlacksmithDB.Instance.LastFinishedBlade=-1;
		BlacksmithDB.Instance.LastFinishedHilt=-1;
		
		ActivateCost(false);
		blacksmithBubble.Text = blacksmithSaysDone;
		
		AudioSource.PlayClipAtPoint(swordDoneSound, transform.position);
		
		StartCoroutine(WaitAndGoSwordbuilding());
		
		// When no item is left, nothing is updated here and the cost stays hidden.
		if(BlacksmithDB.Instance.GetAndAllocateRandomIndex())
		{
			if(BlacksmithDB.Instance.WorkingOnBlade>=0)
			{
				SetCosts(BlacksmithDB.Instance.WorkingOnBlade, false);
			}
			else if(BlacksmithDB.Instance.WorkingOnHilt>=0)
			{
				SetCosts(BlacksmithDB.Instance.WorkingOnHilt, true);
			}
		}
		else
		{
			// No more to give, and nothing to build
		}
	}
		
	/// <summary>
	/// MapMenuButton's StopAllCoroutines stops this wait, so the panel switch cannot fire while the
	/// scene is being left.
	/// </summary>
	IEnumerator WaitAndGoSwordbuilding()
	{
		yield return new WaitForSeconds(blacksmithSaysDoneTimer);
		
		SwordmakingButton();
	}
	
	/// <summary>
	/// Refreshes the countdown every half second for as long as BlacksmithDB reports hammering.
	/// Example: 1 h 5 min 30 s left passes 1, 5 and 30 to the format string.
	/// </summary>
	IEnumerator BlacksmithBuilds()
	{
		if(isBuildingCoroutineRunning)
			yield break;
		
		isBuildingCoroutineRunning = true;
		
		while(BlacksmithDB.Instance.IsHammering)
		{
			System.TimeSpan diff = BlacksmithDB.Instance.FinishDate - System.DateTime.Now;
			
			blacksmithBubble.Text = string.Format(blacksmithSaysFinishedIn, diff.Hours, diff.Minutes, diff.Seconds);
			
			yield return new WaitForSeconds(0.5f);
		}
		
		isBuildingCoroutineRunning = false;
	}
	
	/// <summary>
	/// Fills the five cost labels from GetBlacksmithCost called with -1; when that lookup fails,
	/// every label shows three dashes.
	/// </summary>
	public void SetCosts(int itemIndex, bool hilt)
	{
		int candy, diamonds, fruits, metal, soulless;
		
		if(BlacksmithDB.Instance.GetBlacksmithCost(out candy, out diamonds, out fruits, out metal, out soulless, -1))
		{
			costForProductionCandy.Text = candy.ToString();
			costForProductionDiamonds.Text = diamonds.ToString();
			costForProductionFruit.Text = fruits.ToString();
			costForProductionMetal.Text = metal.ToString();
			costForProductionSoulless.Text = soulless.ToString();
		}
		else
		{
			Debug.Log ("BlacksmithMenuControl.SetCosts() - Cost not found.");
			costForProductionCandy.Text = "---";
			costForProductionDiamonds.Text = "---";
			costForProductionFruit.Text = "---";
			costForProductionMetal.Text = "---";
			costForProductionSoulless.Text = "---";
		}
	}

	/// <summary>
	/// Shows the five currency amounts as they are saved in PersistantData.
	/// </summary>
	public void SetTreasure()
	{
		int candy, diamonds, fruits, metal, soulless;
		PersistantData.Instance.GetData(PersistantData.Save.Candy, out candy);
		PersistantData.Instance.GetData(PersistantData.Save.Diamonds, out diamonds);
		PersistantData.Instance.GetData(PersistantData.Save.Fruits, out fruits);
		PersistantData.Instance.GetData(PersistantData.Save.Metal, out metal);
		PersistantData.Instance.GetData(PersistantData.Save.Soulless, out soulless);
		
		currentFundingCandy.Text = candy.ToString();
		currentFundingDiamonds.Text = diamonds.ToString();
		currentFundingFruit.Text = fruits.ToString();
		currentFundingMetal.Text = metal.ToString();
		currentFundingSoulless.Text = soulless.ToString();
	}
	
	/// <summary>
	/// The blade is checked before the hilt, so only the item BlacksmithDB is working on can be
	/// paid for. On success, currency is taken and saved before hammering starts. The countdown
	/// coroutine starts after StartHammering because its loop exits at once while IsHammering is
	/// false.
	/// </summary>
	public void GiveCurrency()
	{
		if(BlacksmithDB.Instance.WorkingOnBlade >=0)
		{
			if(CurrencyEnough(BlacksmithDB.Instance.WorkingOnBlade, false))
			{
				SubtractCurrency(BlacksmithDB.Instance.WorkingOnBlade, false);
				SetTreasure();
				
				BlacksmithDB.Instance.StartHammering();
				AudioSource.PlayClipAtPoint(enoughSound, transform.position);
				ActivateGivebutton(false);
				ActivateCost(false);
						
				StartCoroutine(BlacksmithBuilds());
				
				BangoMapping.Send("Click", "Upgrade", "Shop", "Build Item", "AYAKM", "CN");
			}
			else
			{
				blacksmithBubble.Text = blacksmithSaysTooLowCurrency;
				AudioSource.PlayClipAtPoint(notEnoughSound, transform.position);
			}
		}
		else if(BlacksmithDB.Instance.WorkingOnHilt >=0)
		{
			if(CurrencyEnough(BlacksmithDB.Instance.WorkingOnHilt, true))
			{
				SubtractCurrency(BlacksmithDB.Instance.WorkingOnHilt, true);
				SetTreasure();
				BlacksmithDB.Instance.StartHammering();
				
				AudioSource.PlayClipAtPoint(enoughSound, transform.position);
				ActivateGivebutton(false);
				ActivateCost(false);
				
				StartCoroutine(BlacksmithBuilds());
				
				BangoMapping.Send("Click", "Upgrade", "Shop", "Build Item", "AYAKM", "CN");
			}
			else
			{
				blacksmithBubble.Text = blacksmithSaysTooLowCurrency;
				AudioSource.PlayClipAtPoint(notEnoughSound, transform.position);
			}
		}
	}
	
	/// <summary>
	/// Negative saved amounts count as zero, and any single shortfall fails the check. Example:
	/// needing 5 metal with 3 saved returns false whatever the other four amounts are. A failed
	/// cost lookup is only logged.
	/// </summary>
	bool CurrencyEnough(int itemIndex, bool hilt)
	{
		int candy, diamonds, fruits, metal, soulless;
		PersistantData.Instance.GetData(PersistantData.Save.Candy, out candy);
		PersistantData.Instance.GetData(PersistantData.Save.Diamonds, out diamonds);
		PersistantData.Instance.GetData(PersistantData.Save.Fruits, out fruits);
		PersistantData.Instance.GetData(PersistantData.Save.Metal, out metal);
		PersistantData.Instance.GetData(PersistantData.Save.Soulless, out soulless);
		
		if(candy < 0)
			candy = 0;
		if(diamonds < 0)
			diamonds = 0;
		if(fruits < 0)
			fruits = 0;
		if(metal < 0)
			metal = 0;
		if(soulless < 0)
			soulless = 0;
		
		int needCandy, needDiamonds, needFruits, needMetal, needSoulless;
		if(!BlacksmithDB.Instance.GetBlacksmithCost(out needCandy, out needDiamonds, out needFruits, out needMetal, out needSoulless, -1))
		{
			Debug.Log ("BlacksmithMenuControl.CurrencyEnough() Cost not found.");
		}
			
		if( needCandy > candy ||
			needDiamonds > diamonds ||
			needFruits > fruits ||
			needMetal > metal ||
			needSoulless > soulless)
		{
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Takes the same cost that CurrencyEnough checks from all five currencies without clamping.
	/// GiveCurrency calls it only after that check passes, and the save is written at once.
	/// </summary>
	void SubtractCurrency(int itemIndex, bool hilt)
	{
		int candy, diamonds, fruits, metal, soulless;
		PersistantData.Instance.GetData(PersistantData.Save.Candy, out candy);
		PersistantData.Instance.GetData(PersistantData.Save.Diamonds, out diamonds);
		PersistantData.Instance.GetData(PersistantData.Save.Fruits, out fruits);
		PersistantData.Instance.GetData(PersistantData.Save.Metal, out metal);
		PersistantData.Instance.GetData(PersistantData.Save.Soulless, out soulless);
		
		int needCandy, needDiamonds, needFruits, needMetal, needSoulless;
		if(!BlacksmithDB.Instance.GetBlacksmithCost(out needCandy, out needDiamonds, out needFruits, out needMetal, out needSoulless, -1))
		{
			Debug.Log ("BlacksmithMenuControl.SubtractCurrency() - Cost not found.");
		}
	
		candy -= needCandy;
		diamonds -= needDiamonds;
		fruits -= needFruits;
		metal -= needMetal;
		soulless -= needSoulless;
		
		PersistantData.Instance.SetData(PersistantData.Save.Candy, candy);
		PersistantData.Instance.SetData(PersistantData.Save.Diamonds, diamonds);
		PersistantData.Instance.SetData(PersistantData.Save.Fruits, fruits);
		PersistantData.Instance.SetData(PersistantData.Save.Metal, metal);
		PersistantData.Instance.SetData(PersistantData.Save.Soulless, soulless);
		PersistantData.Instance.Write();
		
		Debug.Log ("After subtract: c " + candy + " d " + diamonds + " f " + fruits + " m " + metal + " s " + soulless);
	}
	
	public void ActivateGivebutton(bool activate)
	{
		if(activate)
		{
			giveButton.SetActiveRecursively(true);
		}
		else
		{
			giveButton.SetActiveRecursively(false);	
		}
	}

	/// <summary>
	/// Reads the snapped item from the list rather than from the argument. The next arrow is hidden
	/// on the last item and the previous arrow on the first; with 4 blades, index 3 gives
	/// 3+1&gt;=4, which hides next.
	/// </summary>
	void ScrollListItemSnapped(IUIListObject item)
	{
		UIListItemContainer snappedItem = blades.SnappedItem as UIListItemContainer;	
		
		int index = snappedItem.Index;
		
		if((index+1)>=blades.Count)
		{
			nextBladeBtn.SetActive(false);
		}
		else if((index+1)<blades.Count)
		{
			nextBladeBtn.SetActive(true);
		}
		
		if(index==0)
		{
			prevBladeBtn.SetActive(false);
		}
		else if(index>0)
		{
			prevBladeBtn.SetActive(true);
		}
		
		ActivateEquipbutton(!SelectedIsSameAsEquipped());
	}
	
	/// <summary>
	/// Same arrow and equip-button logic for the hilt list.
	/// </summary>
	void ScrollListItemSnappedForHilt(IUIListObject item)
	{
		UIListItemContainer snappedItem = hilts.SnappedItem as UIListItemContainer;	
		
		
		
		int index = snappedItem.Index;
		
		if((index+1)>=hilts.Count)
		{
			nextHiltBtn.SetActive(false);
		}
		else if((index+1)<hilts.Count)
		{
			nextHiltBtn.SetActive(true);
		}
		
		if(index==0)
		{
			prevHiltBtn.SetActive(false);
		}
		else if(index>0)
		{
			prevHiltBtn.SetActive(true);
		}
		
		ActivateEquipbutton(!SelectedIsSameAsEquipped());
	}
	
	public void ActivateEquipbutton(bool activate)
	{
		if(activate)
		{
			equipButton.SetActiveRecursively(true);
		}
		else
		{
			equipButton.SetActiveRecursively(false);
		}
	}
	
	public void ActivateCost(bool activate)
	{
		if(activate)
		{
			costNode.SetActiveRecursively(true);
		}
		else
		{
			costNode.SetActiveRecursively(false);
		}
	}
	
	
	#endregion
	
	#region blacksmith
	/// <summary>
	/// Picks one state by priority. Hammering shows the countdown; a finished blade, then a
	/// finished hilt, runs BlacksmithFinished; an item already chosen shows its cost and the give
	/// button. Otherwise a new item is allocated, or the all-done message is shown when none is
	/// left.
	/// </summary>
	void BlacksmithOpened()
	{
		SetTreasure();
		
		Debug.LogWarning ("BlacksmithMenuControl.BlacksmithOpened();\n"
			+ 	"WorkingOnBlade[" + BlacksmithDB.Instance.WorkingOnBlade+ "]\n"
			+	"WorkingOnHilt["  + BlacksmithDB.Instance.WorkingOnHilt + "]\n"	
			+ 	"LastFinishedBlade[" + BlacksmithDB.Instance.LastFinishedBlade + "]\n"
			+	"LastFinishedHilt["  + BlacksmithDB.Instance.LastFinishedHilt + "]\n"
			+	"FinishDate["  + BlacksmithDB.Instance.FinishDate + "]\n"	
			+	"StartDate["  + BlacksmithDB.Instance.StartDate + "]\n"		
			+	"IsHammering["  + BlacksmithDB.Instance.IsHammering +"]"
		);
		
		if(BlacksmithDB.Instance.IsHammering)
		{
			Debug.Log("Is hammering");
			
			// We are already building
			ActivateGivebutton(false);
			ActivateCost(false);
			
			StartCoroutine(BlacksmithBuilds());
		}
		else if(BlacksmithDB.Instance.LastFinishedBlade >=0)
		{
			// The list position is evaluated as an argument before BlacksmithFinished resets the
			// last-finished flags, and UpdateLastFinished runs only afterwards.
			BlacksmithFinished(BlacksmithDB.Instance.GetBladeTableIndexOfLast(), false);
			BlacksmithDB.Instance.UpdateLastFinished();
		}
		else if(BlacksmithDB.Instance.LastFinishedHilt >=0)
		{
			BlacksmithFinished(BlacksmithDB.Instance.GetHiltTableIndexOfLast(), true);
			BlacksmithDB.Instance.UpdateLastFinished();
		}
		else if(BlacksmithDB.Instance.WorkingOnBlade >=0)
		{
			ActivateGivebutton(true);
		
			SetCosts(BlacksmithDB.Instance.WorkingOnBlade, false);
		
			ActivateCost(true);
			blacksmithBubble.Text = blacksmithSaysNeededForNext;
		}
		else if(BlacksmithDB.Instance.WorkingOnHilt >=0)
		{
			ActivateGivebutton(true);
			
			SetCosts(BlacksmithDB.Instance.WorkingOnHilt, true);
				
			ActivateCost(true);
			blacksmithBubble.Text = blacksmithSaysNeededForNext;
		}
		else
		{
			// The Working fields are read afterwards to tell which item, if any, was chosen.
			BlacksmithDB.Instance.GetAndAllocateRandomIndex();
			
			if(BlacksmithDB.Instance.WorkingOnBlade >=0)
			{
				var blade = BlacksmithDB.Instance.GetBladeInfoFromIndex(BlacksmithDB.Instance.WorkingOnBlade);
				Debug.Log("Will be working on blade " + blade.name + " c " + blade.costCandy + " d " + blade.costDiamond + " f " + blade.costFruit + " m " + blade.costMetal + " s " + blade.costSoulless);
			}
			else if(BlacksmithDB.Instance.WorkingOnHilt>=0)
			{
				var hilt = BlacksmithDB.Instance.GetHiltInfoFromIndex(BlacksmithDB.Instance.WorkingOnHilt);
				Debug.Log("Will be working on hilt " + hilt.name + " c " + hilt.costCandy + " d " + hilt.costDiamond + " f " + hilt.costFruit + " m " + hilt.costMetal + " s " + hilt.costSoulless);
			}
			
			if(BlacksmithDB.Instance.WorkingOnBlade >=0)
			{
				SetCosts(BlacksmithDB.Instance.WorkingOnBlade, false);
			}
			else if(BlacksmithDB.Instance.WorkingOnHilt >=0)
			{
				SetCosts(BlacksmithDB.Instance.WorkingOnHilt, true);
			}
			
			if(BlacksmithDB.Instance.WorkingOnBlade >=0 || BlacksmithDB.Instance.WorkingOnHilt >=0)
			{
				ActivateGivebutton(true);
			
				ActivateCost(true);
				blacksmithBubble.Text = blacksmithSaysNeededForNext;
			}
			else
			{
				// There is no more to work on, we are all done...
				ActivateGivebutton(false);
				ActivateCost(false);
				blacksmithBubble.Text = blacksmithSaysAllDone;
			}
		}

		// Registered on every opening so BlacksmithDB can call BlacksmithFinished while the panel
		// is open; BlacksmithClosed replaces it with null.
		BlacksmithDB.Instance.RegisterCallback(BlacksmithFinished);
	}
	
	void BlacksmithClosed()
	{
		BlacksmithDB.Instance.RegisterCallback(null);
	}
	#endregion

	/// <summary>
	/// StopAllCoroutines runs before the load and fade coroutines start, so only older ones are
	/// stopped, such as the delayed panel switch and the countdown.
	/// </summary>
	public void MapMenuButton()
	{	
		// Stop all coroutines, so that the waitAndGo breaks
		StopAllCoroutines();
		BlacksmithClosed();
		
		// Make sure we go to the map
		PersistantInfo.FromType = PersistantInfo.FromMenuType.Blacksmith;
		
		// Goes through the LoadLevel scene; the load waits fadeTime, which matches the fade-out,
		// so it happens once the screen is black.
		TriggerWaitAndLoad("MapMenu", true);
		
		TriggerFadeOut();
	}
	
	/// <summary>
	/// Scrolls one blade forward and does nothing on the last item; the three buttons below work
	/// the same way for the other direction and list.
	/// </summary>
	public void NextBladeButton()
	{
		UIListItemContainer snappedItem = blades.SnappedItem as UIListItemContainer;	
		
		int index = snappedItem.Index+1;
		
		if(index < blades.Count)
		{
			blades.ScrollToItem(blades.GetItem(index), 1.0f);
		}
		
	}
	
	public void PreviousBladeButton()
	{
		UIListItemContainer snappedItem = blades.SnappedItem as UIListItemContainer;	

		int index = snappedItem.Index-1;
		
		if(index >= 0)
		{
			blades.ScrollToItem(blades.GetItem(index), 1.0f);
		}
	}
	
	
	public void NextHiltButton()
	{
		UIListItemContainer snappedItem = hilts.SnappedItem as UIListItemContainer;	

		int index = snappedItem.Index+1;
		
		if(index < hilts.Count)
		{
			hilts.ScrollToItem(hilts.GetItem(index), 1.0f);
		}
		
	}
	
	public void PreviousHiltButton()
	{
		UIListItemContainer snappedItem = hilts.SnappedItem as UIListItemContainer;	

		int index = snappedItem.Index-1;
		
		if(index >= 0)
		{
			hilts.ScrollToItem(hilts.GetItem(index), 1.0f);
		}
	}
	
	/// <summary>
	/// Maps each centred list position to its table index and saves the pair as equipped only when
	/// both were found; the sword handler re-equips either way.
	/// </summary>
	public void BuildButton()
	{
		int indexOfBlade = -1;
		UIListItemContainer snappedItem = blades.SnappedItem as UIListItemContainer;	
		string wannaBuildName = "<Noname>";
		if(snappedItem != null)
		{
			indexOfBlade =  BlacksmithDB.Instance.GetBladeTableIndexOfIndex(snappedItem.Index);
			wannaBuildName = snappedItem.transform.GetChild(0).name + "(" + snappedItem.Index + ")(" + indexOfBlade + ")";
		}
		
		int indexOfHilt = -1;
		snappedItem = hilts.SnappedItem as UIListItemContainer;
		string wannaBuildWithName = "<Noname>";
		if(snappedItem != null)
		{
			indexOfHilt =  BlacksmithDB.Instance.GetHiltTableIndexOfIndex(snappedItem.Index);
			wannaBuildWithName = snappedItem.transform.GetChild(0).name + "(" + snappedItem.Index + ")(" + indexOfHilt + ")";
		}
		
		Debug.LogWarning("Building sword: " + wannaBuildName + " von " + wannaBuildWithName);
		
		if(indexOfBlade >= 0 && indexOfHilt >= 0)
		{
			PersistantData.Instance.SetData(PersistantData.Save.EquippedBlade, indexOfBlade);
			PersistantData.Instance.SetData(PersistantData.Save.EquippedHilt, indexOfHilt);
			PersistantData.Instance.Write();
		}
		ActivateEquipbutton(!SelectedIsSameAsEquipped());
		
		swordHandlerRef.ReEquip();
	}
	
	/// <summary>
	/// Compares list positions: the equipped pair, converted with GetIndexOf, against the snapped
	/// positions. The table lookups only detect failure; on failure it returns true, which keeps
	/// the equip button hidden.
	/// </summary>
	bool SelectedIsSameAsEquipped()
	{
		int equippedBlade;
		PersistantData.Instance.GetData(PersistantData.Save.EquippedBlade, out equippedBlade);
		int equippedHilt;
		PersistantData.Instance.GetData(PersistantData.Save.EquippedHilt, out equippedHilt);
		
		int indexOfBlade = BlacksmithDB.Instance.GetIndexOfBlade(equippedBlade);
		int indexOfHilt = BlacksmithDB.Instance.GetIndexOfHilt(equippedHilt);
		
		int wannaHaveBlade = -1;
		int wannaHaveHilt = -1;
		int toDisplayIndexOfBlade=-1;
		int toDisplayIndexOfHilt = -1;
		UIListItemContainer snappedItem = blades.SnappedItem as UIListItemContainer;	
		if(snappedItem != null)
		{
			toDisplayIndexOfBlade = snappedItem.Index;
			wannaHaveBlade =  BlacksmithDB.Instance.GetBladeTableIndexOfIndex(toDisplayIndexOfBlade);
		}
		else
		{
			Debug.LogWarning("No UIListItemContainer found for blades.");
		}
		
		snappedItem = hilts.SnappedItem as UIListItemContainer;
		if(snappedItem != null)
		{
			toDisplayIndexOfHilt =  snappedItem.Index;
			wannaHaveHilt = BlacksmithDB.Instance.GetHiltTableIndexOfIndex(toDisplayIndexOfHilt);
		}
		else
		{
			Debug.LogWarning("No UIListItemContainer found for hilt.");
		}
		
		// If we have not found any items for some reason, do not possibilitate to continue.
		// This makes the buttons inactiv.
		if(wannaHaveBlade <0 || wannaHaveHilt<0)
		{
			return true;	
		}
		
		return ((indexOfBlade == toDisplayIndexOfBlade) && (indexOfHilt == toDisplayIndexOfHilt));
	}

	#region Sounds
	public void AnvilSound()
	{
		AudioSource.PlayClipAtPoint(anvilSound, transform.position);
	}	

	public void FaceSound()
	{
		AudioSource.PlayClipAtPoint(faceSound, transform.position);
	}

	public void GruntSound()
	{
		AudioSource.PlayClipAtPoint(gruntSound, transform.position);
	}
	#endregion
	
	public void TriggerWaitAndLoad(string name, bool usingLoader = false)
	{
		StartCoroutine(WaitAndLoad(name, usingLoader));
	}
	
	public void TriggerFadeIn()
	{
		StartCoroutine(FadeIn(
			new Color(0.0f, 0.0f, 0.0f, 1.0f), // From black
			new Color(0.0f, 0.0f, 0.0f,	0.0f), // To transparent
			fadeTime));
	}
	
	public void TriggerFadeOut()
	{
		StartCoroutine(FadeOut(
			new Color(0.0f, 0.0f, 0.0f,	0.0f), // From transparent
			new Color(0.0f, 0.0f, 0.0f, 1.0f), // To black
			fadeTime));
	}
	
	/// <summary>
	/// UI input is blocked during the wait. With the loader, the target name is stored in
	/// PersistantInfo and the LoadLevel scene is loaded instead.
	/// </summary>
	IEnumerator WaitAndLoad(string name, bool usingLoader)
	{
		Debug.Log ("WaitAndLoad starts.");
		
		UIManager.instance.blockInput = true;
		
		yield return new WaitForSeconds(fadeTime);
		
		if(usingLoader)
		{
			PersistantInfo.ToLevelString = name;
			Application.LoadLevel("LoadLevel");
		}
		else
		{
			Application.LoadLevel(name);
		}
	}
	
	/// <summary>
	/// Lerps the plane's colour by elapsed/time; with fadeTime 1, alpha is about 0.75 after 0.25 s.
	/// The exact target is set afterwards because the last frame may stop short, and the plane is
	/// then deactivated so it no longer covers the scene.
	/// </summary>
	IEnumerator FadeIn(Color fromColor, Color toColor, float time)
	{
		Debug.Log ("FadeIn starts. " + time);
				
		fadePlane.active = true;
		fadePlane.renderer.material.color = fromColor;
		float elapsed = 0;
		
		while(elapsed < time)
		{
			fadePlane.renderer.material.color = Color.Lerp(fromColor, toColor, elapsed/time);
			yield return null;
			elapsed += Time.deltaTime;
		}
		
		fadePlane.renderer.material.color = toColor;
		fadePlane.active = false;
		
		Debug.Log ("FadeIn done.");
		
	}
	
	/// <summary>
	/// Uses the same interpolation, but the plane stays active and black to cover the scene until
	/// the load replaces it.
	/// </summary>
	IEnumerator FadeOut(Color fromColor, Color toColor, float time)
	{
		Debug.Log ("FadeOut starts. " + time);
				
		fadePlane.renderer.material.color = fromColor;
		fadePlane.active = true;
		
		float elapsed = 0;
		
		while(elapsed < time)
		{
			fadePlane.renderer.material.color = Color.Lerp(fromColor, toColor, elapsed/time);
			yield return null;
			elapsed += Time.deltaTime;
		}
		
		fadePlane.renderer.material.color = toColor;
		
		Debug.Log ("FadeOut done.");
		
	}

}
