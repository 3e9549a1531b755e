/*
 * Runs the boss ambush when the player enters the trigger. It walks the player to the wall and
 * plays the first dialog, then locks movement and touch and recenters the camera. It plays the
 * cage and then the ambush animation with their sounds, sets every boss to stand idle and plays
 * the second dialog. Finally it unlocks control and turns dialog skipping on.
 */
using UnityEngine;
using System.Collections;

public class LemonGrabIntroEvent : MonoBehaviour
{
    [System.Serializable]
    public class Sounds
    {
        public AudioClip cage;
        public AudioClip appear;
    }


    public Animation cage;
    public Animation lemongrabs;

    public DialogContainer dialog;
    public DialogContainer dialog2;

    public CamFollow cam;

    public Sounds sounds;

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            // Every player entry starts a new run of the sequence.
            StartCoroutine(CaptureFinn());
        }
    }

    IEnumerator CaptureFinn()
    {
        FinnMovement.Instance.LockMovement();
        FinnMovement.Instance.Move(1);
        // Polls once per frame, with no time limit, until the player reaches the wall.
        while (!FinnMovement.Instance.StandsByWall)
            yield return 0;
        yield return StartCoroutine(dialog.DialogPlayer());
        FinnMovement.Instance.LockMovement();
        SliceHandling.Instance.LockTouch();
        cam.targetOffset = Vector3.zero;
        cam.horizontalOffset = Vector3.zero;
        cage.Play();
        SoundPlayer.PlayAtPoint(sounds.cage, FinnMovement.Instance.transform.position);
        // Each wait uses the full length of its clip, so the next step starts only after the cage
        // and then the ambush have finished.
        yield return new WaitForSeconds(cage.clip.length);
        SoundPlayer.PlayAtPoint(sounds.appear, FinnMovement.Instance.transform.position);
        lemongrabs.Play("Boss_B_Ambush");

        yield return new WaitForSeconds(lemongrabs["Boss_B_Ambush"].length);



        foreach (EarlOfLemongrab lemongrab in (EarlOfLemongrab[])FindObjectsOfType(typeof(EarlOfLemongrab)))
        {
            lemongrab.anim.Play("LemonStandIdle");
        }
        yield return StartCoroutine(dialog2.DialogPlayer());
        FinnMovement.Instance.UnlockMovement();
        SliceHandling.Instance.UnlockTouch();
        // EarlOfLemongrab turns this back off after the final hit.
        DialogContainer.skipDialog = true;
    }
}
