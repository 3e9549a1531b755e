/*
 * Runs a frozen guest that the player frees by slicing its ice, one stage per slice, or breaks at
 * once with a big-game hurter. Breaking the ice shows the crushed animation, turns off the
 * colliders, saves the guest as rescued and locks Finn's movement. At the end of a level it then
 * plays the guest reveal, the dialog, the loot count and the next scene load; elsewhere it plays
 * the reveal and then the dialog. Restart puts the ice back to its first stage. FrozenGuestThawed
 * is a child body that bounces under its own gravity once unfrozen.
 */
using UnityEngine;
using System.Collections;

public class FrozenGuest : EndLevelTrigger
{
	
	/// <summary>
	/// The ice stages are shown in order, starting from index 0. Each slice activates the next
	/// stage without hiding the earlier ones. When the index reaches the array length, the ice
	/// breaks.
	/// </summary>
	public GameObject[] IceSpriteProgression;
	public GameObject crushed;
	
	private int spriteIndex;
	/// <summary>
	/// Set by IceBroken so that later slices do nothing until Restart clears it.
	/// </summary>
	private bool finished;
	
	private CharacterController control;
	private Vector3 startPos;
	
	public bool isEndOfLevel;
	/// <summary>
	/// Key for the saved rescued state, and also recorded as the level the player leaves from.
	/// </summary>
	public int guestNumber;
	public DialogContainer dialog;
	public GameObject guest;
	public Transform guestFace;
	
	public FrozenGuestData data = new FrozenGuestData();

	private FrozenGuestThawed thawed;

	public class FrozenGuestData : EnemyData
	{

	}

	public override EnemyData DataHolder
	{
		get 
		{
			return data;
		}
	}
	
	void Start()
	{
		// The guest stays hidden until ShowGuest reveals it.
		guest.SetActiveRecursively(false);
		thawed = GetComponentInChildren<FrozenGuestThawed>();
		hurtFinnOnContact = false;
		State = EnemyState.Active;
		foreach(GameObject iceSprite in IceSpriteProgression)
			iceSprite.SetActiveRecursively(false);
		
		crushed.SetActiveRecursively(false);
		spriteIndex = 0;
		IceSpriteProgression[0].SetActiveRecursively(true);
		thawed.collider.enabled = false;
		finnReference = FinnMovement.Instance;
		
		// if guestFace is not set, use the first portrait in the dialog that isn't Jake or Finn
		if(!guestFace)
		{
			foreach(DialogContainer.Paragraph paragraph in dialog.conversation.paragraphs)
			{
				if(!paragraph.portraitTransform.name.Contains("Jake") && !paragraph.portraitTransform.name.Contains("Finn") && paragraph!=null)
				{
					guestFace = paragraph.portraitTransform;
					break;
				}
			}
		}
	}
	
	public override void SliceCall()
	{
		if(finished)
			return;

		// With three stages, the first slice shows stage 1 and the second shows stage 2. The third
		// slice makes the index 3, equal to the length, so the ice breaks.
		spriteIndex ++;
		if(spriteIndex == IceSpriteProgression.Length)
		{
			SoundPlayer.CreateSourceAtPoint(sounds.crush, finnReference.transform, false);
			IceBroken();
		}
		else
		{
			SoundPlayer.CreateSourceAtPoint(sounds.chip, finnReference.transform, false);
			IceSpriteProgression[spriteIndex].SetActiveRecursively(true);
		}
	}
	
	public override void GotHitByHurter(Hurter hurter)
	{
		// Only hurters flagged killsBigGame break the ice outright; all other hurters are ignored.
		if(hurter.killsBigGame)
		{
			IceBroken();
			if(GameCenterHandler.Instance)
			{
				string achievementId = GameCenterHandler.Instance.GetAchievementId((int)GameCenterHandler.AchievementType.frozenGuest);
				GameCenterHandler.Instance.ReportProgress(achievementId, 100.0);
				Debug.LogWarning("ACHIEVEMENT: " + achievementId);
			}
			else
			{
				Debug.LogWarning("No GameCenterObject found");
			}
		}
	}
	
	void IceBroken()
	{
		finished = true;

		SliceHandling.Instance.DisableTrail();

		foreach(GameObject iceSprite in IceSpriteProgression)
			iceSprite.SetActiveRecursively(false);
		
		// set crushed to active
		crushed.SetActiveRecursively(true);
		crushed.GetComponent<RealTimeAnimation>().AnimStart();
		
		// disable main collider box
		foreach(Collider col in GetComponentsInChildren<Collider>())
			col.enabled = false;
		
		// set current low tide's RESCUED variable
		if(SettingsContainer.GetGuestRescuedState(guestNumber) <= 0)
			PersistantInfo.NewGuest = true;
		else
			PersistantInfo.NewGuest = false;
				
		// NewGuest is worked out above from the stored state before this line overwrites it with
		// 1; read afterwards, it would always say the guest was already rescued.
		SettingsContainer.SetGuestRescuedState(guestNumber, 1);
		PersistantData.Instance.SetData(PersistantData.Save.RescuedGuest, SettingsContainer.GuestsRescuedString());
		PersistantData.Instance.Write();
		finnReference.LockMovement();
		
		// if it's the end of the level, go to a map. otherwise, go through a dialog.
		if(isEndOfLevel)
		{
			SoundPlayer.CreateSourceAtPoint(sounds.finish, finnReference.transform, false);
			StartCoroutine(LevelEnd());
		}
		else
		{
			StartCoroutine(StartDialog());
			if(GameCenterHandler.Instance)
			{
				string achievementId = GameCenterHandler.Instance.GetAchievementId((int)GameCenterHandler.AchievementType.rescuedGuest);
				GameCenterHandler.Instance.ReportProgress(achievementId, 100.0);
				Debug.LogWarning("ACHIEVEMENT: " + achievementId);
			}
			else
			{
				Debug.LogWarning("No GameCenter object found.");
			}
		}
	}
	
	/// <summary>
	/// The dialog starts only after the reveal finishes. It is not awaited, unlike in LevelEnd.
	/// </summary>
	IEnumerator StartDialog()
	{
		yield return StartCoroutine(ShowGuest());
		StartCoroutine(dialog.DialogPlayer());
	}


	/// <summary>
	/// Turning all child colliders back on also turns on the thawed body's collider. thawed.Reset
	/// runs afterwards and turns it off again, so this order must stay. StopAllCoroutines cancels
	/// any reveal or dialog still running.
	/// </summary>
	public virtual void Restart ()
	{
		base.Restart ();
		StopAllCoroutines();
		State = EnemyState.Active;
		foreach(GameObject iceSprite in IceSpriteProgression)
			iceSprite.SetActiveRecursively(false);
		
		crushed.SetActiveRecursively(false);
		spriteIndex = 0;
		IceSpriteProgression[0].SetActiveRecursively(true);
		foreach(Collider col in GetComponentsInChildren<Collider>())
			col.enabled = true;
		thawed.Reset ();
		finished = false;
		crushed.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// After half a second, moves the guest face under the guest at 0.8 scale and local z 20. It
	/// then flies the guest from 15 units above this object to mid-screen, taking the length of the
	/// guest's animation clip. It holds for a second, slides the guest down, and returns the face
	/// to its old parent.
	/// </summary>
	IEnumerator ShowGuest()
	{
		yield return new WaitForSeconds(0.5f);
		guest.SetActiveRecursively(true);
		
		Transform oldParent = null;
		if(guestFace)
		{
			oldParent = guestFace.parent;
			
			guestFace.parent = guest.transform;
			guestFace.localScale = 0.8f * Vector3.one;
			guestFace.localPosition = new Vector3(0,0,20f);
		}
		
		Vector3 startPos = transform.position + new Vector3(0,15,0);
		yield return StartCoroutine(GUIHandler.Instance.IconToMidscreen(startPos, guest, guest.animation.clip.length));
		yield return new WaitForSeconds(1f);
		
		float t = 0;
		// The guest moves down 300 units per second for about half a second. At 60 fps that is
		// about 30 frames of 5 units each, roughly 150 units in total.
		while(t < 0.5f)
		{
			guest.transform.position += Vector3.down*300f*Time.deltaTime;
			
			yield return 0;
			t+=Time.deltaTime;
		}

		if(guestFace)
			guestFace.parent = oldParent;
	}
	
	/// <summary>
	/// Ends the level in this order: reveal, dialog, loot count, fade out. It then loads a comic,
	/// the blacksmith menu or the map menu.
	/// </summary>
	public IEnumerator LevelEnd()
	{
		GUIHandler.Instance.GameIsRunning = false;
		GUIHandler.Instance.CountupShowing = true;
		
		yield return StartCoroutine(ShowGuest());
		yield return StartCoroutine(dialog.DialogPlayer());
		
		GUIHandler.Instance.GameIsRunning = false;
		yield return StartCoroutine(CountLoot());

		GUIHandler.Instance.TriggerFadeOut();
		PersistantInfo.FromType = PersistantInfo.FromMenuType.Level;
		PersistantInfo.FromNumber = guestNumber;
		
		// the player must have finished a comic guest to get the comic
		if(comicName != string.Empty)
		{
			PersistantInfo.ToLevelString = "MapMenu";
			
			PersistantInfo.FromType = PersistantInfo.FromMenuType.Comic;
			GUIHandler.Instance.TriggerWaitAndLoad(comicName);
		}
		else if(GUIHandler.Instance.ToBlacksmith)
			GUIHandler.Instance.TriggerWaitAndLoad("BlacksmithMenu");
		else
			GUIHandler.Instance.TriggerWaitAndLoad("MapMenu");

		GUIHandler.Instance.CountupShowing = false;
		yield return null;
	}
}

/// <summary>
/// The body stays inert with its collider off until UnFreeze. After that, Update adds extra
/// downward velocity each frame and every collision kicks it upward.
/// </summary>
public class FrozenGuestThawed : MonoBehaviour
{
	public Vector3 startPos;
	private CharacterController control;
	private bool thawed;
	
	public float gravity;
	public float jumpHeight;
	
	// Use this for initialization
	void Start () 
	{
		// Start position captured here so that Reset can put the body back.
		startPos = transform.position;
		collider.enabled = false;
	}
	
	public void UnFreeze()
	{
		thawed = true;
		collider.enabled = true;
	}
	
	void Update () 
	{
		if(!thawed)
			return;
		
		// With gravity 20, half a second of frames lowers the vertical velocity by about 10 units
		// per second.
		rigidbody.velocity += new Vector3(0,-gravity * Time.deltaTime, 0);
	}
	
	void OnCollisionEnter () 
	{
		// Each contact adds jumpHeight of upward velocity on top of the current velocity, which
		// makes the body bounce.
		rigidbody.velocity += new Vector3(0,jumpHeight,0);
	}
	
	public void Reset()
	{
		transform.position = startPos;
		collider.enabled = false;
		rigidbody.velocity = Vector3.zero;
		thawed = false;
	}
}
