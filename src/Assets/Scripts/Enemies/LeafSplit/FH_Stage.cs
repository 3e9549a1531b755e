/*
 * Holds one stage's timing values and a formations array sized from its child count in Awake,
 * which FH_Formation fills through SetFormation. Awake must run before those calls.
 */
using UnityEngine;

public class FH_Stage : MonoBehaviour
{

    public int stageIndex = 0;
    public FH_Formation[] formations;
    public int formationCount;
    public float waitTime = 2;
    public float growTime = 3;
    public float formationTime = 1;
    public float chargeTime = .5f;
    public float attackTime = 1;

    void Awake()
    {
        formationCount = transform.GetChildCount();
        formations = new FH_Formation[formationCount];
    }

    public void SetFormation(int index, FH_Formation formation)
    {
        formations[index] = formation;
    }

}
