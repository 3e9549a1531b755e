/*
 * Drives the in-level HUD from one scene-wide instance: life icons, a fade plane, icons that fly
 * across the screen, and the end-of-level count-up. Fades, flights and the wait before loading are
 * timed with Time.realtimeSinceStartup, so they keep running while Time.timeScale is 0. The
 * count-up keeps a shown and a target total per PickupType. UpdateCountdown sets them,
 * UpdateCountup advances the shown one, and Update raises CountedJunk once every shown total
 * reaches its target.
 */
using UnityEngine;
using System.Collections;

// The in-level HUD: lives, fades, the icons that fly to the backpack, the end-of-level count-up and loading the next scene.
public class GUIHandler : MonoBehaviour {

	public int numberOfLives = 3;
	public GameObject[] lifeIcons;
	public GameObject fadePlane;
	public float fadeTime = 1f;
	public GameObject gameOverAnim;
	public GameObject blacksmithButton;
	public Transform backpack;
	public GameObject heartIcon;
	public GameObject[] bonusIcons;
	// By PickupType.
	public GameObject[] junkIcons;
	public SpriteText[] levelTexts;
	public SpriteText[] totalTexts;
	public AudioClip[] pickupSounds;
	public float iconFlightTime = 0.5f;

	static GUIHandler instance;
	/// <summary>
	/// Indexed by (int)PickupType: shown is the total on screen, and target is the saved total plus
	/// this level's amount.
	/// </summary>
	int[] shown = new int[5];
	int[] target = new int[5];
	bool counting;

	public static GUIHandler Instance
	{
		get { return instance; }
	}

	public int NumberOfLives
	{
		get { return numberOfLives; }
	}

	public bool GameIsRunning { get; set; }
	public bool CountupShowing { get; set; }
	public bool CountedJunk { get; set; }
	public bool ToBlacksmith { get; set; }

	void Awake()
	{
		instance = this;
	}

	void Update()
	{
		// Checks only while a count is running. For example, with candy shown 5 and target 7,
		// nothing changes until UpdateCountup has brought candy to 7 and every other kind has also
		// reached its target.
		if (counting && System.Array.TrueForAll(new int[] { 0, 1, 2, 3, 4 }, i => shown[i] >= target[i]))
		{
			counting = false;
			CountedJunk = true;
		}
	}

	public void SetLives(int lives)
	{
		// Icons at indices below lives are shown and the rest hidden: with 2 lives and 3 icons,
		// icons 0 and 1 show.
		for (int i = 0; i < lifeIcons.Length; i++)
			lifeIcons[i].SetActiveRecursively(i < lives);
	}

	// The finish screen's blacksmith button: go to the blacksmith after the count.
	public void BlacksmithButton()
	{
		ToBlacksmith = true;
	}

	#region Fades and loading
	public float TriggerGameOverAnim()
	{
		gameOverAnim.SetActiveRecursively(true);
		gameOverAnim.animation.Play();
		// Returns the clip's length so the caller can wait out the animation.
		return gameOverAnim.animation.clip.length;
	}

	public void TriggerFadeIn(float time)
	{
		StartCoroutine(Fade(new Color(0, 0, 0, 1), new Color(0, 0, 0, 0), time, false));
	}

	public void TriggerFadeOut()
	{
		TriggerFadeOut(fadeTime);
	}

	public void TriggerFadeOut(float time)
	{
		StartCoroutine(Fade(new Color(0, 0, 0, 0), new Color(0, 0, 0, 1), time, true));
	}

	IEnumerator Fade(Color from, Color to, float time, bool stayOn)
	{
		fadePlane.active = true;
		float start = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup - start < time)
		{
			fadePlane.renderer.material.color = Color.Lerp(from, to, (Time.realtimeSinceStartup - start) / time);
			yield return null;
		}
		fadePlane.renderer.material.color = to;
		// A fade-out leaves the plane on so the screen stays black; a fade-in hides it at the end.
		fadePlane.active = stayOn;
	}

	public void TriggerWaitAndLoad(string name)
	{
		StartCoroutine(WaitAndLoad(name));
	}

	IEnumerator WaitAndLoad(string name)
	{
		float start = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup - start < fadeTime)
			yield return null;
		// Time.timeScale and the pause flag outlast a scene load, so both are reset before the
		// next scene starts.
		Time.timeScale = 1;
		PauseContainer.IsPaused = false;
		Application.LoadLevel(name);
	}
	#endregion

	#region Flying icons
	// Moves a copy of the icon (or the object itself) between two viewport points in real time.
	IEnumerator Fly(GameObject icon, bool copy, Vector3 from, Vector3 to, float time)
	{
		GameObject moving = copy ? (GameObject)Instantiate(icon) : icon;
		moving.SetActiveRecursively(true);
		float z = moving.transform.position.z;
		float start = Time.realtimeSinceStartup;
		float t = 0;
		while (t < 1)
		{
			// A time of zero or less jumps straight to the end point; Clamp01 makes the last step
			// land exactly on to before the loop ends.
			t = time > 0 ? Mathf.Clamp01((Time.realtimeSinceStartup - start) / time) : 1;
			Vector3 p = Camera.main.ViewportToWorldPoint(Vector3.Lerp(from, to, t));
			// The viewport points have z 0, so the world point's depth is replaced by the icon's
			// own.
			p.z = z;
			moving.transform.position = p;
			yield return null;
		}
		if (copy)
			Destroy(moving);
	}

	Vector3 BackpackViewport
	{
		get { return Camera.main.WorldToViewportPoint(backpack.position); }
	}

	public IEnumerator HeartToLife(Vector3 viewportPos)
	{
		Vector3 to = Camera.main.WorldToViewportPoint(lifeIcons[0].transform.position);
		yield return StartCoroutine(Fly(heartIcon, true, viewportPos, to, iconFlightTime));
		FinnMovement finn = FinnMovement.Instance;
		// Health is capped at numberOfLives after the heart lands.
		finn.Health = Mathf.Min(finn.Health + 1, NumberOfLives);
		SetLives(finn.Health);
	}

	public IEnumerator BonusToBackpack(Vector3 viewportPos, ComboType type)
	{
		yield return StartCoroutine(Fly(bonusIcons[(int)type], true, viewportPos, BackpackViewport, iconFlightTime));
	}

	public IEnumerator JunkGroupToBackpack(Vector3 viewportPos, int diamonds, int fruits, int metal, int candy, int soulless)
	{
		// The order matches PickupType, so index i picks junkIcons[i]. Only kinds with a positive
		// count get an icon, and the flights run on without being waited for.
		int[] counts = new int[] { diamonds, fruits, metal, candy, soulless };
		for (int i = 0; i < counts.Length; i++)
		{
			if (counts[i] > 0)
				StartCoroutine(Fly(junkIcons[i], true, viewportPos, BackpackViewport, iconFlightTime));
		}
		yield return null;
	}

	public IEnumerator IconToMidscreen(Vector3 worldStart, GameObject icon, float time)
	{
		yield return StartCoroutine(Fly(icon, false, Camera.main.WorldToViewportPoint(worldStart), new Vector3(0.5f, 0.5f, 0), time));
	}

	public IEnumerator JunkToPosition(PickupType type)
	{
		Vector3 to = Camera.main.WorldToViewportPoint(totalTexts[(int)type].transform.position);
		yield return StartCoroutine(Fly(junkIcons[(int)type], true, new Vector3(0.5f, 0.5f, 0), to, iconFlightTime));
	}
	#endregion

	#region Count-up
	public void UpdateCountdown(int candy, int totalCandy, int diamonds, int totalDiamonds, int fruits, int totalFruits, int metal, int totalMetal, int soulless, int totalSoulless)
	{
		SetCount(PickupType.Candy, candy, totalCandy);
		SetCount(PickupType.Diamonds, diamonds, totalDiamonds);
		SetCount(PickupType.Fruit, fruits, totalFruits);
		SetCount(PickupType.Metal, metal, totalMetal);
		SetCount(PickupType.Soulless, soulless, totalSoulless);
		counting = true;
	}

	void SetCount(PickupType type, int thisLevel, int total)
	{
		// shown starts at the saved total and target adds this level's amount: with 4 fruit over
		// 20 saved, the text starts at 20 and counting finishes at 24.
		shown[(int)type] = total;
		target[(int)type] = total + thisLevel;
		levelTexts[(int)type].Text = thisLevel.ToString();
		UpdateCountup(type, total);
	}

	public void UpdateCountup(PickupType type, int total)
	{
		shown[(int)type] = total;
		totalTexts[(int)type].Text = total.ToString();
	}

	public void PlayPickupSound(PickupType type)
	{
		SoundPlayer.PlayAtPoint(pickupSounds[(int)type], transform.position);
	}
	#endregion
}
