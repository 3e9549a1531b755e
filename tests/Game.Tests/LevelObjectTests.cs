using UnityEngine;
using Xunit;

public class LevelObjectTests : Scene
{
	[Fact]
	public void TheEndlessLevelTriggerTeleportsWhatItNamesAndTheGroupsEnemies()
	{
		EnemyGroup group = null;
		Room(() =>
		{
			group = Enemies.Bouncers("Row", 300, 60, 2, 300);
			GameObject trigger = Build.Obj("Loop", null, 40, 20);
			Build.Box(trigger, 10, 40, true);
			Build.Add<EndlessLevelTrigger>(trigger, t =>
			{
				t.teleportDiff = new Vector2(-500, 0);
				t.thingsToTeleport.Add(Build.Obj("Scenery", null, 100, 0).transform);
				t.groupsToTeleport = new[] { group };
			});
		});
		OnFinn(0.2f, 0);
		Run(0.5f);
		Assert.Equal(-400, GameObject.Find("Scenery").transform.position.x, 0);
		Assert.Equal(-200, GameObject.Find("Bouncer0").transform.position.x, 0);
	}

	[Fact]
	public void ObjectsHideDeactivateAndRiseAsTheyAreSetTo()
	{
		Room(() =>
		{
			Build.Add<HideInScene>(Build.Obj("NotHere"), h => h.scenes = new[] { "Level_900" });
			Build.Add<DeactivateAfterSeconds>(Build.Obj("Hint"), d => d.duration = 1f);
			Build.Add<MoveUpwards>(Build.Obj("Bubble"), m => m.speed = 20);
		});
		GameObject notHere = GameObject.Find("NotHere");
		notHere.active = false;
		notHere.active = true;
		Assert.False(notHere.active);
		Assert.NotNull(GameObject.Find("Hint"));
		Run(1f);
		Assert.Null(GameObject.Find("Hint"));
		Assert.InRange(GameObject.Find("Bubble").transform.position.y, 25, 35);
	}

	[Fact]
	public void ATriggerForcesTheCameraAndThePauseButtonPausesTheGame()
	{
		Room(() =>
		{
			GameObject force = Build.Obj("Force", null, 40, 20);
			Build.Box(force, 10, 40, true);
			force.AddComponent<ForceCameraLeftTrigger>();
		});
		OnFinn(0.2f, 0);
		Run(0.5f);
		Assert.True(Camera.main.GetComponent<CamFollow>().forceRight);
		Assert.Null(GameObject.Find("PauseMenu"));
		Press("GUI", "PauseButton");
		Assert.True(PauseContainer.IsPaused);
		Assert.Equal(0f, Time.timeScale);
		Assert.NotNull(GameObject.Find("PauseMenu"));
		float x = FinnPosition.x;
		Run(0.5f);
		Assert.Equal(x, FinnPosition.x);
		Host.KeyDown(KeyCode.S);
		Run(0.1f);
		Assert.False(PauseContainer.IsPaused);
		Assert.Equal(1f, Time.timeScale);
		Assert.Null(GameObject.Find("PauseMenu"));
	}
}
