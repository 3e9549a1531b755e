/*
 * Plays a scripted conversation when the player enters this trigger, pausing the game while it
 * runs. Start makes sure a DialogHandler exists, creating one from dialogHandlerPrefab if needed.
 * OnTriggerEnter starts DialogPlayer, which checks the skip conditions, pauses and locks input,
 * then hands each paragraph's portrait and typed lines to DialogHandler.Instance, waiting for its
 * animations and the player's clicks. Finally it undoes the pause and runs the follow-up options.
 * The static skipDialog is shared by every instance, so once set it skips all later dialogs.
 */
using UnityEngine;
using System.Collections;
using System;

public class DialogContainer : MonoBehaviour {
    public static bool skipDialog = false;

    [Serializable]
    public class Portrait {
        public string name;
        public GameObject objectReference;
    }
    
    public enum PortraitSide {
        Left, Right, None
    }
    [Serializable]
    public class Conversation {
        public Paragraph[] paragraphs;
    }
    [Serializable]
    public class Paragraph {
        public int portraitIndex;
        public Transform portraitTransform;
        /// <summary>
        /// With None, no portrait is set or animated, but the paragraph's lines still play.
        /// </summary>
        public PortraitSide portraitSide;
        public Line[] lines;
    }
    [Serializable]
    public class Line {
        public string line;
    }

    protected bool triggered = false;
    public Conversation conversation;
    public Transform faceStorage;
    public bool onlyTriggerOnce;
    public GameObject dialogHandlerPrefab;
    public TutorialScreen tutorialAfter;
    public bool waitUntilOnGround;
    public bool skipDialogAfter;
    public bool startWalkingAfter;
    public float delay;

    /// <summary>
    /// These two skip the dialog once FinnMovement reports that the player has ever jumped or
    /// double jumped.
    /// </summary>
    public bool onlyUnlessJumped;
    public bool onlyUnlessDoubleJumped;
    
    void Start() {
        // if there is no dialog handler
        if (DialogHandler.Instance == null) {
            if (dialogHandlerPrefab) {
                // make one
                Instantiate(dialogHandlerPrefab, new Vector3(-200f, 25f, 0f), Quaternion.identity);
            } else {
                Debug.LogWarning("There is no dialogHandler in the scene, so dialog can't play. Create one, or let object " + name + " do it for you by specifying a dialogHandlerPrefab!");
            }
        }
    }

    public IEnumerator DialogPlayer() {

        if (onlyUnlessDoubleJumped && FinnMovement.Instance.hasDoubleJumpedEver) {
            yield break;
        }

        if (onlyUnlessJumped && FinnMovement.Instance.hasJumpedEver) {
            yield break;
        }

        // A skipped dialog still unlocks movement and touch, so the player can keep moving.
        if (skipDialog) {
            FinnMovement.Instance.UnlockMovement();
            SliceHandling.Instance.UnlockTouch();         
            yield break;
        }

        FinnMovement finn = FinnMovement.Instance;

        //Set it visible
        DialogHandler.IsVisible = true;


        Debug.Log("Turn off game");
        if (GUIHandler.Instance) {
            GUIHandler.Instance.GameIsRunning = false;
        }
        // Movement is locked first, and the coroutine then checks once per frame until
        // FinnMovement reports the player is on the ground.
        if (waitUntilOnGround && finn) {
            finn.LockMovement();
            while (!finn.IsOnGround) {
                // wait until on ground!
                yield return null;
            }
        }

        // The delay has to run before Time.timeScale drops to zero, because WaitForSeconds counts
        // scaled time and would never finish while paused.
        if (delay > 0f) {
            // wait a certain amount if user wants to
            yield return new WaitForSeconds(delay);
        }

        // PAUSATRONUS!!!
        Time.timeScale = 0f;

        // A player still in the air isn't locked here; without a FinnMovement, the pause goes
        // through PauseContainer.
        if (finn) {
            if (finn.IsOnGround) {
                finn.LockMovement();
                SliceHandling.Instance.LockTouch();
            }
        } else {
            PauseContainer.IsPaused = true;
        }
        // Clearing the click flag and the text first keeps an earlier click or leftover text out
        // of this conversation.
        DialogHandler.Instance.ClickedDialog = false;
        DialogHandler.Instance.SetString(string.Empty);

        //Start with the animation to bring in the dialog
        if (conversation.paragraphs != null && conversation.paragraphs.Length > 0) {
            DialogHandler.Instance.BringIn();
        }

        //Do paragraphs and lines
        if (conversation.paragraphs != null && conversation.paragraphs.Length > 0) {
            foreach (Paragraph p in conversation.paragraphs)
            {
                //Set the correct portrait and bring it in if necessary
                if (p.portraitSide == PortraitSide.Left) {
                    DialogHandler.Instance.SetLeftPortrait(p.portraitTransform, faceStorage);
                    DialogHandler.Instance.BringInLeftPortrait();
                } else 
                if (p.portraitSide == PortraitSide.Right) {
                    DialogHandler.Instance.SetRightPortrait(p.portraitTransform, faceStorage);
                    DialogHandler.Instance.BringInRightPortrait();
                }

                // A paragraph without lines still brings its portrait in and then out.
                if (p.lines != null) {
                    //Wait until the portrait animation has finished
                    while (DialogHandler.Instance.IsPlaying()) {
                        yield return null;
                    }

                    //Iterate through all the lines of this portrait
                    foreach (Line l in p.lines) {
                        //Slowly type the text
                        for (int i = 1; !DialogHandler.Instance.ClickedDialog && i < l.line.Length - 1; i++) {
                            // Each frame shows one more character and stops early on a click; a
                            // line of length 5 shows 1, 2 and 3 characters before the full line is
                            // set. Yielding null keeps running even at a time scale of zero.
                            DialogHandler.Instance.SetString(l.line.Substring(0, i));
                            yield return null;
                        }
                        //Set this line completely
                        DialogHandler.Instance.SetString(l.line);
                        // The click that cut the typing short is cleared, so it doesn't also move
                        // past the line.
                        DialogHandler.Instance.ClickedDialog = false;
                        //Wait until the player is clicking again
                        while (!DialogHandler.Instance.ClickedDialog) {
                            yield return null;
                        }
                        DialogHandler.Instance.ClickedDialog = false;
                    }
                }
                //Clean up the textfield
                DialogHandler.Instance.SetString(string.Empty);
                //Bring the portrait out if there is any
                if (p.portraitSide == PortraitSide.Left) {
                    DialogHandler.Instance.BringOutLeftPortrait();
                } else 
                if (p.portraitSide == PortraitSide.Right) {
                    DialogHandler.Instance.BringOutRightPortrait();
                }

                //Wait until the animation is finished
                while (DialogHandler.Instance.IsPlaying()) {
                    yield return null;
                }
            }
        }

        //Animate out
        if (conversation.paragraphs != null && conversation.paragraphs.Length > 0) {
            DialogHandler.Instance.BringOut();
        }

        //Set it invisible
        DialogHandler.IsVisible = false;

        PauseContainer.IsPaused = false;
        if (finn) {
            finn.UnlockMovement();
        }
        if (SliceHandling.Instance) {
            SliceHandling.Instance.UnlockTouch();
        }
        Time.timeScale = 1f;

        if (tutorialAfter) {
            tutorialAfter.Run();
        }

        if (skipDialogAfter) {
            skipDialog = true;
        }

        if (startWalkingAfter && finn) {
            finn.Move(1);
        }

        // When a tutorial follows, GameIsRunning is left false.
        if (!tutorialAfter && GUIHandler.Instance) {            
            GUIHandler.Instance.GameIsRunning = true;
        }
    }

    void OnTriggerEnter(Collider other) {
        if (other.tag == "Player") {
            // With onlyTriggerOnce, triggered blocks every later entry; otherwise each entry by a
            // collider tagged Player starts the conversation again.
            if (onlyTriggerOnce == false || (onlyTriggerOnce == true && triggered == false)) {
                triggered = true;

                SliceHandling.Instance.DisableTrail();
                StartCoroutine(DialogPlayer());
            }
        }
    }
}
