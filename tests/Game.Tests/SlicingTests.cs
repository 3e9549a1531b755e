/*
 * Tests slicing in a practice room built by Room. Each swipe is given as world points, turned into
 * main-camera viewport coordinates and run for a short time. The tests then check enemy state,
 * candy collected by Finn, achievement progress and the trail's emitting.
 */
using UnityEngine;
using Xunit;

public class SlicingTests : Scene
{
	/// <summary>
	/// Swipes in three steps between the two points' viewport positions, then runs 0.2 s so the
	/// results settle.
	/// </summary>
	static void SliceThrough(Vector3 from, Vector3 to)
	{
		Vector3 a = Camera.main.WorldToViewportPoint(from), b = Camera.main.WorldToViewportPoint(to);
		Swipe(a.x, a.y, b.x, b.y, 3);
		Run(0.2f);
	}

	[Fact]
	public void ASwipeThroughAnEnemySlicesItAndItsJunkGoesToFinn()
	{
		Room(() => Enemies.Bouncers("Row", 60, 60, 1, 0));
		BounceBehaviour bouncer = Find<BounceBehaviour>();
		Assert.Equal(EnemyState.Bouncy, bouncer.State);
		// The line from (40, 70) to (80, 50) crosses the bouncer placed at (60, 60).
		SliceThrough(new Vector3(40, 70, 0), new Vector3(80, 50, 0));
		Assert.Equal(EnemyState.Dead, bouncer.State);
		Assert.False(bouncer.normal.active);
		Assert.True(bouncer.sliced.active);
		Assert.Equal(1, Finn.CollectedCandy);
	}

	[Fact]
	public void AShieldStopsTheBlade()
	{
		Room(() =>
		{
			Enemies.Bouncers("Row", 60, 60, 1, 0);
			// A 30 by 30 box on the Shielded layer at z -5 covers the bouncer, and the same swipe
			// must leave it Bouncy.
			GameObject shield = Build.Obj("Shield", null, 60, 60, -5);
			shield.layer = Level.Layer("Shielded");
			Build.Box(shield, 30, 30, true);
		});
		SliceThrough(new Vector3(40, 70, 0), new Vector3(80, 50, 0));
		Assert.Equal(EnemyState.Bouncy, Find<BounceBehaviour>().State);
	}

	/// <summary>
	/// Three bouncers give 3 candy plus a bonus of 3, which is 6. Six give 6 plus 12, which is 18.
	/// Only the row of six reports Spree3x at 100; otherwise progress stays -1.
	/// </summary>
	[Theory]
	[InlineData(3, 3 + 3)]
	[InlineData(6, 6 + 2 * 6)]
	public void CombosGiveBonusJunkAndASpreeOfSixIsAnAchievement(int count, int candy)
	{
		Room(() => { Menus.GameCenter(); Enemies.Bouncers("Row", 60, 60, count, 0); });
		// For a count of 3 the swipe runs along y 60 from x 45 to x 120; for 6 it runs to x 180.
		SliceThrough(new Vector3(45, 60, 0), new Vector3(60 + 20 * count, 60, 0));
		Run(0.5f);
		Assert.Equal(candy, Finn.CollectedCandy);
		string spree = GameCenterHandler.Instance.GetAchievementId((int)GC_AchievementTypes.Spree3x);
		Assert.Equal(count == 6 ? 100 : -1, Host.AchievementProgress(spree));
	}

	[Fact]
	public void TheTrailFollowsTheFingerWhileItSlices()
	{
		Room();
		Host.TouchBegin(0, Host.Screen(0.2f, 0.8f));
		Host.TouchMove(0, Host.Screen(0.3f, 0.8f));
		Run(0.1f);
		GameObject trail = GameObject.Find("Trail");
		Vector3 finger = Camera.main.ViewportToWorldPoint(new Vector3(0.3f, 0.8f, 0));
		// The trail's x must match the finger's world x to one decimal place.
		Assert.Equal(finger.x, trail.transform.position.x, 1);
		Assert.True(trail.GetComponent<NewTrail>().emit);
		Host.TouchEnd(0, Host.Screen(0.3f, 0.8f));
		Run(0.1f);
		Assert.False(trail.GetComponent<NewTrail>().emit);
		// A trail moved along with the level is the one the next slice draws.
		SliceHandling.Instance.MoveStoredPoints(new Vector2(10, 0));
		Host.TouchBegin(0, Host.Screen(0.3f, 0.8f));
		Run(0.1f);
		Assert.True(GameObject.Find("Trail").GetComponent<NewTrail>().emit);
		Host.TouchEnd(0, Host.Screen(0.3f, 0.8f));
		Run(0.1f);
	}
}
