/*
 * Pool of lemons. Start creates numberOfLemons instances parked 200 units below this object.
 * AssignLemon moves one from the idle queue to the active list, and Update drives every active
 * lemon. RemoveLemon only pushes onto a pending stack, and LateUpdate returns pending lemons to
 * the queue. This way a lemon removed inside the Update loop does not change the list being
 * enumerated, which would throw.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LemonHandler : MonoBehaviour {

    public GameObject lemonPrefab;

    private List<Lemon> activeLemons;
    private Queue<Lemon> nonActiveLemons;
    private Stack<Lemon> activeLemonsToRemove;

    public int numberOfLemons = 9;

    //Singleton
    private static LemonHandler instance = null;
    public static LemonHandler Instance
    {
        get { return instance; }
    }

    void Awake()
    {
        // The singleton is set in Awake, so other scripts can use it from their Start.
        instance = this;
    }

	// Use this for initialization
	void Start ()
    {
        activeLemons = new List<Lemon>();
        activeLemonsToRemove = new Stack<Lemon>();
        nonActiveLemons = new Queue<Lemon>();
        
        for (int i = 0; i < numberOfLemons; i++)
        {
            GameObject lemonObject = (GameObject)Instantiate(lemonPrefab, transform.position, Quaternion.identity);
            lemonObject.name += " " + i;
            lemonObject.transform.parent = transform;
            lemonObject.transform.localPosition = Vector3.down * 200;
            nonActiveLemons.Enqueue(lemonObject.GetComponent<Lemon>());
        }

	}

    void Update()
    {
        foreach (Lemon lemon in activeLemons)
        {
            lemon.ControlledUpdate();
        }
    }
	
    void LateUpdate()
    {
        CleanUpLemons();
    }

    public List<Lemon> ActiveList
    {
        get { return activeLemons; }
    }

    public Lemon AssignLemon()
    {
        
        Lemon lemon = AllocateLemon();
        activeLemons.Add(lemon);

        return lemon;


    }

    public void RemoveLemon(Lemon lemon)
    {
        FreeLemon(lemon);
    }

    private Lemon AllocateLemon()
    {
        Debug.Log("nonActiveLemons:" + nonActiveLemons.Count);
        // Dequeue throws InvalidOperationException when every lemon is already active.
        return nonActiveLemons.Dequeue();
    }


    private void FreeLemon(Lemon lemon)
    {
        activeLemonsToRemove.Push(lemon);
    }

    private void CleanUpLemons()
    {
        // Drains the pending stack after every Update has run. Each lemon is returned to the
        // queue, reparented to this object and parked out of sight.
        while (activeLemonsToRemove.Count > 0)
        {
            Lemon lemon = activeLemonsToRemove.Pop();
            activeLemons.Remove(lemon);
            nonActiveLemons.Enqueue(lemon);

            lemon.transform.parent = transform;
            lemon.transform.localPosition = Vector3.down * 200;
        }
    }
}
