using UnityEngine;
using Xunit;

public class BossTests : Scene
{
	static void SwipeAcross(Vector3 world)
	{
		Vector3 v = Camera.main.WorldToViewportPoint(world);
		Swipe(v.x - 0.08f, v.y + 0.02f, v.x + 0.08f, v.y - 0.02f);
		Run(0.1f);
	}

	// Starts a fight with Finn made invulnerable by the game's debug key, so that he stands through the attacks.
	static void StartFight(string scene)
	{
		Start(scene);
		Host.KeyDown(KeyCode.I);
		Host.KeyUp(KeyCode.I);
		Run(0.5f);
		Assert.True(FinnMovement.Instance.invulnerable);
	}

	// Plays on for a while, clicking through the dialogs that come up.
	static void Play(float seconds)
	{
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
		SwipeAcross(amp.transform.position);
		Play(8f);
		Assert.Equal("Verse", ash.currentStage.name);
		Assert.True(GameObject.Find("Wind") != null);
		SwipeAcross(amp.transform.position);
		Play(3f);
		Assert.Equal("Chorus", ash.currentStage.name);
		SwipeAcross(amp.transform.position);
		Play(30f);
		Assert.Equal(1, SettingsContainer.GetGuestRescuedState(42));
		Assert.Equal("MapMenu", Application.loadedLevelName);
	}

	[Fact]
	public void TheHydraRegrowsTwoHeadsForOneAndFallsWhenAllHaveGrown()
	{
		StartFight("Boss_05");
		HydraGroup hydra = Find<HydraGroup>();
		Assert.Equal(2, hydra.heads.Count);
		SwipeAcross(hydra.heads[0].neck.bounds.center);
		Assert.Equal(3, hydra.heads.Count);
		Play(2.5f);
		Assert.NotEmpty(ShotsHandler.Instance.activeLasers);
		SwipeAcross(hydra.heads[1].neck.bounds.center);
		Assert.Equal(4, hydra.heads.Count);
		Play(6f);
		Assert.Equal(EnemyState.Dead, hydra.State);
		Assert.True(hydra.transform.position.y < 40);
	}
}
