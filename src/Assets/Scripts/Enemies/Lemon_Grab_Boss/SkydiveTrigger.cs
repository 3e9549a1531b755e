/*
 * Starts the skydive boss fight once, when the player enters while not already skydiving. It puts
 * the player into the skydive, enables the parallax layers found at Start and the framing
 * colliders, starts the fight sequence and sets every boss flying. EarlOfLemongrab turns the
 * framing and this object off again at the end.
 */
using UnityEngine;

public class SkydiveTrigger : MonoBehaviour
{
    LoopingParallax[] parallaxes;

    public Collider[] framing;

    public LemongrabSettings lemonGrabs;
    FinnMovement finn;


    bool alreadyUsed;
    // Use this for initialization
    void Start()
    {
        parallaxes = (LoopingParallax[])FindObjectsOfType(typeof(LoopingParallax));
        finn = FinnMovement.Instance;
    }

    void OnTriggerEnter(Collider other)
    {
        if(other.tag == "Player" && !finn.IsSkydiving && !alreadyUsed)
        {
            // Set before anything else, so later entries do nothing even after the skydive ends.
            alreadyUsed = true;
            finn.Skydive();
            foreach (LoopingParallax p in parallaxes)
            {
                p.enabled = true;
            }
            foreach(Collider c in framing)
            {
                c.enabled = true;
            }
            if(lemonGrabs)
            {
                // The coroutine runs on the settings object, so it keeps going when this trigger
                // is deactivated at the end of the fight.
                lemonGrabs.StartCoroutine(lemonGrabs.StartBehaviour());
            }
            foreach (EarlOfLemongrab lemongrab in (EarlOfLemongrab[])FindObjectsOfType(typeof(EarlOfLemongrab)))
            {
                lemongrab.anim.Play("LemonIdleFly");
            }
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
