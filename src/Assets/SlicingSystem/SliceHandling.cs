/*
 * Turns one tracked touch into a blade slice. On each move it records the point, raycasts at that
 * point and along the segment from the previous point, and tells enemies they were hit. A collider
 * on the Shielded layer stops the slice until the next touch begins, plays sparks and a sound, and
 * ends the combo. The static multiplier is raised from outside through IncreaseCombo, and EndCombo
 * turns it into bonus resources before resetting. The touch handlers share touchIndex, lastPoint,
 * sliceActive and hits, and SimpleRaycasting must run before PreviousRaycasting because the latter
 * skips colliders already in hits.
 */
using UnityEngine;

public class SliceHandling : Touchable {
	
	
	#region slice Increase
	public float comboTimeLimit = 0.5f;
	/// <summary>
	/// Holds the Time.time of the last IncreaseCombo; OnTouchMove ends the combo once
	/// comboTimeLimit has passed since then.
	/// </summary>
	private float lastComboTime;
	public bool newSlice;
	private bool willMovePoints;
	private Vector3 moveDiff;
	
	protected EnemyScript[] cachedEnemies;
	
	public int multiplierDouble = 3;
	public int multiplierTripple = 6;
	
	/// <summary>
	/// Static, so every SliceHandling shares one combo count.
	/// </summary>
	private static int multiplier;
	
	public ParticleSystem metalParticles;
	#endregion

	public int ComboCandy {get;set;}
	public int ComboDiamond {get;set;}
	public int ComboFruit {get;set;}
	public int ComboMetal {get;set;}
	public int ComboSoulless {get;set;}
		
	public GameObject trail;
	int currentPoint;
	Vector3[] storedPoints;
	/// <summary>
	/// Capacity of the storedPoints ring; StorePoint wraps the write index to 0 when it reaches
	/// this.
	/// </summary>
	public int storedPointCount = 100;
	LineRenderer lineRenderer;

	public Vector3 deltaMouse;

	/// <summary>
	/// While set, all three touch handlers return before calling the base handlers.
	/// </summary>
	bool lockedTouch;
	
	protected NewTrail trailRenderer;
	
	/// <summary>
	/// Cleared by a Shielded hit or LockTouch and set only in OnTouchBegin. While false, raycasts
	/// stop hitting enemies and the trail stops following the touch.
	/// </summary>
	private bool sliceActive;
	private Vector3 lastPoint;

	public float trailAtDepth = -2f;
	
#region colors
	/// <summary>
	/// Static so the colours can be set before any slicer exists, but they are copied into the
	/// trail only in Start.
	/// </summary>
	protected static Color bladeColor = Color.white;
	protected static Color bladeColor2 = Color.white;

	#endregion
	#region instance related
	private static SliceHandling instance = null;
	public static SliceHandling Instance
	{
		get{ return instance;}
	}
	#endregion
	
	#region sounds
	[System.Serializable]
	public class Sounds
	{
		public AudioClip[] slice;
		public AudioClip sliceYeah;
		public AudioClip sliceMetal;
	}
	
	public Sounds sounds;
	#endregion

	#region velocity
	public Vector3 GetSlicePosition
	{
		get{ return trail.transform.position;}
	}
	
	public Vector3 GetSliceVector
	{
		// Gives the per-second velocity of the latest move: a move of 0.2 units in a 0.02 s frame
		// gives 10 units per second. It is zero right after a touch begins.
		get{ return deltaMouse/Time.deltaTime;}
	}
	
	public int MultiplierCount
	{
		get{ return multiplier;}	
	}
	#endregion
	
	#region lock touch
	public bool Locked
	{
		get{ return lockedTouch;}
	}
	#endregion
	
	#region Awake
	void Awake()
	{
		instance = this;
	}
	#endregion
	
	public static Color BladeColor
	{
		get{ return bladeColor;}
		set{ bladeColor = value;}
	}
	
	public static Color BladeColor2
	{
		get{ return bladeColor2;}
		set{ bladeColor2 = value;}	
	}
	
	#region Start
	/// <summary>
	/// -1 means no touch owns the slice; the first touch to begin claims it, and other touches are
	/// ignored until it ends.
	/// </summary>
	protected int touchIndex = -1;
	// Use this for initialization
	void Start () {
	
		storedPoints = new Vector3[storedPointCount];
		lastPoint = Vector3.zero;
		if(trail)
		{
			trailRenderer = trail.GetComponent<NewTrail>();
			if(!trailRenderer)
				Debug.LogWarning("No trail renderer.");
		}
		else Debug.LogWarning("No trail object.");
		
		// Enemies are gathered once here, so any created after Start receive neither DetectTouch
		// nor Unhit calls.
		cachedEnemies = (EnemyScript[])FindObjectsOfType(typeof(EnemyScript));
			
		if(trailRenderer)
		{
			trailRenderer.colors[0] = bladeColor;
			trailRenderer.colors[1] = bladeColor2;
		}
		
	}
	#endregion
	
	#region OnTouchEnter
	public override void OnTouchBegin(InputHandler.TouchInfo touchRef)
	{
		if(lockedTouch)
			return;
			
		base.OnTouchBegin(touchRef);
		
		if(trail == null) return;
		
		if(touchIndex != -1)
			return;
		touchIndex = touchRef.InputIndex;
		
		newSlice = true;
	
		// Touch positions are treated as viewport coordinates.
		Vector3 vec = Camera.mainCamera.ViewportToWorldPoint(touchRef.Position);
		
		sliceActive = true;
		
		// first=true restarts the point buffer at index 0 for the new slice.
		StorePoint(vec, true);
		SimpleRaycasting(vec);
		
		// The trail is drawn at a fixed depth, while raycasts and stored points use the touch
		// point itself.
		vec.z = trailAtDepth;
		
		trail.transform.localPosition = vec;
		
		trailRenderer.emit = true;
		
		deltaMouse = Vector3.zero;
			
		// z is kept at 0 so move deltas and the segment raycast stay planar.
		lastPoint = vec;
		lastPoint.z = 0;
		
	}
	#endregion

	#region OnSliceEnd
	public override void OnTouchEnd(InputHandler.TouchInfo touchRef)
	{
		if(lockedTouch)
			return;
			
		base.OnTouchEnd(touchRef);
		
		if(trail == null)return;
		
		if(touchIndex != touchRef.InputIndex)
			return;
		
		touchIndex = -1;
			
		// Ending the touch always settles the combo, whatever its size.
		EndCombo();
			
		trailRenderer.emit = false;
		
		// Every cached enemy gets Unhit(false) here, whereas a Shielded hit calls Unhit(true) on
		// the struck enemy only.
		foreach(EnemyScript enemy in cachedEnemies)
		enemy.Unhit(false);

	}
	#endregion
	
	#region OnSliceMove
	public override void OnTouchMove(InputHandler.TouchInfo touchRef)
	{
		if(lockedTouch)
			return;
			
		base.OnTouchMove(touchRef);
		
		if(trail == null) return;
		
		if(touchIndex != touchRef.InputIndex)
			return;
		
		// With comboTimeLimit 0.5 and the last IncreaseCombo at 10.0 s, a move at 10.6 s ends the
		// combo before this move's hits are checked. With multiplier 0, nothing happens.
		if(Time.time > lastComboTime+comboTimeLimit && multiplier != 0)
			EndCombo();
			
		Vector3 vec = Camera.mainCamera.ViewportToWorldPoint(touchRef.Position);

		StorePoint(vec);
		// Fills hits, which PreviousRaycasting reads next.
		SimpleRaycasting(vec);
		
		Vector3 flatPoint = vec;
		flatPoint.z = 0;
		// Runs before lastPoint is updated, so the segment covers exactly the movement since the
		// previous event.
		PreviousRaycasting(lastPoint, flatPoint, touchRef);
		deltaMouse = flatPoint - lastPoint;
		
		lastPoint = flatPoint;
		
		foreach(EnemyScript enemy in cachedEnemies)
		enemy.DetectTouch(vec);
		
		// After a Shielded hit the trail stays put while points are still stored.
		if(sliceActive)
		{
			vec.z = trailAtDepth;
			trail.transform.localPosition = vec;
		}
			
	}
	#endregion

	public void DisableTrail()
	{
		LockTouch();
		touchIndex = -1;
		if(trailRenderer)
			trailRenderer.emit = false;	
	}
	
	#region StorePoint
	/// <summary>
	/// Stores the point with z forced to 0 and returns the next write index. With storedPointCount
	/// 100, the 100th store writes index 99 and returns 0, so the next point overwrites the oldest.
	/// </summary>
	int StorePoint(Vector3 position, bool first = false)
	{
		position.z = 0;
		if(first) currentPoint = 0;

		storedPoints[currentPoint++] = position;

		currentPoint %= storedPointCount;
		return currentPoint;
	}
	
	void PaintLine()
	{
		lineRenderer.SetVertexCount(currentPoint);
		for(int i = 0; i<currentPoint; i++)
		{
			lineRenderer.SetPosition(i, storedPoints[i]);	
		}
		lineRenderer.SetColors(new Color(0,0,0), new Color(1000,1000,1000));
	}
	#endregion
	
	#region raycasting
    RaycastHit[] hits;
	private void SimpleRaycasting(Vector3 pos)
	{
		Ray bang = new Ray(pos, Vector3.forward);
		// One bit per named layer; Touchable is left out here and is checked only by the segment
		// raycast.
		LayerMask mask = 1<<LayerMask.NameToLayer("Destroyable") 
						| 1<<LayerMask.NameToLayer("Shielded") 
						| 1<<LayerMask.NameToLayer("SliceOnly")
						| 1<<LayerMask.NameToLayer("LumpClouds");
		// The ray runs from the touch point along +z for 200 units.
		hits = Physics.RaycastAll(bang, 200, mask);
		
		// Hits are sorted nearest first, so a Shielded hit clears sliceActive before farther
		// colliders are reached, and those are then skipped.
		System.Array.Sort(hits, 
	                  delegate(RaycastHit a, RaycastHit b) {
	                    return a.distance.CompareTo(b.distance); });
		
		foreach(RaycastHit hit in hits)
		{
			// The else below pairs with the inner layer test, so both branches run only while
			// sliceActive is true.
			if(sliceActive)
			if(hit.collider.gameObject.layer == LayerMask.NameToLayer("Shielded"))
			{
				Debug.Log("SMACK into METAL! "+hit.collider.gameObject.name);
				EndCombo();
				sliceActive = false;
				metalParticles.Play();
				metalParticles.transform.position = hit.point;
				SoundPlayer.CreateSourceAtPoint(sounds.sliceMetal, trail.transform, false, 1.0f, 1.0f);
				if(Helper.FindEnemyParent(hit.collider.transform))
				Helper.FindEnemyParent(hit.collider.transform).Unhit(true);
			}
			else
			{
				EnemyScript enemyRef = Helper.FindEnemyParent(hit.collider.transform);
				if(enemyRef != null)
				{
					// The direction is the planar offset from lastPoint. During a move this is the
					// movement since the previous event; at touch begin it is measured from where
					// the previous slice left lastPoint.
					enemyRef.GotHit(Vector3.Scale(pos - lastPoint, new Vector3(1,1,0)));
				}
			}
		}
	}
	
	private RaycastHit[] bigHits;
	/// <summary>
	/// Catches colliders swept between two touch events, which a raycast at each point alone does
	/// not reach.
	/// </summary>
	private void PreviousRaycasting(Vector3 last, Vector3 current, InputHandler.TouchInfo touchRef = null)
	{
		Vector3 lastToCurrent = current - last;

		Ray sliceRay = new Ray(last, lastToCurrent.normalized);
		
		LayerMask mask = 1<<LayerMask.NameToLayer("Destroyable") 
						| 1<<LayerMask.NameToLayer("Shielded") 
						| 1<<LayerMask.NameToLayer("SliceOnly")
						| 1<<LayerMask.NameToLayer("LumpClouds")
						| 1<<LayerMask.NameToLayer("Touchable") ;
		bool found = false;
		
		// The cast length equals the segment, so nothing beyond the current point is hit.
		bigHits = Physics.RaycastAll(sliceRay, lastToCurrent.magnitude, mask); 
		
		System.Array.Sort(bigHits, 
	                  delegate(RaycastHit a, RaycastHit b) {
	                    return a.distance.CompareTo(b.distance); });
		
		foreach(RaycastHit big in bigHits)
		{
			foreach(RaycastHit small in hits)
			{
				// The assignment in the condition leaves found true only when the point raycast
				// already hit this collider, so no collider is hit twice in one move.
				if(found = (small.collider == big.collider))
					break;
			}
			if(found) continue;

			
			// Unlike SimpleRaycasting, a Shielded collider is handled here even when sliceActive
			// is already false.
			if(big.collider.gameObject.layer == LayerMask.NameToLayer("Shielded"))
			{
				Debug.Log("SMACK into METAL! "+big.collider.gameObject.name);
				sliceActive = false;
				metalParticles.Play();
				metalParticles.transform.position = big.point;
				SoundPlayer.CreateSourceAtPoint(sounds.sliceMetal, transform, false, 1.0f, 1.0f);	
				EndCombo();
				if(Helper.FindEnemyParent(big.collider.transform))
				Helper.FindEnemyParent(big.collider.transform).Unhit(true);
				
				// Moving the trail to the hit point and storing it makes the visible slice stop at
				// the metal.
				trail.transform.localPosition = big.point;
				StorePoint(big.point);
			}
			else if(big.collider.gameObject.layer == LayerMask.NameToLayer("Touchable")){
				// Touchable colliders are forwarded to the player whether or not the slice is
				// active.
				FinnMovement.Instance.SliceInto(touchRef, true);
			}
			else if(sliceActive)
			{
				// Other colliders count as a swept hit only while the slice is still active.
				EnemyScript enemyRef = Helper.FindEnemyParent(big.collider.transform);
				if(enemyRef != null)
				{
					
					enemyRef.GotHitBig();
				}
			}
		}
	}
	#endregion
	
	#region MoveStoredPoints
	/// <summary>
	/// storedPoints is left untouched. The trail object is cloned at its position offset by diff,
	/// the clone becomes the trail and its NewTrail is re-read, and then the old object is
	/// destroyed.
	/// </summary>
	public void MoveStoredPoints(Vector2 diff)
	{
		GameObject old = trail;
		trail = (GameObject)Instantiate(trail, trail.transform.position + (Vector3)diff, Quaternion.identity);
		trail.name = "Trail";
		trail.active = true;
		trailRenderer = trail.GetComponent<NewTrail>();
		Destroy(old);
	}
	#endregion
	
	#region Lock/Unlock Touch
	public void LockTouch()
	{
		// Clearing sliceActive stops hits at once; UnlockTouch does not restore it, and only the
		// next OnTouchBegin does.
		lockedTouch = true;
		sliceActive = false;
	}
	public void UnlockTouch()
	{
		lockedTouch = false;
	}
	#endregion
	
	#region combos
	/// <summary>
	/// Called on touch end, on a Shielded hit and on combo timeout, including when the multiplier
	/// is 0, in which case it only logs and resets.
	/// </summary>
	public void EndCombo()
	{
		
		
		Vector3 playerPosition = FinnMovement.Instance.charControllerRef.transform.position;
		Vector3 wantedPositionOnScreen = Camera.mainCamera.WorldToViewportPoint(playerPosition);
		
		// With multiplierDouble 3 and multiplierTripple 6, a multiplier of 7 doubles each counter,
		// so ComboCandy 4 adds 8 candy. A multiplier of 4 adds 4, and below 3 nothing is added.
		if(multiplier >= multiplierTripple)
		{
			GUIHandler.Instance.StartCoroutine(GUIHandler.Instance.BonusToBackpack(wantedPositionOnScreen, ComboType.Bonus3));
			
			FinnMovement.Instance.CollectedCandy+=2*ComboCandy;
			FinnMovement.Instance.CollectedDiamond+=2*ComboDiamond;
			FinnMovement.Instance.CollectedFruit+=2*ComboFruit;
			FinnMovement.Instance.CollectedMetal+=2*ComboMetal;
			FinnMovement.Instance.CollectedSoulless+=2*ComboSoulless;
		}
		else if(multiplier >= multiplierDouble)
		{
			GUIHandler.Instance.StartCoroutine(GUIHandler.Instance.BonusToBackpack(wantedPositionOnScreen, ComboType.Bonus2));
			
			FinnMovement.Instance.CollectedCandy+=1*ComboCandy;
			FinnMovement.Instance.CollectedDiamond+=1*ComboDiamond;
			FinnMovement.Instance.CollectedFruit+=1*ComboFruit;
			FinnMovement.Instance.CollectedMetal+=1*ComboMetal;
			FinnMovement.Instance.CollectedSoulless+=1*ComboSoulless;
		}
		
		Debug.Log("Combo is over ("+multiplier+") "+ComboCandy+" "+ComboDiamond+" "+ComboFruit+" "+ComboMetal+" "+ComboSoulless);
		
		// This threshold is a literal 6, separate from multiplierTripple.
		if(multiplier >= 6)
		{
				if(GameCenterHandler.Instance)
				{
					string achievementID = GameCenterHandler.Instance.GetAchievementId((int)GC_AchievementTypes.Spree3x);
					GameCenterHandler.Instance.ReportProgress(achievementID, 100.0f);
					Debug.LogWarning("ACHIEVEMENT: "+achievementID);
				}	
				else
				{
					Debug.LogWarning("No GameCenter object found.");
				}
		}
		
		multiplier = 0;	
		// The counters reset with the multiplier, so each combo pays out only what was collected
		// during it.
		ComboCandy = ComboDiamond = ComboFruit = ComboMetal = ComboSoulless = 0;
	}
	
	public void IncreaseCombo()
	{
		multiplier++;
		Debug.Log("Combo multiplier "+multiplier);
		lastComboTime = Time.time;
	}
	#endregion
}
