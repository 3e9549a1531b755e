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
            GameObject temp = (GameObject)Instantiate(lemonPrefab, transform.position, Quaternion.identity);
            temp.name += " " + i;
            temp.transform.parent = transform;
            temp.transform.localPosition = Vector3.down * 200;
            nonActiveLemons.Enqueue(temp.GetComponent<Lemon>());
        }

	}

    void Update()
    {
        foreach (Lemon leaf in activeLemons)
        {
            leaf.ControlledUpdate();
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
        
        Lemon temp = AllocateLemon();
        activeLemons.Add(temp);

        return temp;


    }

    public void RemoveLemon(Lemon lemon)
    {
        FreeLemon(lemon);
    }

    private Lemon AllocateLemon()
    {
        Debug.Log("nonActiveLemons:" + nonActiveLemons.Count);
        Lemon leaf = nonActiveLemons.Dequeue();

        return leaf;
    }


    private void FreeLemon(Lemon lemon)
    {
        activeLemonsToRemove.Push(lemon);
    }

    private void CleanUpLemons()
    {
        while (activeLemonsToRemove.Count > 0)
        {
            Lemon l = activeLemonsToRemove.Pop();
            activeLemons.Remove(l);
            nonActiveLemons.Enqueue(l);

            l.transform.parent = transform;
            l.transform.localPosition = Vector3.down * 200;
        }
    }
}
