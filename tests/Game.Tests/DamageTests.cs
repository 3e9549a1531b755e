/*
 * Checks how Finn loses and regains health: through a Hurter hazard, a fired projectile, falling
 * out of the level, and the game-over path. Some tests build a HeartPickup and its
 * HeartRestorerTrigger inside Room. Each test expects 3 lives at the start, so one hit leaves 2.
 */
using UnityEngine;
using Xunit;

public class DamageTests : Scene
{
	/// <summary>
	/// One rightward swipe on Finn plus a tenth of a second, used as a single step of running
	/// right.
	/// </summary>
	static void RunRight()
	{
		OnFinn(0.2f, 0);
		Run(0.1f);
	}

	[Fact]
	public void SpikesHurtKnockFinnBackAndLeaveHimInvincibleForAWhile()
	{
		Room(() => Hazard<Hurter>(40));
		RunRight();
		Run(0.5f);
		Assert.Equal(2, Finn.Health);
		// The third life icon is gone from the in-game GUI after the hit.
		Assert.False(GameObject.Find("GUI/GUI_Ingame/Life3") != null);
		Assert.True(FinnPosition.x < 30);
		Assert.True(Finn.invulnerable);
		// Standing on the hazard again while invulnerable leaves health at 2.
		Finn.charControllerRef.transform.position = new Vector3(40, 10, 0);
		Run(0.3f);
		Assert.Equal(2, Finn.Health);
		// Moved far from the hazard, so only the invulnerability running out can clear the flag.
		Finn.charControllerRef.transform.position = new Vector3(-100, 10, 0);
		Run(2f);
		Assert.False(Finn.invulnerable);
	}

	[Fact]
	public void AShotHurtsFinn()
	{
		Room();
		ShotsHandler.Instance.FireProjectile(new Vector3(100, 10, 0), FinnPosition);
		Run(1.5f);
		Assert.Equal(2, Finn.Health);
		// The shot is removed from activeProjectiles once it has hit.
		Assert.Empty(ShotsHandler.Instance.activeProjectiles);
	}

	[Fact]
	public void AHeartGivesALifeBackAndItsRestorerPutsItBack()
	{
		Room(() =>
		{
			// The hazard at x -40, to Finn's left, costs a life during the two left swipes, before
			// the heart is reached.
			Hazard<Hurter>(-40);
			GameObject heart = Build.Obj("Heart", null, 80, 10);
			Build.Add<SphereCollider>(heart, s => { s.radius = 8; s.isTrigger = true; });
			Build.Obj("HeartSprite", heart.transform);
			HeartPickup pickup = heart.AddComponent<HeartPickup>();
			GameObject restorer = Build.Obj("Restorer", null, 200, 10);
			Build.Box(restorer, 10, 40, true);
			// The restorer at x 200 is given the pickup, so that walking through it brings the
			// heart back.
			Build.Add<HeartRestorerTrigger>(restorer, r => r.heart = pickup);
		});
		OnFinn(-0.2f, 0);
		Run(0.1f);
		OnFinn(-0.2f, 0);
		Run(1f);
		Assert.Equal(2, Finn.Health);
		// Placed at x 60, right of the hazard and short of the heart at 80.
		Finn.charControllerRef.transform.position = new Vector3(60, 10, 0);
		RunRight();
		RunRight();
		Run(1f);
		Assert.Equal(3, Finn.Health);
		// The taken heart's collider is off. After Finn passes the restorer it is on again, and
		// the sprite still exists.
		Assert.False(GameObject.Find("Heart").collider.enabled);
		Run(2f);
		Assert.True(GameObject.Find("Heart").collider.enabled);
		Assert.NotNull(GameObject.Find("HeartSprite"));
	}

	[Fact]
	public void FallingOutCostsALifeAndFinnComesBackAtTheSpawn()
	{
		Start("Level_001");
		Run(0.5f);
		// From x 650, y 40 Finn falls out of Level_001. He must have lost one life and be back
		// left of x 100, above y -10.
		Finn.charControllerRef.transform.position = new Vector3(650, 40, 0);
		Run(2f);
		Assert.Equal(2, Finn.Health);
		Assert.True(FinnPosition.x < 100 && FinnPosition.y > -10);
	}

	[Fact]
	public void TheLastLifeEndsTheGameAndTheLevelStartsAgain()
	{
		Room(() => Hazard<Hurter>(40));
		// With one life left, a single hit from the hazard ends the game and removes input.
		Finn.Health = 1;
		RunRight();
		Run(0.3f);
		Assert.False(Finn.HasInput);
		Assert.True(GameObject.Find("GameOver") != null);
		Run(2f);
		// After the restart Finn has full health and stands at x 0.
		Assert.Equal(3, Finn.Health);
		Assert.Equal(0, FinnPosition.x, 0);
	}
}
