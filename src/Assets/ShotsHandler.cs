/*
 * Keeps a fixed pool of projectiles and a growing set of per-shooter lasers, hands them out on
 * request, and takes them back once per frame. Awake fills the projectile queue, FireProjectile
 * takes from it, and each active projectile is driven from this object's Update. RemoveProjectile
 * and StopLaser only push onto stacks. CleanUpProjectiles runs after the projectile updates in
 * Update and moves those entries from the active lists back into the free collections. Instance is
 * assigned in Awake, so other scripts must not read it before this object has woken.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShotsHandler : MonoBehaviour {
	#region some global variables
	public GameObject shotPrefab;
	public GameObject laserPrefab;
	public int numberOfShots = 10;
	public float shotSpeed = 10.0f;
	public float shotTime = 4.0f;
	#endregion
	
	#region instance related
	/// <summary>
	/// Awake assigns this without a check, so if two handlers exist, the one that wakes last is the
	/// one returned.
	/// </summary>
	private static ShotsHandler instance = null;
	public static ShotsHandler Instance
	{
		get{ return instance;}
	}
	#endregion
	
	#region getters and setters
		public float ShotSpeed
		{
			get{ return shotSpeed;}
		}
	#endregion

	#region Variables
	[HideInInspector]
	public List<Projectile> activeProjectiles;
	/// <summary>
	/// Free projectiles are taken from the front and returned to the back; only Awake creates
	/// projectile objects.
	/// </summary>
	private Queue<Projectile> nonActiveProjectiles;
	/// <summary>
	/// Projectiles wait here for CleanUpProjectiles. Deferring the removal lets RemoveProjectile be
	/// called while Update is still enumerating activeProjectiles, which a List does not allow.
	/// </summary>
	private Stack<Projectile> activeProjectilesToRemove;
	public List<Laser> activeLasers;
	public List<Laser> nonActiveLasers;
	/// <summary>
	/// The same deferral applies to lasers, so StopLaser can queue a laser while it iterates
	/// activeLasers.
	/// </summary>
	private Stack<Laser> lasersToRemove;
	#endregion
	#region awake
	void Awake () {
		
		instance = this;
		
		activeLasers = new List<Laser>();
		nonActiveLasers = new List<Laser>();
		lasersToRemove = new Stack<Laser>();
		
		activeProjectiles = new List<Projectile>();
		
		activeProjectilesToRemove = new Stack<Projectile>();
		
		nonActiveProjectiles = new Queue<Projectile>();
		// With numberOfShots 10, this creates ten objects with 0 to 9 appended to their names.
		// Each is parented under the handler, which lets RemoveProjectile reset it by local
		// position.
		for(int i = 0; i < numberOfShots; ++i)
		{
			GameObject newObj = (GameObject)Instantiate(shotPrefab, transform.position, Quaternion.identity);

			newObj.name += " " + i;
			newObj.transform.parent = transform;
			nonActiveProjectiles.Enqueue(newObj.GetComponent<Projectile>());
		}
	}
	#endregion
	#region start
	// Use this for initialization
	void Start () {

	}
	#endregion
	
	#region update
	// Update is called once per frame
	void Update () {
		
        // Every projectile in the list at the start of the frame is updated, including ones freed
        // earlier this frame, because removal only happens in the cleanup that follows.
        foreach (Projectile proj in activeProjectiles)
            proj.ControlledUpdate();
		
		CleanUpProjectiles();
		
		

	}
	#endregion
	
	#region Projectiles
	
		#region fire projectile
		public void FireProjectile(Vector3 fromPosition, Vector3 toPosition)
		{
			// When the pool is empty the shot is dropped; nothing is instantiated to make up the
			// difference.
			Projectile projectileRef = AllocateProjectile(); 
			if(projectileRef == null) return;
			activeProjectiles.Add(projectileRef);
		
			projectileRef.StartProjectile(fromPosition, toPosition, shotTime);
		}
		#endregion
		
		#region remove projectile
		public void RemoveProjectile(Projectile projectile)
		{
			Debug.Log("RemoveProjectile()");
			// The parent is the handler, so a zero local position puts the projectile back at the
			// handler. It stays in activeProjectiles until CleanUpProjectiles runs.
			projectile.transform.localPosition = Vector3.zero;
			FreeProjectile(projectile);
			
		}
		#endregion
	#endregion
	#region lasers
		/// <summary>
		/// A shooter has at most one active laser, and a second request is refused while one is
		/// listed. That includes a laser stopped this frame but not yet cleaned up. A free laser is
		/// reused only if it belongs to the same shooter; otherwise a new one is instantiated, so
		/// lasers grow with the number of distinct shooters.
		/// </summary>
		public void StartLaser(GameObject shooter, bool hurter = true)
		{
		
			Laser found = null;
			
			foreach(Laser laser in activeLasers)
				if(laser.myShooter == shooter) 
				{
					Debug.Log(shooter + " is already firing a laser!");
					return;
				}
			
			foreach(Laser laser in nonActiveLasers)
				if(laser.myShooter == shooter) 
					found = laser;
			
			if(found == null)
				found = ((GameObject)Instantiate(laserPrefab, transform.position, Quaternion.identity)).GetComponent<Laser>();
				
			found.FireUp(shooter);
			if(nonActiveLasers.Contains(found)) nonActiveLasers.Remove(found);
			
			activeLasers.Add(found);
	
		}
		
		/// <summary>
		/// Applies the settings to every laser of this shooter, active or free, so a later reuse
		/// from nonActiveLasers keeps them. Does nothing for a shooter that has no laser yet.
		/// </summary>
		public void ManipulateLaser(GameObject shooter, bool dangerous, float thickness, Texture texture)
		{
			foreach(Laser laser in activeLasers)
			{
				if(laser.myShooter == shooter)
				{
					laser.dangerous = dangerous;
					laser.thickness = thickness;
					laser.texture = texture;
					laser.updatedFromHandler = true;
				}
			}
			foreach(Laser laser in nonActiveLasers)
			{
				if(laser.myShooter == shooter)
				{
					laser.dangerous = dangerous;
					laser.thickness = thickness;
					laser.texture = texture;
					laser.updatedFromHandler = true;
				}
			}
		}
		
		/// <summary>
		/// The coroutine starts the laser, waits time seconds, then stops every active laser of the
		/// shooter, including one that was already firing before this call.
		/// </summary>
		public void StartLaser(GameObject shooter, float time)
		{
			StartCoroutine(StopLaserDelayed(shooter, time));	
		}
		
		IEnumerator StopLaserDelayed(GameObject shooter, float time)
		{
			StartLaser(shooter, true);
			yield return new WaitForSeconds(time);
			StopLaser(shooter);
		}
		
		public void StopLaser(GameObject shooter)
		{
			// FreeLaser only pushes onto a stack, so this loop does not change activeLasers while
			// enumerating it.
			foreach(Laser laser in activeLasers)
				if(laser.myShooter == shooter)
				{
					laser.beam.gameObject.SetActiveRecursively(false);
					laser.firing = false;
					FreeLaser(laser);
				}
			
		}
		
	#endregion
	
	#region allocate methods
		private Projectile AllocateProjectile()
		{
			Debug.Log("AllocateProjectile() free ones " + nonActiveProjectiles.Count);
		 	// Returns null when no projectile is free, which FireProjectile treats as no shot.
		 	if(nonActiveProjectiles.Count > 0)
			{
		 		return nonActiveProjectiles.Dequeue();
			}	
			return null; 
		}
		
		private void FreeProjectile(Projectile projectile)
		{
			Debug.Log("FreeProjectile()");
			activeProjectilesToRemove.Push(projectile);
		}
		
		private void FreeLaser(Laser laser)
		{
			lasersToRemove.Push(laser);
		}
		
		
		
		private void CleanUpProjectiles()
		{
			while(activeProjectilesToRemove.Count > 0)
			{
				Projectile proj = activeProjectilesToRemove.Pop();
				activeProjectiles.Remove(proj);
				nonActiveProjectiles.Enqueue(proj);
			}	
			
			while(lasersToRemove.Count > 0)
			{
				Laser laser = lasersToRemove.Pop();
				activeLasers.Remove(laser);
				nonActiveLasers.Add(laser);
			}	
		}
		
	#endregion
}
