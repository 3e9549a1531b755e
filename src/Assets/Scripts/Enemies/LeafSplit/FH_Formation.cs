/*
 * Stores the world offsets of this object's children from the referenced stage's position, then
 * registers itself in that stage's formations array under formationIndex.
 */
using UnityEngine;

public class FH_Formation : MonoBehaviour {

    public int formationIndex = 0;
    public FH_Stage calculateAgainst;

    public Vector3[] positions;
    public int positionCount;

    void Start() {
        GetPoints();
        calculateAgainst.SetFormation(formationIndex, this);
    }

    public void GetPoints()
    {
        positionCount = transform.GetChildCount();
        positions = new Vector3[positionCount];
        for (int i = 0; i < positionCount; i++)
        {
            // For example, a child at (10,5,0) with the stage at (4,5,0) stores (6,0,0).
            positions[i] = transform.GetChild(i).position - calculateAgainst.transform.position;
        }
    }
}
