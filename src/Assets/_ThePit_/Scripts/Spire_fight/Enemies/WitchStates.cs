/*
 * States for the witch's behaviour. ControlledUpdate, called once per frame by Witch.Update,
 * returns null to stay or the next state to switch to. The next state's constructor does its entry
 * work during that same call. Every state reads one static witch reference, which Witch.Start sets
 * through RegisterWitch before the first state is built. The cycle shown is wait → unroll nose →
 * wait for leaves → grow → release → charge → attack → back to wait for leaves. Durations come
 * from the witch data, the nose-out clip length and FH_Collection per nose index.
 */
using UnityEngine;

public class StateBase
{
    #region Fields
    /// <summary>
    /// A countdown that each constructor sets and that ControlledUpdate lowers by deltaTime.
    /// </summary>
    public float timer = 0;

    /// <summary>
    /// The instance property WitchRef reads and writes this same static field, so setting it
    /// through any state changes it for all states.
    /// </summary>
    private static Witch witchRef = null;
    #endregion
    
    #region Methods

    #region Getter / Setter Methods
    public Witch WitchRef
    {
        get { return witchRef; }
        set { witchRef = value; }
    }
    #endregion

    #region Static Interface
    public static Witch StaticWitchRef
    {
        get { return witchRef; }
        set { witchRef = value; }
    }

    /// <summary>
    /// SwitchDirection reads this to decide whether a turn also rolls up the nose; among the states
    /// shown, only StateFollowAndWait overrides it to true.
    /// </summary>
    public virtual bool SkipNoseRoll
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// When true, Witch.Update returns right after the state update, skipping movement and leaf
    /// driving.
    /// </summary>
    public virtual bool SkipUpdate
    {
        get
        {
            return false;
        }
    }

    public static void RegisterWitch(Witch witch)
    {
        witchRef = witch;
    }
    #endregion

    #region Runtime Methods
    public StateBase()
    {
        Debug.Log("StateBase.StateBase()");
    }
    #endregion

    #region Update Methods
    public virtual StateBase ControlledUpdate()
    {
        return null;
    }
    #endregion

    #region Interactions
    #endregion

    #region Reactions
    #endregion
    #endregion
}

public class StateFollowAndWait : StateBase
{
    #region Methods

    #region Getter / Setter Methods
    #endregion

    #region Runtime Methods
    public StateFollowAndWait()
    {
        Debug.Log("StateFollowAndWait.StateFollowAndWait()");
        timer = WitchRef.TypedDataHolder.timeFollowAndWait;
    }
    #endregion

    #region Static Interface

    public override bool SkipNoseRoll
    {
        get
        {
            return true;
        }
    }
    #endregion

    #region Update Methods

    public override StateBase ControlledUpdate()
    {
        timer -= Time.deltaTime;

        if (timer < 0)
        {
            return new StateFollowAndUnrollNose();
        }
        return null;
    }
    #endregion

    #region Interactions
    #endregion

    #region Reactions
    #endregion
    #endregion
}

public class StateFollowAndUnrollNose : StateBase
{
    #region Methods

    #region Getter / Setter Methods
    #endregion

    #region Runtime Methods
    public StateFollowAndUnrollNose()
    {
        Debug.Log("StateFollowAndUnrollNose.StateFollowAndUnrollNose()");
        // The timer equals the clip length, so the state ends when the nose-out animation ends.
        timer = WitchRef.animObject["Boss_A_NoseOut"].length;
        SoundPlayer.CreateSourceAtPoint(WitchRef.sounds.erectNose, WitchRef.transform, false, 1, 1);
        WitchRef.animObject.Play("Boss_A_NoseOut");
    }
    #endregion

    #region Static Interface
    #endregion

    #region Update Methods
    public override StateBase ControlledUpdate()
    {
        timer -= Time.deltaTime;

        if (timer <0 )
        {
            // Exposes the current segment and those below it so they can be sliced, and picks the
            // stage music.
            WitchRef.ActivateNose(WitchRef.CurrentNoseIndex);
            return new StateFollowAndWaitForLeaves();
        }
        return null;
    }
    #endregion

    #region Interactions
    #endregion

    #region Reactions
    #endregion
    #endregion
}

public class StateFollowAndWaitForLeaves : StateBase
{
    #region Methods

    #region Getter / Setter Methods
    #endregion

    #region Runtime Methods
    public StateFollowAndWaitForLeaves()
    {
        Debug.Log("StateFollowAndWaitForLeaves.StateFollowAndWaitForLeaves()");
        timer = FH_Collection.Instance.GetWaitTime(WitchRef.CurrentNoseIndex);
    }
    #endregion

    #region Static Interface
    #endregion

    #region Update Methods
    public override StateBase ControlledUpdate()
    {
        float standStill = 1f - WitchRef.Finn.Direction * WitchRef.Direction;
        timer -= Time.deltaTime;

        // Also waits until standStill, computed as in Witch.Update, is exactly zero, so this state
        // can last past its timer.
        if (timer < 0 && standStill == 0)
        {
            return new StateFollowAndGrowLeaves();
        }
        return null;
    }
    #endregion

    #region Interactions
    #endregion

    #region Reactions
    #endregion
    #endregion
}

public class StateFollowAndGrowLeaves : StateBase
{
    #region Methods

    #region Getter / Setter Methods
    #endregion

    #region Runtime Methods
    /// <summary>
    /// Keeps the full grow time so ControlledUpdate can compute the fraction done.
    /// </summary>
    private float initialTime;
    public StateFollowAndGrowLeaves()
    {
        timer = FH_Collection.Instance.GetGrowTime(WitchRef.CurrentNoseIndex);
        Debug.Log("StateFollowAndGrowLeaves.StateFollowAndGrowLeaves() " + timer);
        initialTime = timer;
        WitchRef.InitialiseLeaves();
    }
    #endregion

    #region Static Interface
    #endregion

    #region Update Methods
    public override StateBase ControlledUpdate()
    {
        timer -= Time.deltaTime;

        if (timer < 0)
        {
            return new StateFollowAndReleaseLeaves();
        }
        // Example: initialTime 2 and timer 1.5 give progress 0.25 before easing. The last frame
        // stops just short of full size, and DetachLeaves then sets the scale to 1.
        float size = EnemyScript.EaseInOut(1f - timer / initialTime);
        WitchRef.AnimateLeafSizes(size);
        return null;
    }
    #endregion

    #region Interactions
    #endregion

    #region Reactions
    #endregion
    #endregion
}

public class StateFollowAndReleaseLeaves : StateBase
{
    #region Methods

    #region Getter / Setter Methods
    #endregion

    #region Runtime Methods
    public StateFollowAndReleaseLeaves()
    {
        Debug.Log("StateFollowAndReleaseLeaves.StateFollowAndReleaseLeaves()");
        // Matches the leaves' formation phase, because DetachLeaves resets each leaf's Timer to 0
        // during this same constructor.
        timer = FH_Collection.Instance.GetFormationTime(WitchRef.CurrentNoseIndex);
        WitchRef.DetachLeaves();
    }
    #endregion

    #region Static Interface
    #endregion

    #region Update Methods
    public override StateBase ControlledUpdate()
    {
        timer -= Time.deltaTime;

        if (timer < 0)
        {
            return new StateFollowAndWaitForLeavesWaiting();
        }
        return null;
    }
    #endregion

    #region Interactions
    #endregion

    #region Reactions
    #endregion
    #endregion
}

public class StateFollowAndWaitForLeavesWaiting : StateBase
{
    #region Methods

    #region Getter / Setter Methods
    #endregion

    #region Runtime Methods
    public StateFollowAndWaitForLeavesWaiting()
    {
        Debug.Log("StateFollowAndWaitForLeavesWaiting.StateFollowAndWaitForLeavesWaiting()");
        // Matches the length of the leaves' charge phase.
        timer = FH_Collection.Instance.GetChargeTime(WitchRef.CurrentNoseIndex);
    }
    #endregion

    #region Static Interface
    #endregion

    #region Update Methods
    public override StateBase ControlledUpdate()
    {
        timer -= Time.deltaTime;

        if (timer < 0)
        {
            return new StateFollowAndWaitForLeavesAttacking();
        }
        return null;
    }
    #endregion

    #region Interactions
    #endregion

    #region Reactions
    #endregion
    #endregion
}

public class StateFollowAndWaitForLeavesAttacking : StateBase
{
    #region Methods

    #region Getter / Setter Methods
    #endregion

    #region Runtime Methods
    public StateFollowAndWaitForLeavesAttacking()
    {
        Debug.Log("StateFollowAndWaitForLeavesAttacking.StateFollowAndWaitForLeavesAttacking()");
        // Twice the attack time, matching the leaves' attack window, so every leaf's staggered
        // dash is over before the next wait starts.
        timer = 2 * FH_Collection.Instance.GetAttackTime(WitchRef.CurrentNoseIndex);
    }
    #endregion

    #region Static Interface
    #endregion

    #region Update Methods
    public override StateBase ControlledUpdate()
    {
        timer -= Time.deltaTime;

        if (timer < 0)
        {
            return new StateFollowAndWaitForLeaves();
        }
        return null;
    }
    #endregion

    #region Interactions
    #endregion

    #region Reactions
    #endregion
    #endregion
}
