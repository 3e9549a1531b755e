/*
 * Drives a spider that drops on a thread, grabs the player on contact, and climbs back to its
 * start point; if it carries the player all the way up, the player takes one damage. Attack
 * measures the drop with a downward raycast, falls for fallTime and rises for riseTime, and locks
 * the camera while carrying the player near the start. Slicing frees the player, hides the thread
 * and sends the body upward through Escape. Restart reparents the pieces, restarts the group and
 * unlocks the camera.
 */
using UnityEngine;
using System.Collections;

public class Spider : EnemyScript 
{
	[System.Serializable]
	public class Sounds
	{
		public AudioClip attack;
		public AudioClip grabFinn;
		public AudioClip death;
		public AudioClip nearKillLoop;
	}
	
	public Sounds sounds;
	
	public SpiderData data = new SpiderData();
	public float fallTime;
	public float riseTime;
	/// <summary>
	/// The farthest the spider can drop, and the range of the ground raycast.
	/// </summary>
	public float threadLength = 500.0F;
	private Vector3 startPoint;
	private bool carriesFinn = false;
	public Transform thread;
	
	private Vector3 normalOffset;
	
	public override EnemyData DataHolder 
	{
		get { return data; }
	}
	
	CamFollow cam;
	
	void Start()
	{
		cam = (CamFollow)FindObjectOfType(typeof(CamFollow));
		normalOffset = normal.transform.localPosition;
		// SliceCall and Escape unparent normal and sliced, so their local offsets are kept for
		// Restart.
		sliceOffset = sliced.transform.localPosition;
	}
	
	public override void ControlledStart ()
	{
		base.ControlledStart ();
		startPoint = transform.position;
		// Restart calls Group.Restart, so the spider expects its parent to hold an EnemyGroup.
		Group = transform.parent.GetComponent<EnemyGroup>();
	}
	
	private bool rising;
	
	public override void StartBehaviour (Transform player, EnemyData enemyData, int index)
	{
		State = EnemyState.Active;
		StartCoroutine(Attack(player));
	}

	private IEnumerator Attack(Transform player)
	{
		// The attack sound plays at the player's transform, not at the spider.
		SoundPlayer.CreateSourceAtPoint(sounds.attack, finnReference.transform, false, 1, 1);
		float distance = 0;
		RaycastHit hit;
		// Drops down to the first Collision-layer hit, otherwise the full threadLength; e.g. a
		// floor 200 units below with fallTime 2 gives 100 units per second.
		if(Physics.Raycast(transform.position, -transform.up, out hit, threadLength, 1<<LayerMask.NameToLayer("Collision")))
		{
			distance = Vector3.Distance(transform.position, hit.point);
		}
		else
		{
			distance = threadLength;
		}
		
		rising = false;
		
		for(float t = 0; t < fallTime; t += Time.deltaTime)
		{
			
			// The fall stops early once the player is grabbed, or once the spider is below the
			// bottom edge of the camera view (camera y minus the orthographic half-height).
			if(carriesFinn || transform.position.y < cam.transform.position.y - Camera.main.orthographicSize)
			{
				break;
			}
			
			transform.localPosition -= new Vector3(0, distance/fallTime, 0) * Time.deltaTime;
			
			
			yield return 0;
		}
		// The rise distance is measured from where the fall actually ended, so an early stop still
		// gives a climb that lasts riseTime.
		distance = Vector3.Distance(transform.position, startPoint);
		rising = true;
		for(float t = 0; t < riseTime; t += Time.deltaTime)
		{
			transform.localPosition += new Vector3(0, distance/riseTime, 0) * Time.deltaTime;
			if(carriesFinn)
			{
				// Locks once the spider is within two orthographic half-heights (one screen
				// height) of its start while it carries the player.
				if(Vector3.Distance(startPoint, transform.position) < Camera.main.orthographicSize * 2)
				{
					LockCamera();
				}
			}
			yield return 0;
		}
		// Both branches restart; carrying the player adds one damage first.
		if(carriesFinn)
		{
			finnReference.TakeDamage(finnReference.transform.position, 1);
			Restart();

		}
		else
		{
			Restart();
		}
	}
	
	public override void OnTriggerEnter(Collider other)
	{
		// Entering grabs even while rising, but the Stay check below grabs only while falling.
		if(other.tag == "Player" && finnReference.CanBeHurt && !carriesFinn)
		{
			finnReference.EscapeSpider();
			finnReference.GrabbedBySpider(transform);
			SoundPlayer.CreateSourceAtPoint(sounds.grabFinn, transform, true, 1, 1);
			carriesFinn = true;
			normal.animation.Play("Spider_Grab");
		}
	}
	
	public override void OnTriggerStay(Collider other)
	{
		if(other.tag == "Player" && finnReference.CanBeHurt && !carriesFinn && !rising)
		{
			SoundPlayer.CreateSourceAtPoint(sounds.grabFinn, transform, true, 1, 1);
			finnReference.GrabbedBySpider(transform);
			carriesFinn = true;
			normal.animation.Play("Spider_Grab");
		}
	}
	
	private bool locked;
	
	public void LockCamera()
	{
		// The locked flag makes repeated calls do nothing, and the camera's Y is fixed only if it
		// was not already fixed.
		if(!locked)
		{
			SoundPlayer.CreateSourceAtPoint(sounds.nearKillLoop, cam.transform, true, 1, 1);
			if(!cam.fixedY)
			{
				cam.fixedY = true;
				cam.FixedPos = (Vector2)cam.transform.position - new Vector2(cam.targetOffset.x, -cam.targetOffset.y);
			}
			locked = true;
		}
	}
	
	public void UnlockCamera()
	{
		if(locked)
		{
			cam.targetOffset = cam.OriginalOffset;
			locked = false;
			
			// After unlocking, every CameraTrigger that overlaps the player's controller is
			// entered again, so the camera takes that area's settings.
			CameraTrigger[] cameraTriggers = (CameraTrigger[])FindObjectsOfType(typeof(CameraTrigger));
			foreach(CameraTrigger camTrigger in cameraTriggers)
			{
				if(camTrigger.collider.bounds.Intersects(finnReference.charControllerRef.bounds))
				{
					camTrigger.OnTriggerEnter(finnReference.charControllerRef);
				}
			}
			
			SoundPlayer.StopLoop(cam.transform, sounds.nearKillLoop);
		}
	}
	
	public override void SliceCall ()
	{
		SoundPlayer.CreateSourceAtPoint(sounds.death, transform, false, 1, 1);
		finnReference.EscapeSpider();
		// Stopping Attack first keeps it from moving the spider further; sliced is unparented so
		// it stays where the cut happened.
		StopAllCoroutines();
		thread.gameObject.SetActiveRecursively(false);
		sliced.transform.parent = null;
		StartCoroutine(Escape());
	}
	
	private IEnumerator Escape()
	{
		float escapeTime = 1;
		// With normal and sliced detached, only the root and its other children move, covering the
		// distance to a point 300 units above startPoint in one second.
		normal.transform.parent = null;
		float distance = Vector3.Distance(transform.position, startPoint + Vector3.up * 300);
		for(float t = 0; t < escapeTime; t += Time.deltaTime)
		{
			transform.localPosition += new Vector3(0, distance/escapeTime, 0) * Time.deltaTime;
			yield return 0;
		}
	}
	
	private Vector3 sliceOffset;
	
	public override void Restart ()
	{
		sliced.transform.parent = transform;
		sliced.transform.localPosition = sliceOffset;
		normal.transform.parent = transform;
		normal.transform.localPosition = normalOffset;
		base.Restart();
		StopAllCoroutines();
		thread.gameObject.SetActiveRecursively(true);
		carriesFinn = false;
		SoundPlayer.StopLoop(transform, sounds.grabFinn);
		normal.animation.Play("Spider_Start");
		Group.Restart();
		UnlockCamera();
	}

	public void LetGoOfFinn()
	{
		carriesFinn = false;
		SoundPlayer.StopLoop(transform, sounds.grabFinn);
		SoundPlayer.StopLoop(cam.transform, sounds.nearKillLoop);
		normal.animation.Play("Spider_Start");
		// Lets go without restarting; the camera is told to clear its fixed Y once the player
		// falls.
		cam.removeFixYOnFall = true;
	}
	
	[System.Serializable]
	public class SpiderData : EnemyData
	{}
}
