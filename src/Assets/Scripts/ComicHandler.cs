/*
 * Plays a sequence of comic animation clips behind a black fade: a swipe speeds through the
 * current clip, and a long, still hold skips the whole comic. Start picks the destination from
 * PersistantInfo, fades in and plays the first clip. Update runs every frame: it advances clips,
 * fades the skip indicator and ramps up playback speed. The touch handlers only set the shared
 * flags and the hold timer that Update reads. WeAreDone runs once, guarded by done; it saves the
 * viewed flag, fades out and starts a delayed scene load whose wait matches the fade.
 */
using UnityEngine;
using System.Collections;

public class ComicHandler : Touchable {
    public Animation animationObject;
    public AnimationClip[] clips;
    public string levelToLoad;
    public int levelIndexToLoad;
    public GameObject fadePlane;
    /// <summary>
    /// Distance a touch must move from where it began to count as a swipe; anything shorter counts
    /// as a hold toward skipping.
    /// </summary>
    public float swipeTreshold = 0.1f;
    public float speedScaleLerpTime = 0.5f;
    public float speedScaleMax = 6f;
    /// <summary>
    /// When not None, this save key is set to 1 and written once the comic ends.
    /// </summary>
    public PersistantData.Save setAsViewed = PersistantData.Save.None;

    protected int animationNumber;
    protected Vector3 startPos;
    protected bool handleMove;
    protected bool done;
    protected bool doSpeedScaling;
    protected float speedScaleLerpVal;
    protected float speedUpdate = 1f;
    protected float fadeTime = 1f;
    protected float fadeTimeLong = 3.5f;
    protected float holdTimer = 0f;
    /// <summary>
    /// A hold must run past holdTimerThreshold plus holdTimerWait, 2.5 seconds with these values,
    /// before Update skips the comic.
    /// </summary>
    private float holdTimerThreshold = 2f;
    private float holdTimerWait = 0.5f;
    protected bool skipIsActive = false;
    protected GameObject skipIndicator;
    protected Animation skipAnimation;
    protected GameObject nextIndicator;
    protected bool nextIndicatorShown = false;
    protected SpriteText skipText;
    protected Renderer skipCircle;
    /// <summary>
    /// Time.time when Start ran; the skip indicator's grace periods are measured from it.
    /// </summary>
    protected float startOfCutscene;

    // Use this for initialization
    void Start() {
        TriggerFadeIn();
        startOfCutscene = Time.time;

        animationNumber = 0;
        done = false;
        // Clip 0 starts right away; Update moves on to the later clips.
        animationObject.Play(clips[animationNumber].name);

        Debug.Log("ComicHandler.Start() "+PersistantInfo.FromType + " "+PersistantInfo.ToLevelString);

        // Come from ComicMenu
        //  Skip to MapMenu when done

        // Come from MapMenu
        //  Skip through ICOMIC, watch story
        //      Skip to next level when done
        //  Skip through ENDCOMIC, watch story
        //      Skip to MapMenu when done

        if (PersistantInfo.FromType == PersistantInfo.FromMenuType.ComicMenu || PersistantInfo.FromType == PersistantInfo.FromMenuType.Comic) {
            Debug.Log("Watching story from Comic(Menu). Then go to: " + levelToLoad);
            // From a comic menu, an index of 0 sends the player back to the map when the comic
            // ends.
            if (levelIndexToLoad == 0) {
                levelToLoad = "MapMenu";
                levelIndexToLoad = 0;
            }
        } else {
            if(Application.loadedLevelName == "ComicFINAL") {
                // Game End
                // Comic Complete
                BangoMapping.Send("BGO_APP_PAGEVIEW", "Game End", "Game", string.Empty, "AYAKM", "CN");
            }

            if (PersistantInfo.FromType == PersistantInfo.FromMenuType.Map)
            {
                Debug.Log("Watching story from MapMenu. Then go to: " + PersistantInfo.ToLevelString);           
                // Figure out where to jump after
                levelToLoad = PersistantInfo.ToLevelString;
                // From the map, the destination name and index come from PersistantInfo and
                // override the inspector values.
                levelIndexToLoad = PersistantInfo.ToNumber;
            }
        }

        skipIndicator = GameObject.Find("ComicSkip");
        if (skipIndicator) {
            skipAnimation = skipIndicator.GetComponentInChildren<Animation>();
            if (skipAnimation) {
                // Speed is 1 / holdTimerThreshold, 0.5 here, so the skip clip plays at half speed,
                // paced to the two-second hold.
                skipAnimation[skipAnimation.clip.name].speed = 1f / holdTimerThreshold;
                skipAnimation.Stop();
            } else {
                Debug.LogWarning("No skip animation found.");
            }
            skipText = skipIndicator.GetComponentInChildren<SpriteText>();
            skipCircle = GameObject.Find("SkipCircle").renderer;
        } else {
            Debug.LogWarning("No skip artwork found in comic.");
        }

        nextIndicator = GameObject.Find("ComicNext");
        if(nextIndicator) {
            // The next indicator stays hidden until a clip finishes without a swipe.
            nextIndicator.SetActiveRecursively(false);
        }else {
            Debug.LogWarning("No next artwork found in comic.");
        }
    }

    // Update is called once per frame
    void Update() {
        // Once WeAreDone has run, nothing else happens here, so it can't fire twice.
        if (done) {
            return;
        }

        // holdTimer only grows in OnTouchMove while the finger stays inside the swipe distance, so
        // this is the skip-by-holding path.
        if (holdTimer > holdTimerThreshold + holdTimerWait) {
            done = true;
            WeAreDone();
            return;
        }

        if (skipIndicator) {
            Color color = skipText.Color;
            // Alpha is clamped first and then moved by deltaTime, so a full fade in or out takes
            // about one second; a value that steps just past 0 or 1 is clamped again on the next
            // frame.
            color.a = Mathf.Clamp01(color.a);
            if (skipIsActive) {
                color.a += Time.deltaTime;
            } else {
                // During the first second the indicator is left untouched, so it stays visible at
                // the start of the comic.
                if (Time.time > startOfCutscene + 1f) {
                    color.a -= Time.deltaTime;
                    if (color.a <= 0f) {
                        skipIndicator.SetActiveRecursively(false);
                    }
                    if (skipAnimation && skipAnimation.isPlaying) {
                        skipAnimation.Stop();
                    }
                }
            }
            skipText.SetColor(color);
            skipCircle.material.SetColor("_Color", color);
        }

        if (!animationObject.isPlaying) {

            // A finished clip advances only if the player swiped during it; otherwise the comic
            // holds on the last frame and shows the next indicator.
            if (doSpeedScaling) {
                // if we've been scaling, go to next animation
                animationNumber++;
                if (animationNumber < clips.Length) {
                    animationObject.Play(clips[animationNumber].name);
                    if(nextIndicator) {
                        nextIndicator.SetActiveRecursively(false);
                        nextIndicatorShown = false;
                    }
                } else {
                    done = true;
                    WeAreDone();
                }
                // Cleared so the following clip also needs its own swipe before it is advanced
                // past.
                doSpeedScaling = false;

            } else {
                // show the next indicator
                if (nextIndicator && !nextIndicatorShown) {
                    nextIndicatorShown = true;
                    nextIndicator.SetActiveRecursively(true);
                }
            }

        } else {

            // waiting for animation to finish
            if (doSpeedScaling) {
                // if scaling, do the lerp
                speedScaleLerpVal += (1f / speedScaleLerpTime) * Time.deltaTime;
                // speedScaleLerpVal rises by deltaTime / speedScaleLerpTime and reaches 1 after
                // 0.5 seconds, and Mathf.Lerp clamps it. Speed therefore climbs from 1 to
                // speedScaleMax: after 0.25 seconds the value is 0.5, giving 1 + 0.5 × 5 = 3.5.
                float speed = Mathf.Lerp(1f, speedScaleMax, speedScaleLerpVal);
                animationObject[clips[animationNumber].name].speed = speed;
            }

        }
    }

    public override void OnTouchBegin( InputHandler.TouchInfo touchRef ) {
        base.OnTouchBegin( touchRef );
        // Each touch records its own start point and clears the swipe and hold state, so swipes
        // and holds are measured per touch.
        startPos = touchRef.Position;
        handleMove = true;

        doSpeedScaling = false;
        holdTimer = 0f;
        skipIsActive = false;
    }

    public override void OnTouchMove( InputHandler.TouchInfo touchRef ) {
        base.OnTouchBegin( touchRef );

        Vector3 move = touchRef.Position - startPos;

        // handleMove lets one touch trigger at most one swipe, and the speed ramp restarts from 1.
        if (handleMove && !done && move.magnitude > swipeTreshold) {
            doSpeedScaling = true;
            handleMove = false;
            speedScaleLerpVal = 0f;
        } else
        // counting down for skip
        if (move.magnitude < swipeTreshold) {
            holdTimer += Time.deltaTime;
            // Within two seconds of the comic's start, any still hold shows the skip indicator at
            // once; after that, only a hold of 0.5 seconds does.
            bool firstTime = Time.time <= startOfCutscene + 2f;
            if (holdTimer >= (firstTime ? 0f : holdTimerWait) && !skipIsActive) {
                skipIsActive = true;
                if (skipIndicator) {
                    skipIndicator.SetActiveRecursively(true);
                }
            }
        } else
        // moved more than swipe
        // reset hold timer
        {
            // A finger far from its start point, after its one swipe is used, restarts the hold
            // count, so skipping needs an unbroken still hold.
            holdTimer = 0f;
        }

    }

    public override void OnTouchEnd( InputHandler.TouchInfo touchRef ) {
        base.OnTouchBegin( touchRef );

        handleMove = false;
        // skipIsActive clears here, so Update fades the skip indicator out after release.
        holdTimer = -1f;
        skipIsActive = false;
    }

    private void WeAreDone() {
        if(setAsViewed != PersistantData.Save.None){
            PersistantData.Instance.SetData(setAsViewed,1); // 1 == true
            PersistantData.Instance.Write();
        }

        TriggerFadeOut();

        if (levelToLoad != string.Empty) {
            // Non-negative indices load through the LoadLevel scene, which gets its target through
            // PersistantInfo.ToLevelString, set in WaitAndLoad.
            if (levelIndexToLoad >= 0) {
                // we need to go to map select
                // after intro
                TriggerWaitAndLoad(levelToLoad,true);
            } else if(levelIndexToLoad == -2){
                // level should always be 0 here
                levelIndexToLoad = -1;
                // An index of -2 becomes -1 before loading, so WaitAndLoad leaves
                // PersistantInfo.FromType unchanged; any other negative index loads the scene
                // directly.
                TriggerWaitAndLoad(levelToLoad,true);

            } else {
                // just jump where we should
                TriggerWaitAndLoad(levelToLoad);
            }
        } else {
            // watching intro comic
            // no level chosen in story mode
            TriggerWaitAndLoad("MapMenu");
        }
    }
 
    public void TriggerWaitAndLoad(string name, bool usingLoader = false){
        Debug.Log("TriggerWaitAndLoad(" + name + ", "+ usingLoader + ")");
        StartCoroutine(WaitAndLoad(name, usingLoader));
    }

    public void TriggerFadeIn() {
        // The final comic fades in over fadeTimeLong, 3.5 seconds; every other comic over
        // fadeTime, 1 second.
        if(Application.loadedLevelName == "ComicFINAL"){
            StartCoroutine(FadeIn(new Color(0f, 0f, 0f, 1f), new Color(0f, 0f, 0f, 0f),fadeTimeLong));
        }else{            
            StartCoroutine(FadeIn(new Color(0f, 0f, 0f, 1f), new Color(0f, 0f, 0f, 0f),fadeTime));
        }
    }

    public void TriggerFadeOut() {
        // The fade-out length depends on the destination, not the current scene, matching the wait
        // that WaitAndLoad picks, so loading starts once the screen is black.
        if(levelToLoad == "ComicFINAL"){
            StartCoroutine(FadeOut(new Color(0f, 0f, 0f, 0f), new Color(0f, 0f, 0f, 1f),fadeTimeLong));
        }else{            
            StartCoroutine(FadeOut(new Color(0f, 0f, 0f, 0f), new Color(0f, 0f, 0f, 1f),fadeTime));
        }
    }

    IEnumerator WaitAndLoad(string name, bool usingLoader) {
        Debug.Log("WaitAndLoad starts.");
        if(name == "ComicFINAL"){        
            yield return new WaitForSeconds(fadeTimeLong);
        }else{
            yield return new WaitForSeconds(fadeTime);
        }
        // Every load except one with index -1 marks the next scene as entered from a comic.
        if(levelIndexToLoad != -1){        
            PersistantInfo.FromType = PersistantInfo.FromMenuType.Comic;
        }
        if (usingLoader) {
            // The loader scene is loaded instead, and the target name reaches it through
            // PersistantInfo.ToLevelString.
            PersistantInfo.ToLevelString = name;
            Application.LoadLevel("LoadLevel");
        } else {
            Application.LoadLevel(name);
        }
    }

    IEnumerator FadeIn(Color fromColor, Color toColor, float time) {
        Debug.Log("FadeIn starts.");
        fadePlane.active = true;
        fadePlane.renderer.material.color = fromColor;

        float elapsed = 0f;
        // elapsed grows only after each yield, so the first frame draws fromColor and the loop
        // ends before t reaches 1; the assignment after the loop sets the exact final color.
        while (elapsed < time) {
            fadePlane.renderer.material.color = Color.Lerp(fromColor, toColor, elapsed / time);
            yield return null;
            elapsed += Time.deltaTime;
        }
        fadePlane.renderer.material.color = toColor;
        // Once clear, the plane is deactivated so it no longer covers the comic.
        fadePlane.active = false;
        Debug.Log("FadeIn done.");
    }

    IEnumerator FadeOut(Color fromColor, Color toColor, float time) {
        Debug.Log("FadeOut starts.");
        fadePlane.renderer.material.color = fromColor;
        // Unlike in FadeIn, the plane stays active and opaque afterwards, covering the screen
        // until the scene loads.
        fadePlane.active = true;
        float elapsed = 0f;
        while (elapsed < time) {
            fadePlane.renderer.material.color = Color.Lerp(fromColor, toColor, elapsed / time);
            yield return null;
            elapsed += Time.deltaTime;
        }
        fadePlane.renderer.material.color = toColor;
        Debug.Log("FadeOut done.");
    }
}
