/*
 * Controls the witch boss. Each frame, Update runs the current StateBase, takes any state it
 * returns, eases the witch toward a point offset from the camera and, while leaves are in flight,
 * drives every active Leaf. Nose segments are used from the last index down: CurrentNoseIndex
 * names the live segment, ActivateNose sets visuals and colliders for all segments relative to it,
 * and KilledNose steps down or, after segment 0, starts the leave-or-die state. Leaf attacks go
 * through InitialiseLeaves, AnimateLeafSizes and DetachLeaves in that order, all sharing
 * angryLeafPositions. Background music clips change with the nose stage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Witch : EnemyScript
{
    #region Fields

    public AudioSource musicPlayer;
    public AudioClip startMusic;
    public AudioClip middleMusic;
    public AudioClip endMusic;
    public AudioClip winMusic;
    public AudioClip interimBeat;

    public Sounds sounds;

    /// <summary>
    /// Indexed from 0 to noseSegments - 1, so it must hold at least noseSegments entries.
    /// </summary>
    public NoseSegment[] nose;
    public float moveSpeed;
    public float followSpeed;
    /// <summary>
    /// Chosen by InitialiseLeaves and reused by AnimateLeafSizes, DetachLeaves and
    /// KillGrowingLeaves; null until the first InitialiseLeaves call.
    /// </summary>
    private Transform[] angryLeafPositions;
    #region internal Setting
    /// <summary>
    /// When true, Update forces the witch's target height to 100.
    /// </summary>
    private bool riseAbove;
    private CamFollow camRef;
    private FinnMovement finn;
    private Transform player;
    /// <summary>
    /// Set by DetachLeaves and cleared by Update once LeavesHandler has no active leaves.
    /// </summary>
    private bool witchIsControlling = false;
    private int currentNoseIndex = 0;

    public Transform leafStorage;
    public Animation animObject;
    public GameObject forceField;
    public DialogContainer deathDialog;

    #endregion
    #endregion
    /// <summary>
    /// Guards DeathDialog so the death routine starts only once.
    /// </summary>
    private bool dialogStarted = false;
    public WitchData specializedDataHolder = new WitchData();

    #region Methods

    #region Getter / Setter Methods
    public StateBase CurrentState { get; set; }

    public bool RiseAbove
    {
        get { return riseAbove; }
        set { riseAbove = value; }
    }

    public CamFollow CameraRef { get { return camRef; } set { camRef = value; } }
    public FinnMovement Finn { get { return finn; } set { finn = value; } }
    public Transform PlayerTransform { get { return player; } set { player = value; } }
    public bool WitchIsControlling { get { return witchIsControlling; } set { witchIsControlling = value; } }
    public int CurrentNoseIndex { get { return currentNoseIndex; } set { currentNoseIndex = value; } }
    public float Direction { get; set; }
    public Vector3 FormationPos { get; set; }
    public int RandomFormationIndex { get; set; }

    public override EnemyData DataHolder
    {
        get
        {
            return specializedDataHolder;
        }
    }
    public WitchData TypedDataHolder
    {
        get
        {
            return specializedDataHolder;
        }
    }
    #endregion

    #region Subclasses

    [System.Serializable]
    public class Sounds
    {
        public AudioClip death;
        public AudioClip[] growLeaves;
        public AudioClip damage;
        public AudioClip erectNose;
    }

    [System.Serializable]
    public class WitchData : EnemyData
    {
        public int noseSegments = 4;
        /// <summary>
        /// Added to the follow offset scaled by standStill, so it applies only when the witch's
        /// Direction and the player's direction do not multiply to 1.
        /// </summary>
        public Vector3 standStillOffset;
        public Vector3 directionalOffset;

        public float timeFollowAndWait;
        public float timeFollowAndUnrollNose;
        public float timeFollowAndRollUpNose;
        public float timeChangeDirection;
        public float timeLeaveOrDie;
    }
    #endregion

    #region Runtime Methods
    #endregion

    #region Update Methods
    /// <summary>
    /// Order matters here. Every segment needs NoseOwner before ActivateNose runs. RegisterWitch
    /// must come before StateFollowAndWait is built, because its constructor reads WitchRef.
    /// </summary>
    private void Start()
    {
        for (int i = 0; i < TypedDataHolder.noseSegments; i++)
        {
            nose[i].NoseOwner = this;
        }
        CurrentNoseIndex = specializedDataHolder.noseSegments - 1;
        // Starts with the last segment shielded and all colliders off; passing true also skips the
        // music switch.
        ActivateNose(CurrentNoseIndex, true);
        StateBase.RegisterWitch(this);
        CurrentState = new StateFollowAndWait();
        Direction = 1;
        HandleDirectionVisual();

        PlayerTransform = GameObject.FindGameObjectWithTag("Player").transform;
        CameraRef = Camera.mainCamera.GetComponent<CamFollow>();

        Finn = FinnMovement.Instance;
    }

    private void Update()
    {
        if (PauseContainer.IsPaused)
        {
            return;
        }

        // Idle clips are started only when nothing is playing, so state animations such as the
        // nose-out play to the end.
        if (!animObject.isPlaying)
        {
            if (CurrentState is StateFollowAndWait)
            {
                animObject.Play("Boss_A_Idle");
            }
            else
            {
                animObject.Play("Boss_A_NoseIdle");
            }
        }

        StateBase newState = null;
        if (CurrentState != null)
        {
            // A state returns null to stay. The next state's constructor runs inside this call, so
            // its setup happens this frame.
            newState = CurrentState.ControlledUpdate();
        }

        if (newState != null)
        {
            CurrentState = newState;
        }

        // A state with SkipUpdate set stops both the witch's movement and the leaf driving for
        // that frame.
        if (CurrentState.SkipUpdate)
        {
            return;
        }
        // Example: player Direction 1 and witch Direction 1 give 0, so followSpeed is used and
        // standStillOffset is dropped. Witch Direction -1 gives 2, so twice standStillOffset and
        // moveSpeed are used.
        float standStill = 1f - Finn.Direction * Direction;
        Vector3 directionalVector = new Vector3(Direction, 1, 1);
        Vector3 target = CameraRef.transform.position + Vector3.Scale(TypedDataHolder.directionalOffset + (TypedDataHolder.standStillOffset * standStill), directionalVector);
        // Uses only the directional offset, so the leaf formation slots stay at a fixed place
        // beside the camera even while the witch itself swings by standStillOffset.
        FormationPos = CameraRef.transform.position + Vector3.Scale(TypedDataHolder.directionalOffset, directionalVector);
        if (RiseAbove)
        {
            target.y = 100f;
        }

        transform.position = Vector3.Lerp(transform.position, target, Time.deltaTime * (standStill == 0 ? followSpeed : moveSpeed));

        if (WitchIsControlling)
        {
            // Stops leaf control once the pool's active list is empty; the loop below then has
            // nothing to run.
            if (LeavesHandler.Instance.ActiveList.Count <= 0)
            {
                WitchIsControlling = false;
            }
            foreach (Leaf leaf in LeavesHandler.Instance.ActiveList)
            {
                if (leaf == null)
                {
                    continue;
                }

                leaf.ControlledUpdate();
            }
        }
    }
    #endregion

    #region Interactions

    public void KilledNose()
    {
        // The last segment (index 0) has died. The witch switches to leave-or-die, plays the win
        // music and the force field animation, and parents itself to the main camera.
        if (CurrentNoseIndex == 0)
        {
            if (musicPlayer)
            {
                musicPlayer.Stop();
            }

            Debug.Log("Witch.KilledNose() Witch should die");
            CurrentState = new StateLeaveOrDie();
            if (musicPlayer)
            {
                musicPlayer.clip = winMusic;
                musicPlayer.Play();
            }
            forceField.animation.Play("WitchForceField_BringOut");
            transform.parent = Camera.main.transform;
        }
        else
        {
            if (musicPlayer)
            {
                musicPlayer.clip = interimBeat;
                musicPlayer.Play();
            }

            // Steps down to the next segment and shields it. A later ActivateNose call without
            // shielding, from the unroll state, exposes it.
            CurrentNoseIndex--;
            ActivateNose(CurrentNoseIndex, true);

            SoundPlayer.CreateSourceAtPoint(sounds.damage, finn.transform, false, 1, 1);
            CurrentState = new StateFollowAndRollUpNose();
            Debug.Log("Witch.KilledNose() on nose index " + CurrentNoseIndex);
        }
    }

    public void ActivateNose(int index, bool shieldIndex = false)
    {
        // The music is chosen by CurrentNoseIndex, not by index, and only when the segment is not
        // being shielded. Indexes without a case leave the current clip playing.
        if (musicPlayer && !shieldIndex)
        {
            switch(CurrentNoseIndex)
            {
                case 0:
                    musicPlayer.clip = endMusic;
                    musicPlayer.Play();
                    break;
                case 1:
                    musicPlayer.clip = middleMusic;
                    musicPlayer.Play();
                    break;
                case 2:
                    musicPlayer.clip = startMusic;
                    musicPlayer.Play();
                    break;
            }
        }

        // Example: index 2 of 4, unshielded. Segments 0–2 are exposed with colliders on, and
        // segment 3, already killed, shows its hurt visual with the collider off.
        for (int i = 0; i < TypedDataHolder.noseSegments; i++)
        {
            if (i < index)
            {
                if (shieldIndex)
                {
                    nose[i].NoseShielded();
                    nose[i].collider.enabled = false;
                }
                else
                {
                    nose[i].NoseExposed();
                    nose[i].collider.enabled = true;
                }
            }
            else if (i > index)
            {
                nose[i].NoseHurt();
                nose[i].collider.enabled = false;
            }
            else if (shieldIndex)
            {
                nose[i].NoseShielded();
                nose[i].collider.enabled = false;
            }
            else
            {
                nose[i].NoseExposed();
                nose[i].collider.enabled = true;
            }
        }
    }

    public void AnimateNose(float angle)
    {
        Debug.Break();
        Quaternion target = Quaternion.AngleAxis(angle, Vector3.forward);
        for (int i = 0; i < TypedDataHolder.noseSegments; i++)
        {
            nose[i].transform.localRotation = target;
        }
    }

    public void InitialiseLeaves()
    {
        // The int overload of Random.Range excludes its upper bound, so the index runs from 0 to
        // formationCount - 1.
        RandomFormationIndex = UnityEngine.Random.Range(0, FH_Collection.Instance.stages[CurrentNoseIndex].formationCount);

        angryLeafPositions = ChoseLeafPositions(FH_Collection.Instance.stages[CurrentNoseIndex].formations[RandomFormationIndex].positionCount);
        SoundPlayer.CreateSourceAtPoint(sounds.growLeaves, finn.transform, false, 1, 1);
        foreach (Transform pos in angryLeafPositions)
        {
            if (pos == null)
            {
                continue;
            }

            // The pool may run out. That position is then skipped and stays empty, and the later
            // methods log a warning for it.
            Leaf leaf = LeavesHandler.Instance.AssignLeaf();
            if (leaf == null)
            {
                Debug.LogWarning("No free leaf found.");
                continue;
            }

            // Parented to the position so the leaf rides the nose. It starts 30 units left of the
            // current segment at zero scale, and AnimateLeafSizes grows it.
            leaf.transform.parent = pos;
            leaf.transform.position = nose[CurrentNoseIndex].transform.position + Vector3.left * 30f;
            leaf.transform.localRotation = Quaternion.identity;
            leaf.transform.localScale = Vector3.zero;

            leaf.LeafShielded();
        }
    }
    public void AnimateLeafSizes(float size)
    {
        foreach (Transform pos in angryLeafPositions)
        {
            if (pos == null)
            {
                continue;
            }

            // The child lookup is the only link between a position and its leaf, so reparenting a
            // leaf elsewhere hides it from this method.
            Leaf leaf = pos.GetComponentInChildren<Leaf>();
            if (leaf == null)
            {
                Debug.LogWarning("No leaf under leaf position.");
                continue;
            }

            leaf.transform.localScale = size * Vector3.one;
        }
    }
    public void DetachLeaves()
    {
        // Advances for every position, including skipped ones, so each leaf's Index and formation
        // slot match its place in angryLeafPositions.
        int index = 0;
        foreach (Transform pos in angryLeafPositions)
        {
            if (pos == null)
            {
                index++;
                continue;
            }
            Leaf leaf = pos.GetComponentInChildren<Leaf>();
            if (leaf == null)
            {
                Debug.LogWarning("No leaf under leaf position.");
                index++;
                continue;
            }

            // Moves the leaf off the nose into leafStorage before capturing NosePosition, so the
            // flight starts from the leaf's detach-time world position.
            leaf.transform.parent = leafStorage;
            leaf.transform.localScale = Vector3.one;
            leaf.FormationPosition = FH_Collection.Instance.GetPosition(CurrentNoseIndex, RandomFormationIndex, index);
            leaf.NosePosition = leaf.transform.position;
            leaf.TargetTransform = PlayerTransform;
            leaf.Index = index++;
            leaf.Timer = 0;
            leaf.LeafExposed();
        }
        // From the next Update on, the witch calls ControlledUpdate on every active leaf.
        WitchIsControlling = true;
    }
    public void KillGrowingLeaves()
    {
        if (angryLeafPositions == null)
        {
            return;
        }
        foreach (Transform pos in angryLeafPositions)
        {
            if (pos == null)
            {
                continue;
            }

            Leaf leaf = pos.GetComponentInChildren<Leaf>();
            if (leaf == null)
            {
                continue;
            }

            // Only leaves still parented under the positions are found; leaves already detached
            // into leafStorage are left alone.
            LeavesHandler.Instance.RemoveLeaf(leaf);
        }
    }

    /// <summary>
    /// Spreads the picks evenly over the leaf positions of segments 0 to CurrentNoseIndex, laid end
    /// to end. Example: 12 positions and 4 leaves give steps 0, .25, .5, .75, which pick flat
    /// indices 0, 3, 6 and 9. Because each step is at least one position after the cap, the picks
    /// are distinct.
    /// </summary>
    public Transform[] ChoseLeafPositions(int numberOfLeaves)
    {
        int totalLeafPositions = 0;
        for (int i = 0; i <= CurrentNoseIndex; i++)
        {
            totalLeafPositions += nose[i].leafPositions.Length;
        }

        Debug.Log("Witch.ChoseLeafPositions(" + numberOfLeaves + ") total possible " + totalLeafPositions + " CurrentNoseIndex " + CurrentNoseIndex);
        numberOfLeaves = Mathf.Min(totalLeafPositions, numberOfLeaves);
        Transform[] options = new Transform[numberOfLeaves];

        float stepping = 0;
        for (int i = 0; i < numberOfLeaves; i++)
        {
            stepping = (float)i / numberOfLeaves;

            int index = Mathf.FloorToInt(Mathf.Lerp(0, totalLeafPositions, stepping));
            int noseIndex = 0;
            int actualIndex = 0;
            // Converts the flat index to a segment and a local index using running totals of the
            // segments' lengths. For lengths 5, 4, 3, index 6 maps to segment 1, local index 1.
            if (index < nose[0].leafPositions.Length)
            {
                noseIndex = 0;
                actualIndex = index;
            }
            else if (index < nose[0].leafPositions.Length + nose[1].leafPositions.Length)
            {
                noseIndex = 1;
                actualIndex = index - nose[0].leafPositions.Length;
            }
            else if (index < nose[0].leafPositions.Length + nose[1].leafPositions.Length + nose[2].leafPositions.Length)
            {
                noseIndex = 2;
                actualIndex = index - (nose[0].leafPositions.Length + nose[1].leafPositions.Length);
            }
            else
            {
                Debug.LogWarning("Too high nose number.");
                Debug.Break();
            }

            if (noseIndex > CurrentNoseIndex)
            {
                Debug.LogWarning(noseIndex + ":" + CurrentNoseIndex + " " + actualIndex);
                Debug.Break();
            }

            options[i] = nose[noseIndex].leafPositions[actualIndex];
        }

        return options;
    }

    public void HandleDirectionVisual()
    {
        // Mirrors the whole witch on x by Direction's sign; zero counts as facing left.
        if (Direction > 0)
        {
            transform.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            transform.localScale = new Vector3(-1, 1, 1);
        }
    }
    #endregion

    #region Reactions

    public void DeathDialog()
    {
        // skipDialog is reset on every call, but the routine starts only on the first.
        DialogContainer.skipDialog = false;
        if (!dialogStarted)
        {
            dialogStarted = true;
            StartCoroutine(DeathRoutine());
        }
    }

    private IEnumerator DeathRoutine()
    {
        // Waits for the dialog to finish, then plays the death sound and stops the game.
        yield return StartCoroutine(deathDialog.DialogPlayer());
        SoundPlayer.CreateSourceAtPoint(sounds.death, finn.transform, false, 1, 1);
        GUIHandler.Instance.GameIsRunning = false;
    }
    #endregion
    #endregion
}
