/*
 * Runs one leaf projectile in the witch boss fight. The witch parents the leaf to a leaf position
 * on the nose and shields it while it grows. It then exposes the leaf and calls ControlledUpdate
 * on it every frame while the leaf is in LeavesHandler's active list. The leaf's own Timer steps
 * through three phases whose lengths FH_Collection gives for the witch's current nose: a bowed
 * move from NosePosition into a formation slot beside the witch, a spinning charge that tracks
 * that slot, and a staggered dash toward TargetTransform. The hurting flag limits slicing and
 * player damage to the charge and attack phases. The leaf returns itself to LeavesHandler when
 * sliced or when its attack window runs out.
 */
using UnityEngine;

public class Leaf : EnemyScript
{
    #region Fields
    public Sounds sounds;
    /// <summary>
    /// Set to true when the charge phase starts and set back to false on removal or slicing. While
    /// it is false, HandleSlice and OnTriggerEnter do nothing.
    /// </summary>
    [HideInInspector]public bool hurting = false;
    private Transform targetTransform;
    /// <summary>
    /// Offset in the witch's local space. Its x is mirrored by the witch's Direction and added to
    /// the witch's FormationPos to get the world-space slot.
    /// </summary>
    private Vector3 formationPosition;
    /// <summary>
    /// World position captured when the leaf is detached from the nose; it is where the formation
    /// move starts.
    /// </summary>
    private Vector3 nosePosition;
    /// <summary>
    /// Slot number assigned in Witch.DetachLeaves. It delays this leaf's dash by Index / leafCount
    /// of one attack time.
    /// </summary>
    private int index;
    /// <summary>
    /// Seconds since Witch.DetachLeaves reset it to 0. It picks the flight phase and advances at
    /// the end of each ControlledUpdate.
    /// </summary>
    private float timer = 0;
    /// <summary>
    /// Cached in LeafExposed. When it is present, the leaf does not spin, drifts upward instead of
    /// dashing, is not destroyed by touching the player, and freezes while the SleepingBehaviour's
    /// sliced object is active.
    /// </summary>
    private SleepingBehaviour ghostScript;
    public LeafData specializedDataHolder = new LeafData();
    #endregion

    #region Methods
    #region Getter / Setter Methods
    public Witch LeafOwner { get; set; }

    public Transform TargetTransform
    {
        get { return targetTransform; }
        set { targetTransform = value; }
    }

    public Vector3 FormationPosition
    {
        get { return formationPosition; }
        set { formationPosition = value; }
    }

    public Vector3 NosePosition
    {
        get { return nosePosition; }
        set { nosePosition = value; }
    }

    public int Index
    {
        get { return index; }
        set { index = value; }
    }

    public float Timer
    {
        get { return timer; }
        set { timer = value; }
    }

    public override EnemyData DataHolder
    {
        get
        {
            return specializedDataHolder;
        }
    }

    public LeafData TypedDataHolder
    {
        get { return specializedDataHolder; }
    }
    #endregion

    #region Subclasses

    [System.Serializable]
    public class Sounds
    {
        public AudioClip slice;
    }

    [System.Serializable]
    public class LeafData : EnemyData { }
    #endregion

    #region Runtime Methods
    #endregion

    #region Update Methods
    private void Start()
    {
        // Turns the collider on at spawn; LeafShielded turns it off again while the leaf grows on
        // the nose.
        collider.enabled = true;
        finnReference = FinnMovement.Instance;
    }

    public void ControlledUpdate()
    {
        // The phase lengths are read every frame for the witch's current nose index, so a nose
        // change mid-flight changes the timings.
        float formationTime = FH_Collection.Instance.GetFormationTime(StateBase.StaticWitchRef.CurrentNoseIndex);
        float chargeTime = FH_Collection.Instance.GetChargeTime(StateBase.StaticWitchRef.CurrentNoseIndex);
        float attackTime = FH_Collection.Instance.GetAttackTime(StateBase.StaticWitchRef.CurrentNoseIndex);

        // Returns before Timer advances, so the leaf stays frozen in place and time for as long as
        // this holds.
        if (ghostScript && ghostScript.sliced.active)
        {
            return;
        }

        if (Timer < formationTime)
        {
            // Example: formationTime 2 and Timer 0.5 give lerp 0.25. sin(0.25π) ≈ 0.707, so the
            // leaf sits about 35 units left of the straight eased path. The bow is zero at both
            // ends of the move.
            float lerp = Timer / formationTime;

            Vector3 localSpaceTarget = FormationPosition;
            // Scaling x by Direction mirrors the slot when the witch faces the other way. The zero
            // z component drops the offset's depth, so the slot sits at FormationPos depth.
            Vector3 patchedTarget = StateBase.StaticWitchRef.FormationPos + Vector3.Scale(localSpaceTarget, new Vector3(StateBase.StaticWitchRef.Direction, 1f, 0));
            transform.position = Vector3.Lerp(NosePosition, patchedTarget, EaseInOut(lerp))
                - Vector3.right * Mathf.Sin(lerp * Mathf.PI) * 50f;
        }
        else if (Timer < chargeTime + formationTime)
        {
            hurting = true;
            if (!ghostScript)
            {
                // The spin rate is deltaTime × (time into charge) × spinSpeed, so the angular
                // speed rises linearly through the charge.
                transform.Rotate(0, 0, Time.deltaTime * (Timer - formationTime) * LeavesHandler.spinSpeed);
            }

            Vector3 localSpaceTarget = FormationPosition;
            Vector3 patchedTarget = StateBase.StaticWitchRef.FormationPos + Vector3.Scale(localSpaceTarget, new Vector3(StateBase.StaticWitchRef.Direction, 1f, 0));

            // Closes half of the remaining gap each frame, keeping the leaf on the slot as the
            // witch moves.
            transform.position = Vector3.Lerp(transform.position, patchedTarget, .5f);
        }
        else if (Timer < 2f * attackTime + chargeTime + formationTime)
        {
            if (!ghostScript)
            {
                // Keeps spinning at chargeTime × spinSpeed, the rate the charge phase reached at
                // its end, so the spin speed does not jump.
                transform.Rotate(0, 0, Time.deltaTime * chargeTime * LeavesHandler.spinSpeed);
                // Example: attackTime 1, 4 leaves, Index 2 gives startOffset -0.5. attackTimer
                // stays at or below 0 for the first 0.5 s, so the leaf holds its slot, then
                // reaches 1 at 1.5 s. The highest Index, n-1, arrives at 1 + (n-1)/n attack times,
                // inside the doubled window.
                float startOffset = -Index * attackTime / FH_Collection.Instance.GetLeafCount(StateBase.StaticWitchRef.CurrentNoseIndex, StateBase.StaticWitchRef.RandomFormationIndex);
                float attackTimer = (startOffset + Timer - (chargeTime + formationTime)) / attackTime;
                float lerp = Mathf.Clamp01(attackTimer);

                Vector3 localSpaceTarget = FormationPosition;
                Vector3 patchedTarget = StateBase.StaticWitchRef.FormationPos + Vector3.Scale(localSpaceTarget, new Vector3(StateBase.StaticWitchRef.Direction, 1f, 0));
                // Reads TargetTransform's position each frame, so the dash follows the moving
                // target.
                transform.position = Vector3.Lerp(patchedTarget, TargetTransform.position, EaseOut(lerp));
            }
            else
            {
                // A leaf with a SleepingBehaviour drifts up and slightly right instead of dashing.
                transform.position += new Vector3(20f, 120f, 0) * Time.deltaTime;
            }
        }
        else
        {
            if (ghostScript && ghostScript.sliced.active)
            {
                return;
            }
            // The attack window has run out, so the leaf disarms and gives itself back to the
            // handler.
            hurting = false;
            LeavesHandler.Instance.RemoveLeaf(this);
        }
        Timer += Time.deltaTime;
    }
    #endregion

    #region Interactions
    /// <summary>
    /// State shown while the leaf grows on the nose (set by Witch.InitialiseLeaves). With the
    /// collider off, the leaf cannot be hit or touch anything yet.
    /// </summary>
    public void LeafShielded()
    {
        if (closed)
        {
            closed.SetActiveRecursively(true);
        }
        if (normal)
        {
            normal.SetActiveRecursively(true);
        }
        if (sliced)
        {
            sliced.SetActiveRecursively(false);
        }
        collider.enabled = false;
    }
    /// <summary>
    /// Called on detachment. It shows the normal visual, turns the collider on, and caches
    /// ghostScript, which ControlledUpdate checks from then on.
    /// </summary>
    public void LeafExposed()
    {
        if (closed)
        {
            closed.SetActiveRecursively(false);
        }
        if (normal)
        {
            normal.SetActiveRecursively(true);
        }
        if (sliced)
        {
            sliced.SetActiveRecursively(false);
        }
        collider.enabled = true;
        ghostScript = GetComponent<SleepingBehaviour>();
    }
    /// <summary>
    /// Changes only the visuals; HandleSlice turns off the collider itself.
    /// </summary>
    public void LeafHurt()
    {
        if (closed)
        {
            closed.SetActiveRecursively(false);
        }
        if (normal)
        {
            normal.SetActiveRecursively(false);
        }
        if (sliced)
        {
            sliced.SetActiveRecursively(true);
        }
    }
    #endregion

    #region Reactions
    public override void HandleSlice(bool skipFinnSlice = false)
    {
        // Slices during the formation move are ignored, because hurting is still false then.
        if (!hurting)
        {
            return;
        }

        Debug.Log("Leaf.HandleSlice() " + name);
        SoundPlayer.CreateSourceAtPoint(sounds.slice, transform, true, 1, 1);
        // Marks the leaf dead, turns off the collider and clears hurting before removal, so a
        // second slice or contact in the same frame does nothing.
        State = EnemyState.Dead;
        collider.enabled = false;
        hurting = false;

        LeafHurt();
        
        LeavesHandler.Instance.RemoveLeaf(this);

        // skipFinnSlice is true when the hit comes from the leaf touching the player rather than
        // from a swipe.
        if (!skipFinnSlice)
        {
            finnReference.SliceAnimMaybe();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // Only a hurting leaf damages the player. A leaf with a SleepingBehaviour deals the damage
        // without being destroyed.
        if (hurting && other.gameObject.tag == "Player")
        {
            if (!ghostScript)
            {
                HandleSlice(true);
            }
            finnReference.TakeDamage(transform.position, 1);
        }
    }

    /// <summary>
    /// Left empty, so a lasting overlap does nothing in this class.
    /// </summary>
    public override void OnTriggerStay(Collider other)
    {
    }
    #endregion
    #endregion
}
