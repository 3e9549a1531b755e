/*
 * Turns the witch around when the player enters this trigger, unless the witch is already leaving
 * or dying. It makes the witch rise out of place and picks a turn that also rolls up the nose or
 * one that does not, based on the current state's SkipNoseRoll. It also turns off every nose
 * segment collider so the nose cannot be sliced during the turn.
 */
using UnityEngine;

public class SwitchDirection : MonoBehaviour
{
    #region Fields
    public Witch witch;
    public bool goRight = false;
    #endregion

    #region Methods
    #region Getter / Setter Methods
    #endregion

    #region Subclasses
    #endregion

    #region Runtime Methods
    #endregion

    #region Update Methods
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player" && !(witch.CurrentState is StateLeaveOrDie))
        {
            witch.RiseAbove = true;

            if (witch.CurrentState.SkipNoseRoll)
            {
                witch.CurrentState = new StateChangeDirection(goRight);
            }
            else
            {
                witch.CurrentState = new StateChangeDirectionAndRollUpNose(goRight);
            }
            witch.HandleDirectionVisual();

            // These colliders stay off until a later ActivateNose call without shielding turns the
            // current ones back on.
            foreach (NoseSegment noseSegment in witch.nose)
            {
                noseSegment.collider.enabled = false;
            }
        }
    }
    private void OnTriggerExit(Collider other)
    {
        
    }

    private void OnTriggerStay(Collider other)
    {
        
    }
    #endregion

    #region Interactions
    #endregion

    #region Reactions
    #endregion
    #endregion
}
