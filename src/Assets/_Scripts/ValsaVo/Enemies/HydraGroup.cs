/*
 * Hydra body that spawns maxHeads heads evenly around itself and shows startHeads of them. Each
 * kill queues the slain head and one hidden head to regrow after a quiet period. Once every head
 * is back with its neck active and all maxHeads are in play, the body falls under gravity, and on
 * touching the Collision layer it slices every head and dies. The body spins constantly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HydraGroup : EnemyScript 
{
	public class HydraBodyData : EnemyData
	{
	}
	public HydraBodyData data = new HydraBodyData();
	public override EnemyData DataHolder { get { return data; } }
	
	public int maxHeads;
	public int startHeads;
	public List<HydraHead> heads;
	public List<HydraHead> headsToRegrow;
	public HydraHead headExample;
	
	Queue<HydraHead> hiddenHeads;
	float lastHeadKill;
	bool falling;
	public float timeUntouchedBeforeRegrow ;
	public float spinSpeed;
	public float gravity;
	
	void Start () 
	{
		heads = new List<HydraHead>();
		hiddenHeads = new Queue<HydraHead>();
		
		heads.Add(headExample);
		headExample.Init(this);
		
		for (int i = 1; i < maxHeads; i++)
		{
			// Heads sit 360/maxHeads degrees apart, so maxHeads 6 gives one every 60 degrees, each
			// pushed out along its own right axis by the example head's x offset.
			HydraHead spawned = (HydraHead)Instantiate(headExample, transform.position, Quaternion.Euler(new Vector3(0,0,360f/maxHeads * i)));
			spawned.transform.parent = transform;
			spawned.transform.localPosition = spawned.transform.right * headExample.transform.localPosition.x;
			spawned.transform.localScale = headExample.transform.localScale;
			spawned.Init(this);
			// Integer division: with maxHeads 6 and startHeads 3, i = 2 and 4 are shown beside the
			// example at 0, while 1, 3 and 5 stay hidden in the queue.
			if (i % (maxHeads / startHeads)  != 0)
			{
				hiddenHeads.Enqueue(spawned);
				spawned.normal.SetActiveRecursively(false);
				spawned.sliced.SetActiveRecursively(false);
			}
			else 
			{
				heads.Add(spawned);
			}
			

		}
	}
	
	/// <summary>
	/// Each kill adds one hidden head, while any remain, so the head count climbs toward maxHeads.
	/// </summary>
	public void ReportDeath (HydraHead head)
	{
		headsToRegrow.Add(head);
		if (hiddenHeads.Count != 0)
		{
			HydraHead hiddenHead = hiddenHeads.Dequeue();
			headsToRegrow.Add(hiddenHead);
			heads.Add(hiddenHead);
		}
		
		lastHeadKill = Time.time;
	}
	
	void Update () 
	{
		if (falling)
		{
			rigidbody.velocity += new Vector3(0,-gravity,0) * Time.deltaTime;
		}
		// Regrowth waits until timeUntouchedBeforeRegrow seconds have passed since the last kill.
		if (Time.time > lastHeadKill + timeUntouchedBeforeRegrow && headsToRegrow.Count != 0)
		{
			RegrowHeads();
		}
		base.Update();
		transform.Rotate(new Vector3(0,0,spinSpeed) * Time.deltaTime);
	}
	
	public override void Unhit(bool metal=true)
	{
		RegrowHeads();
	}
	
	void RegrowHeads()
	{
		foreach (HydraHead h in headsToRegrow)
		{
			h.StartCoroutine(h.GrowOut());
		}
		headsToRegrow.Clear();
	}
	
	/// <summary>
	/// True only when every head in play has its neck enabled and no hidden heads are left.
	/// </summary>
	public bool CheckDeath ()
	{
		foreach (HydraHead h in heads)
		{
			if (!h.neck.enabled) return false;
		}			
		return (heads.Count == maxHeads);		
	}
	
	public void Die()
	{
		foreach (HydraHead h in heads)
		{
			h.Die();
		}
		falling = true;
	}
	
	void OnTriggerEnter(Collider other) 
	{
		if (falling && other.gameObject.layer == LayerMask.NameToLayer("Collision"))
		{
			foreach (HydraHead h in heads)
			{
				h.HandleSlice(true);
			}
			headsToRegrow.Clear();
			
			print("hydraHitGround");
			collider.enabled = false;
			normal.SetActiveRecursively(false);
			State = EnemyState.Dead;
		}
	}

}
