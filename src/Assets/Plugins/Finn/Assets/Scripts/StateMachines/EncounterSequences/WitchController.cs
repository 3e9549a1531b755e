/*
 * Witch boss encounter states. Each constructor starts an animation or sets timer through
 * WitchRef, and ControlledUpdate counts timer down by the frame time. It returns the next state
 * once timer goes negative, or null to stay. Rolling up the nose leads to StateFollowAndWait, and
 * a direction change turns the witch and returns to following. The death state saves rescue
 * progress, removes leaves and plays the death clip. It then hands over to StateDoNothing, which
 * counts loot and loads the next menu.
 */
using UnityEngine;
using System.Collections;

public class StateFollowAndRollUpNose : StateBase
{
    public StateFollowAndRollUpNose()
    {
        Debug.Log("StateFollowAndRollUpNose.StateFollowAndRollUpNose()");
        // Timer equals the clip length, so the state ends when the nose-in animation finishes.
        timer = WitchRef.animObject["Boss_A_NoseIn"].length;
        WitchRef.animObject.Play("Boss_A_NoseIn");
        WitchRef.KillGrowingLeaves();
    }

    public override bool SkipNoseRoll
    {
        get { return true; }
    }

    public override StateBase ControlledUpdate()
    {
        timer -= Time.deltaTime;
        if (timer < 0)
        {
            return new StateFollowAndWait();
        }
        return null;
    }
}

public class StateChangeDirectionAndRollUpNose : StateBase
{
    private bool goRight;

    public StateChangeDirectionAndRollUpNose(bool goRight)
    {
        this.goRight = goRight;

        Debug.Log("StateChangeDirectionAndRollUpNose.StateChangeDirectionAndRollUpNose()");
        // With timer at 0, the first ControlledUpdate drops below zero and moves straight to
        // StateChangeDirection.
        timer = 0;
        WitchRef.animObject.Play("Boss_A_Idle");
        WitchRef.KillGrowingLeaves();
    }

    public override StateBase ControlledUpdate()
    {
        timer -= Time.deltaTime;
        if (timer < 0)
        {
            return new StateChangeDirection(goRight);
        }
        return null;
    }

}

public class StateChangeDirection : StateBase
{
    private bool goRight;

    public StateChangeDirection(bool goRight)
    {
        this.goRight = goRight;

        Debug.Log("StateChangeDirection.StateChangeDirection()");
        timer = WitchRef.TypedDataHolder.timeChangeDirection;
    }

    public override StateBase ControlledUpdate()
    {
        timer -= Time.deltaTime;
        if (timer < 0)
        {
            WitchRef.RiseAbove = false;
            return new StateFollowAndWait();
        }
        else
        {
            // Turning starts once 10% of the time has passed and is reapplied every frame after
            // that. For example, with timeChangeDirection 2 the witch faces the new way after 0.2
            // s.
            if (timer < WitchRef.TypedDataHolder.timeChangeDirection * 0.9)
            {
                WitchRef.Direction = goRight ? 1 : -1;
                WitchRef.HandleDirectionVisual();
            }
        }
        return null;
    }
}

public class StateLeaveOrDie : StateBase
{
    public StateLeaveOrDie()
    {
        Debug.Log("StateLeaveOrDie.StateLeaveOrDie()");
        GUIHandler.Instance.GameIsRunning = false;
        // Records the rescue and writes persistent data at once, before the death animation
        // starts.
        SettingsContainer.SetGuestRescuedState(41, 1);
        PersistantData.Instance.SetData(PersistantData.Save.RescuedGuest, SettingsContainer.GuestsRescuedString());
        PersistantData.Instance.Write();
        WitchRef.KillGrowingLeaves();
        Leaf[] leaves = (Leaf[])GameObject.FindObjectsOfType(typeof(Leaf));

		// Every Leaf found in the scene is removed through LeavesHandler.
		foreach(Leaf leaf in leaves)
			LeavesHandler.Instance.RemoveLeaf(leaf);


        timer = WitchRef.animObject["Boss_A_Death"].length;
        WitchRef.animObject.Play("Boss_A_Death");
    }

    public override bool SkipUpdate
    {
        get { return true; }
    }

    public override StateBase ControlledUpdate()
    {
        timer -= Time.deltaTime;
        if (timer < 0)
        {
            return new StateDoNothing();
        }
        // DeathDialog is first called two seconds into the death clip, then again on every later
        // frame until the clip ends.
        if (timer < WitchRef.animObject["Boss_A_Death"].length - 2)
        {
            WitchRef.DeathDialog();
        }
        return null;
    }
}

public class StateDoNothing : StateBase
{
    public StateDoNothing()
    {
        // States are created with new, so EndLevel runs as a coroutine on WitchRef.
        WitchRef.StartCoroutine(EndLevel());
    }

    public override bool SkipUpdate
    {
        get { return true; }
    }

    IEnumerator EndLevel()
    {
        Debug.Log("StateDoNothing.StateDoNothing()");
        GUIHandler.Instance.GameIsRunning = false;
        DialogContainer.skipDialog = false;
        // Waits for the scene's EndLevelTrigger to finish CountLoot before fading out;
        // GUIHandler.ToBlacksmith picks which menu loads.
        yield return WitchRef.StartCoroutine( ((EndLevelTrigger)GameObject.FindObjectOfType(typeof(EndLevelTrigger))).CountLoot() );
        GUIHandler.Instance.TriggerFadeOut();
        if (GUIHandler.Instance.ToBlacksmith)
            GUIHandler.Instance.TriggerWaitAndLoad("BlacksmithMenu");
        else
            GUIHandler.Instance.TriggerWaitAndLoad("MapMenu");
    }


    /// <summary>
    /// A terminal state: returning null keeps the machine here.
    /// </summary>
    public override StateBase ControlledUpdate()
    {
        return null;
    }
}
