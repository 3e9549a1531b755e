/*
 * Checks scripted objects in Level_018 and Level_000. They are a corridor whose look-ahead forces
 * the camera right and moves the bats and the tree on, the first level's fading hint, its rising
 * balloon and its pause menu, and a pause button that stops time until the S key resumes.
 */
using UnityEngine;
using Xunit;

public class LevelObjectTests : Scene
{
	[Fact]
	public void TheCorridorLooksAheadAndMovesTheBatsAndTheTreeOnAsFinnPasses()
	{
		Start("Level_018");
		Run(0.5f);
		Invulnerable();
		float tree = GameObject.Find("Tree").transform.position.x;
		CamFollow cam = Camera.main.GetComponent<CamFollow>();
		OnFinn(0.2f, 0);
		Run(1f);
		float bat = GameObject.Find("Bat0").transform.position.x;
		// With the bats sliced, the camera is free until Finn walks through the look-ahead past them.
		foreach (StaticAttackBehaviour b in Object.FindObjectsOfType(typeof(StaticAttackBehaviour)))
			SliceAt(b.transform.position);
		Assert.False(cam.forceRight);
		// 3.5 later Finn has walked into the look-ahead, and the camera is forced right again.
		Run(3.5f);
		Assert.True(cam.forceRight);
		Run(4f);
		// After 4 more the tree has moved on exactly 400, to the nearest whole unit, and Bat0 more
		// than 300.
		Assert.Equal(tree + 400, GameObject.Find("Tree").transform.position.x, 0);
		Assert.True(GameObject.Find("Bat0").transform.position.x > bat + 300);
	}

	[Fact]
	public void TheFirstLevelsHintFadesItsBalloonRisesAndItsPauseMenuHidesTheWayToTheMap()
	{
		Start("Level_000");
		Run(0.5f);
		float balloon = GameObject.Find("Balloon").transform.position.y;
		Assert.NotNull(GameObject.Find("SwipeHint"));
		Run(5f);
		Assert.Null(GameObject.Find("SwipeHint"));
		// The balloon rose between 70 and 80 in 5.
		Assert.InRange(GameObject.Find("Balloon").transform.position.y - balloon, 70, 80);
		Press("GUI", "PauseButton");
		Assert.NotNull(GameObject.Find("MapButton"));
		// The first press opens the menu with a MapButton; the next two close it and open it
		// again, and then no MapButton is found.
		Press("GUI", "PauseButton");
		Press("GUI", "PauseButton");
		Assert.Null(GameObject.Find("MapButton"));
	}

	[Fact]
	public void ThePauseButtonPausesTheGame()
	{
		Start("Level_018");
		Run(0.5f);
		OnFinn(0.2f, 0);
		Assert.Null(GameObject.Find("PauseMenu"));
		Press("GUI", "PauseButton");
		Assert.True(PauseContainer.IsPaused);
		Assert.Equal(0f, Time.timeScale);
		Assert.NotNull(GameObject.Find("PauseMenu"));
		float x = FinnPosition.x;
		Run(0.5f);
		// With time scale 0, Finn stays exactly where he was through 0.5 of Run.
		Assert.Equal(x, FinnPosition.x);
		Host.KeyDown(KeyCode.S);
		Run(0.1f);
		Assert.False(PauseContainer.IsPaused);
		Assert.Equal(1f, Time.timeScale);
		Assert.Null(GameObject.Find("PauseMenu"));
	}
}
