/*
 * Runs one segment of the witch's nose. Each segment has a health pool and swaps between closed,
 * normal and sliced visuals. A slice on any segment is redirected to the witch's current segment.
 * That segment loses healthPerSlice and either shakes its pivot or, at zero health, dies: it calls
 * Witch.KilledNose and sends its sliced piece drifting away. Witch.ActivateNose calls
 * NoseShielded, NoseExposed and NoseHurt and sets the segment colliders.
 */
using UnityEngine;
using System.Collections;

public class NoseSegment : EnemyScript
{
    #region Fields
    /// <summary>
    /// Length in seconds of the shake played when a slice does not kill the segment.
    /// </summary>
    public float shakeTime = 0.2f;
    /// <summary>
    /// Spawn points for leaves; Witch.ChoseLeafPositions reads these across segments 0 to the
    /// current nose index.
    /// </summary>
    public Transform[] leafPositions;
    /// <summary>
    /// Set from the data's health in Start and lowered by ApplyHurt.
    /// </summary>
    private float currentHealth = 0;
    public GameObject pivot;
    public GameObject sprite;
    public AnimationCurve shakeCurve;
    public AnimationCurve shakePowerCurve;
    public NoseSegmentData specializedDataHolder = new NoseSegmentData();
    #endregion

    #region Methods

    #region Getter / Setter Methods
    public float CurrentHealth
    {
        get { return currentHealth; }
        set { currentHealth = value; }
    }

    public Witch NoseOwner { get; set; }

    public override EnemyData DataHolder
    {
        get
        {
            return specializedDataHolder;
        }
    }
    #endregion

    #region Subclasses
    [System.Serializable]
    public class NoseSegmentData : EnemyData
    {
        public float health;
        public float healthPerSlice;
        public Transform noseAttacher;
    }
    #endregion

    #region Runtime Methods
    #endregion

    #region Update Methods
    private void Start()
    {
        CurrentHealth = specializedDataHolder.health;
        // Off until Witch.ActivateNose exposes the segment.
        collider.enabled = false;
        hurtFinnOnContact = false;
        finnReference = FinnMovement.Instance;
    }
    #endregion

    #region Interactions

    public void NoseShielded()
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

        Debug.Log(name + " Shielding " + (sliced || closed || normal));
    }
    public void NoseExposed()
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

        Debug.Log(name + " Exposing " + (sliced || closed || normal));
    }
    public void NoseHurt()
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

        Debug.Log(name + " Hurt " + (sliced || closed || normal));
    }
    #endregion

    #region Reactions
    public override void HandleSlice(bool skipFinnSlice = false)
    {
        Debug.Log("NoseSegment.HandleSlice() " + name);

        // Any segment's slice damages the witch's current segment. StopAllCoroutines cancels that
        // segment's running shake so two shakes do not overlap on the pivot.
        NoseSegment nose = NoseOwner.nose[NoseOwner.CurrentNoseIndex];
        nose.StopAllCoroutines();
        nose.StartCoroutine(nose.ApplyHurt());

        if (!skipFinnSlice)
        {
            finnReference.SliceAnimMaybe();
        }
    }

    public IEnumerator ApplyHurt()
    {
        // The vertical sign of the swipe sets both the shake direction and whether the dead piece
        // rises or falls.
        Vector3 swipeVector = SliceHandling.Instance.GetSliceVector;
        bool hitUpwards = swipeVector.y > 0;

        // Example: health 10 and healthPerSlice 4 go 10 → 6 → 2 → -2, so the third slice kills the
        // segment.
        CurrentHealth -= specializedDataHolder.healthPerSlice;

        if (CurrentHealth <= 0)
        {
            Debug.Log("Nose should die.");
            StartCoroutine(GiveFinnJunk());
            State = EnemyState.Dead;
            collider.enabled = false;
            NoseHurt();
            // The witch either steps to the next lower segment or, after segment 0, starts its
            // leave-or-die state.
            NoseOwner.KilledNose();
            
            // Reparented so the sliced piece moves on its own rather than with the nose; Restart
            // parents it back to the segment.
            sliced.transform.parent = NoseOwner.leafStorage;

            float timer = 0;
            while (timer < 3)
            {
                // Moves 100 units per second up or down for 3 seconds, then the piece is hidden.
                sliced.transform.position += new Vector3(0, 100 * (hitUpwards ? 1 : -1) * Time.deltaTime, 0);
                yield return 0;
                timer += Time.deltaTime;
            }
            sliced.SetActiveRecursively(false);
        }
        else
        {
            float timer = 0;
            while (timer < shakeTime)
            {
                // Shake strength grows with damage taken: the curve is evaluated at the fraction
                // of health lost. For example, 6 of 10 left evaluates at 0.4.
                float shakePower = shakePowerCurve.Evaluate(1 - (currentHealth / specializedDataHolder.health));
                if (hitUpwards)
                {
                    shakePower *= -1;
                }
                // Rotates the pivot around y by the shake curve over shakeTime, flipped for upward
                // swipes.
                pivot.transform.localRotation = Quaternion.Euler(0, shakeCurve.Evaluate(timer / shakeTime) * shakePower, 0);

                yield return 0;
                timer += Time.deltaTime;
            }
        }
    }

    public override void Restart()
    {
        base.Restart();

        // Undoes the reparenting that ApplyHurt does on death.
        sliced.transform.parent = transform;
    }
    #endregion
    #endregion
}
