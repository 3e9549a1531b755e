/*
 * Holds per-stage boss tuning and the current stage shared by both EarlOfLemongrab instances, and
 * starts the fight. StartBehaviour plays stage 0 music and this object's fall animation, waits its
 * length, then calls ControlledStart on each boss found in Awake. UpdateMusic switches to the
 * current stage's clip or the win clip, and does nothing without a music player.
 */
using UnityEngine;
using System.Collections;

public class LemongrabSettings : MonoBehaviour
{
    #region Singleton implementation
    private static LemongrabSettings instance = null;
    public static LemongrabSettings Instance
    {
        get { return instance; }
    }

    void Awake()
    {
        instance = this;
        // Only bosses that exist at Awake are collected, and StartBehaviour starts only these.
        lemonGrabs = (EarlOfLemongrab[])FindObjectsOfType(typeof(EarlOfLemongrab));
    }
    #endregion Singleton implementation

    [System.Serializable]
    public class Stage
    {
        public string name;
        public float moveSpeed;
        public float lemonCooldown;
        public float swordCooldown;
        /// <summary>
        /// The number of lemon throws before the attack passes to the sword. It is matched exactly
        /// against the shared counter.
        /// </summary>
        public int lemonAttacksBeforeSword;
        public int lemonsPerAttack;
        public float lemonSpeed;
        public float damagePause;
        public float chargeTime = 2;
        public float lemonPause = 1;
        public float pauseAfterAttack = 1;
        public AudioClip music;
    }

    public DialogContainer endDialog;

    public Stage[] stages;
    /// <summary>
    /// Set to stage 0 by ControlledStart and advanced by DealDamage after each hit.
    /// </summary>
    public Stage currentStage;


    EarlOfLemongrab[] lemonGrabs;

    public AudioSource musicPlayer;
    public AudioClip winMusic;

    public IEnumerator StartBehaviour()
    {
        if(musicPlayer)
        {
            musicPlayer.clip = stages[0].music;
            musicPlayer.Play();
        }
        animation.Play("Boss_B_StartFall");
        yield return new WaitForSeconds(animation["Boss_B_StartFall"].length);

        foreach (EarlOfLemongrab lemongrab in lemonGrabs)
        {
            lemongrab.ControlledStart();
        }
    }

    public void UpdateMusic(bool win)
    {
        if(!musicPlayer)
        {
            return;
        }
        if(win)
        {
            musicPlayer.clip = winMusic;
        }
        else
        {
            musicPlayer.clip = currentStage.music;
        }
        musicPlayer.Play();
    }
}
