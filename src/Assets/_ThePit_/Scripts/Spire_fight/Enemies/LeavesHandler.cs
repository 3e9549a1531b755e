using UnityEngine;
using System.Collections.Generic;

// The Witch's pool of leaves; the Witch drives the active ones.
public class LeavesHandler : MonoBehaviour {

    public GameObject leafPrefab;
    public int numberOfLeaves = 20;
    public static float spinSpeed = 360f;

    private List<Leaf> activeLeaves = new List<Leaf>();
    private Queue<Leaf> nonActiveLeaves = new Queue<Leaf>();
    private List<Leaf> activeLeavesToRemove = new List<Leaf>();

    //Singleton
    private static LeavesHandler instance = null;
    public static LeavesHandler Instance
    {
        get { return instance; }
    }

    void Awake()
    {
        instance = this;
        for (int i = 0; i < numberOfLeaves; i++)
        {
            GameObject temp = (GameObject)Instantiate(leafPrefab, transform.position, Quaternion.identity);
            temp.name += " " + i;
            temp.transform.parent = transform;
            temp.transform.localPosition = Vector3.down * 200;
            nonActiveLeaves.Enqueue(temp.GetComponent<Leaf>());
        }
    }

    void LateUpdate()
    {
        foreach (Leaf l in activeLeavesToRemove)
        {
            activeLeaves.Remove(l);
            nonActiveLeaves.Enqueue(l);
            l.transform.parent = transform;
            l.transform.localPosition = Vector3.down * 200;
        }
        activeLeavesToRemove.Clear();
    }

    public List<Leaf> ActiveList
    {
        get { return activeLeaves; }
    }

    // A free leaf, or null when all are in use.
    public Leaf AssignLeaf()
    {
        if (nonActiveLeaves.Count == 0)
            return null;
        Leaf leaf = nonActiveLeaves.Dequeue();
        activeLeaves.Add(leaf);
        return leaf;
    }

    // Takes effect at the end of the frame; removing a leaf twice does no harm.
    public void RemoveLeaf(Leaf leaf)
    {
        if (activeLeaves.Contains(leaf) && !activeLeavesToRemove.Contains(leaf))
            activeLeavesToRemove.Add(leaf);
    }
}
