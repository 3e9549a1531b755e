/*
 * Gathers the FH_Stage components on this object's children into an array indexed by each stage's
 * stageIndex, and answers timing and leaf-position queries by stage, formation and position index.
 * Collection runs one frame after Start, after the children's Awake and Start have run in the
 * frame before. Until then the getters have no array to read. Each getter indexes the arrays
 * directly, so an out-of-range index throws.
 */
using UnityEngine;
using System.Collections;

public class FH_Collection : MonoBehaviour {

    public FH_Stage[] stages;
    public int stageCount;


    #region Singleton implementation
    private static FH_Collection instance = null;
    public static FH_Collection Instance
    {
        get { return instance; }
    }
    #endregion Singleton implementation


	// Use this for initialization
	void Start () {
        // The singleton is set in Start, not Awake, so another script's Awake sees no instance
        // yet.
        instance = this;
        StartCoroutine(CollectStages());
	}

    public float GetAttackTime(int stage)
    {
        return stages[stage].attackTime;
    }
    public float GetChargeTime(int stage)
    {
        return stages[stage].chargeTime;
    }
    public float GetFormationTime(int stage)
    {
        return stages[stage].formationTime;
    }
    public float GetGrowTime(int stage)
    {
        return stages[stage].growTime;
    }
    public float GetWaitTime(int stage)
    {
        return stages[stage].waitTime;
    }
    public int GetLeafCount(int stage, int formation)
    {
        return stages[stage].formations[formation].positionCount;
    }
    public Vector3 GetPosition(int stage, int formation, int position)
    {
        return stages[stage].formations[formation].positions[position];
    }

    IEnumerator CollectStages()
    {
        yield return null;
        stageCount = transform.GetChildCount();
        stages = new FH_Stage[stageCount];
        for (int i = 0; i < stageCount; i++)
        {
            FH_Stage stage = transform.GetChild(i).GetComponent<FH_Stage>();
            // Placement goes by stageIndex, not child order, so the indices must cover 0 to
            // stageCount-1 once each. A gap leaves a null slot, and an index past the end throws.
            stages[stage.stageIndex] = stage;
        }


    }
}
