/*
 * Plays each boss fight from start to finish through Scene's input helpers and checks the boss's
 * stages, the guest it rescues and the return to the map menu. StartFight and Ambushed set a fight
 * going. Play advances time in half-second steps and clicks through any dialog, so the fight does
 * not stall waiting for input. Slices and swipes are aimed in viewport coordinates from
 * Camera.main, and positions are read from the live objects each round because everything keeps
 * moving.
 */
using UnityEngine;
using Xunit;

public class BossTests : Scene
{

	// Starts a fight with Finn made invulnerable by the game's debug key, so that he stands through the attacks.
	static void StartFight(string scene, System.Action more = null)
	{
		// A null setup becomes an empty action, so Start is always given one.
		Start(scene, more ?? (() => { }));
		Invulnerable();
		// Frames are run before Finn's invulnerable flag is checked.
		Run(0.4f);
		Assert.True(FinnMovement.Instance.invulnerable);
	}

	// Plays on for a while, clicking through the dialogs that come up.
	static void Play(float seconds)
	{
		// Time is rounded up to whole half-seconds: Play(0.2f) runs one 0.5 s step, and Play(1.5f)
		// runs three.
		for (float t = 0; t < seconds; t += 0.5f)
		{
			Run(0.5f);
			if (DialogHandler.IsVisible)
				Host.Press(GameObject.Find("DialogHandler"), "DialogPanelClicked");
		}
	}

	[Fact]
	public void AshIsBeatenByHittingHisAmplifierStageByStage()
	{
		StartFight("Boss_01");
		Ash ash = Find<Ash>();
		Amplifier amp = Find<Amplifier>();
		// Each hit on the amplifier moves Ash on a stage: the first hit leads to Verse, which also
		// brings his wind, and the second leads to Chorus.
		SliceAt(amp.transform.position);
		Play(8f);
		Assert.Equal("Verse", ash.currentStage.name);
		Assert.True(GameObject.Find("Wind") != null);
		SliceAt(amp.transform.position);
		Play(3f);
		Assert.Equal("Chorus", ash.currentStage.name);
		SliceAt(amp.transform.position);
		// Ash stops attacking when he falls.
		Play(4f);
		// After the third hit, no projectile is left flying.
		Assert.Empty(ShotsHandler.Instance.activeProjectiles);
		Play(26f);
		Assert.Equal(1, SettingsContainer.GetGuestRescuedState(42));
		Assert.Equal("MapMenu", Application.loadedLevelName);
	}

	[Fact]
	public void AWindButtonSlicedFromAboveItsZoneStopsAshUntilFinnDropsBelowIt()
	{
		StartFight("Boss_01");
		Ash ash = Find<Ash>();
		SliceAt(Find<Amplifier>().transform.position);
		Play(4f);
		// Finn glides up on Ash's wind, above the button's zone.
		TapFinn();
		OnFinn(0, 0.2f);
		Run(0.2f);
		OnFinn(0, 0.2f);
		Run(0.3f);
		TapFinn();
		// Slicing the wind button removes the wind and holds Ash still.
		SliceAt(GameObject.Find("WindButton").transform.position);
		Assert.Null(GameObject.Find("ButtonWind"));
		Vector3 frozen = ash.transform.localPosition;
		Run(0.5f);
		Assert.Equal(frozen, ash.transform.localPosition);
		// Waits up to 10 s, in 0.1 s steps, for the wind to come back; after that Ash moves and
		// shoots again.
		for (int i = 0; i < 100 && GameObject.Find("ButtonWind") == null; i++)
			Run(0.1f);
		Assert.NotNull(GameObject.Find("ButtonWind"));
		Run(3.5f);
		Assert.NotEqual(frozen, ash.transform.localPosition);
		Assert.NotEmpty(ShotsHandler.Instance.activeProjectiles);
	}

	[Fact]
	public void AWindButtonSlicedWhileAshTakesAHitLeavesTheFightGoingOn()
	{
		StartFight("Boss_01");
		Ash ash = Find<Ash>();
		Amplifier amp = Find<Amplifier>();
		SliceAt(amp.transform.position);
		Play(8f);
		SliceAt(amp.transform.position);
		// The button is sliced in the same frame as the amplifier hit, and the stage still moves
		// on to Chorus.
		SliceAt(GameObject.Find("WindButton").transform.position);
		Play(3f);
		Assert.Equal("Chorus", ash.currentStage.name);
	}

	[Fact]
	public void TheIceKingLosesHisDrumsToPenguinsAndSlicesThenFliesOffAndFreesThePrincess()
	{
		StartFight("Boss_02");
		Play(2f);
		IceKingSettings settings = IceKingSettings.Instance;
		IceKing king = Find<IceKing>();
		for (int stage = 0; stage < 5; stage++)
		{
			// Each stage gets up to 40 half-second rounds to drop the king's barrier, and a swipe
			// is made only while a penguin is alive and bouncing.
			for (int tries = 0; tries < 40 && king.barrier.active; tries++)
			{
				BounceBehaviour penguin = Find<BounceBehaviour>();
				if (penguin != null && penguin.Alive && penguin.State == EnemyState.Bouncy)
				{
					Vector3 from = Camera.main.WorldToViewportPoint(penguin.transform.position);
					Vector3 to = Camera.main.WorldToViewportPoint(king.transform.position);
					// The swipe runs across the penguin along the line to the king, from 20% of
					// that gap behind it to 20% ahead: with the penguin at x 0.5 and the king at
					// 0.7, it runs from 0.46 to 0.54.
					Swipe(from.x - (to.x - from.x) * 0.2f, from.y - (to.y - from.y) * 0.2f, from.x + (to.x - from.x) * 0.2f, from.y + (to.y - from.y) * 0.2f, 3);
				}
				Play(0.5f);
			}
			Assert.False(king.barrier.active);
			// Four drums and then the cow bell make five stages, and each is sliced twice once the
			// barrier is down.
			IceKingDrum drum = stage < 4 ? settings.drums[stage] : settings.cowBell.GetComponent<IceKingDrum>();
			SliceAt(drum.transform.position);
			SliceAt(drum.transform.position);
			Play(1.5f);
		}
		Play(6f);
		Assert.Equal(1, SettingsContainer.GetGuestRescuedState(44));
		// She comes to rest on the floor, in view.
		FrozenGuest princess = settings.princessBubblegum;
		Play(3f);
		Assert.InRange(Camera.main.WorldToViewportPoint(princess.transform.position).y, 0f, 1f);
		for (int i = 0; i < 3; i++)
			SliceAt(princess.transform.position, 0.1f);
		Play(20f);
		Assert.Equal("MapMenu", Application.loadedLevelName);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void TheWitchLosesHerNoseSegmentBySegmentToSlices(bool music)
	{
		// The test runs once with the Witch's music player and once with it set to null before the
		// fight starts.
		StartFight("Boss_04", () => { if (!music) Find<Witch>().musicPlayer = null; });
		Witch witch = Find<Witch>();
		Vector3 finn = Camera.main.WorldToViewportPoint(FinnMovement.Instance.charControllerRef.transform.position);
		Swipe(finn.x, finn.y, finn.x + 0.25f, finn.y);
		bool leavesCharged = false;
		// Waits up to 10 s for Direction to stop being positive, noting on the way whether any
		// active leaf was hurting.
		for (int i = 0; i < 20 && witch.Direction > 0; i++)
		{
			Play(0.5f);
			leavesCharged |= LeavesHandler.Instance.ActiveList.Exists(l => l.hurting);
		}
		Assert.True(leavesCharged);
		Assert.Equal(-1f, witch.Direction);
		// Up to 60 rounds: the current nose segment is sliced twice whenever its collider is on,
		// until the Witch enters her leave-or-die or do-nothing state.
		for (int round = 0; round < 60 && !(witch.CurrentState is StateLeaveOrDie) && !(witch.CurrentState is StateDoNothing); round++)
		{
			NoseSegment segment = witch.nose[witch.CurrentNoseIndex];
			if (segment.collider.enabled)
			{
				SliceAt(segment.collider.bounds.center);
				SliceAt(segment.collider.bounds.center);
			}
			Play(0.5f);
		}
		Assert.Equal(1, SettingsContainer.GetGuestRescuedState(41));
		Play(20f);
		Assert.Equal("MapMenu", Application.loadedLevelName);
	}

	// Finn walks into the Lemongrabs' ambush, then jumps over the wall into the skydive that starts the fight.
	static FinnMovement Ambushed()
	{
		Start("Boss_03");
		Run(0.4f);
		FinnMovement finn = FinnMovement.Instance;
		Vector3 at = Camera.main.WorldToViewportPoint(finn.charControllerRef.transform.position);
		Swipe(at.x, at.y, at.x + 0.25f, at.y);
		// Up to 20 s for the skydive to start: whenever Finn is on the ground and takes input, he
		// is made to jump with a short up-right swipe, then sent on with a rightward swipe.
		for (int i = 0; i < 40 && !finn.IsSkydiving; i++)
		{
			Play(0.5f);
			at = Camera.main.WorldToViewportPoint(finn.charControllerRef.transform.position);
			if (finn.HasInput && finn.IsOnGround)
			{
				Swipe(at.x, at.y, at.x + 0.02f, at.y + 0.25f);
				at = Camera.main.WorldToViewportPoint(finn.charControllerRef.transform.position);
				Swipe(at.x, at.y, at.x + 0.25f, at.y);
			}
		}
		// The ambush's dialogs were played through.
		Assert.True(DialogContainer.skipDialog);
		Assert.True(finn.IsSkydiving);
		Assert.True(Find<LoopingParallax>().enabled);
		return finn;
	}

	[Fact]
	public void MissedLemonsGoBackToThePool()
	{
		Ambushed();
		Invulnerable();
		bool missed = false, up = false;
		System.Collections.Generic.List<Lemon> seen = new System.Collections.Generic.List<Lemon>();
		// Up to 60 s of play, ending early once guest 43 is saved.
		for (int i = 0; i < 120 && SettingsContainer.GetGuestRescuedState(43) == 0; i++)
		{
			Play(0.5f);
			// Finn moves off as each throw comes, the other way from the last time.
			if (LemonHandler.Instance.ActiveList.Exists(l => !seen.Contains(l)))
			{
				up = !up;
				OnFinn(0, up ? 0.2f : -0.2f);
			}
			seen = new System.Collections.Generic.List<Lemon>(LemonHandler.Instance.ActiveList);
			// A lemon below the view counts as missed, but no lemon may be more than half a view
			// below it, so missed lemons must leave the active list before they get that far.
			missed |= LemonHandler.Instance.ActiveList.Exists(l => Camera.main.WorldToViewportPoint(l.transform.position).y < 0);
			Assert.DoesNotContain(LemonHandler.Instance.ActiveList, l => Camera.main.WorldToViewportPoint(l.transform.position).y < -0.5f);
		}
		Assert.True(missed);
	}

	[Fact]
	public void TheLemongrabsThrowLemonsSwingSoundWavesAndHurtEachOtherUntilGuest43IsSaved()
	{
		Ambushed();
		bool lemons = false, waves = false;
		for (int i = 0; i < 240 && SettingsContainer.GetGuestRescuedState(43) == 0; i++)
		{
			float finnY = Viewport(Finn.transform.position).y;
			foreach (Lemon lemon in LemonHandler.Instance.ActiveList.ToArray())
			{
				Vector3 v = Camera.main.WorldToViewportPoint(lemon.transform.position);
				// Only lemons in view (below 0.97) and more than 0.15 of the view's height from
				// Finn are sliced, 8 units below where they are, which leaves the lemons near him
				// alone.
				if (v.y < 0.97f && Mathf.Abs(v.y - finnY) > 0.15f)
					SliceAt(lemon.transform.position + Vector3.down * 8, 0.1f);
			}
			lemons |= LemonHandler.Instance.ActiveList.Count > 0;
			waves |= GameObject.Find("LemongrabSoundWave") != null || GameObject.Find("Lemongrab2SoundWave") != null;
			// Finn keeps moving up and down within the view, so that the sound waves aimed at him miss.
			OnFinn(0, finnY > 0.7f || ((i / 3) % 2 == 0 && finnY > 0.2f) ? -0.2f : 0.2f);
			Play(0.5f);
		}
		Assert.True(lemons);
		Assert.True(waves);
		Assert.Equal(1, SettingsContainer.GetGuestRescuedState(43));
		Play(20f);
		Assert.Equal("MapMenu", Application.loadedLevelName);
	}
}
