/*
 * Builds small rooms with the Enemies and Level helpers and checks each enemy type through its
 * State, its position, Finn's health, the ShotsHandler lists and saved counters. Tests that keep
 * enemies near Finn for long call Invulnerable first. Most kills are done with SliceAt at the
 * enemy's position. Two tests continue past a level restart and check that the enemy comes back
 * whole.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests : Scene
{

	[Fact]
	public void AGroupWakesAfterItsDelayCountsItsDeadAndRegroupsWhenLeft()
	{
		EnemyGroup group = null;
		// The bat group waits 0.5 before starting. The lump clouds are built at x -300, on the
		// other side of the room, as a second group.
		Room(() => { group = Enemies.StaticGroup("Bats", 300, 40); group.startDelay = 0.5f; Enemies.LumpClouds("Clouds", -300, 60, 2, -300); });
		Invulnerable();
		StaticAttackBehaviour bat = (StaticAttackBehaviour)group.enemies[0];
		// Finn is put at x 240, 60 short of the bats. The first check after 0.3 falls before the
		// 0.5 delay, and the second after 0.8 in all falls past it.
		Finn.charControllerRef.transform.position = new Vector3(240, 10, 0);
		Run(0.3f);
		Assert.Equal(EnemyState.NotActive, bat.State);
		Run(0.5f);
		Assert.NotEqual(EnemyState.NotActive, bat.State);
		SliceAt(bat.transform.position);
		Assert.Equal(EnemyState.Dead, bat.State);
		// After one bat dies, the group counts one still alive.
		Assert.Equal(1, group.EnemiesAlive);
		// The lump clouds' group cares about Finn leaving it.
		Finn.charControllerRef.transform.position = new Vector3(-300, 10, 0);
		Run(0.5f);
		Assert.NotNull(GameObject.Find("Cloud0"));
		// At x -600 Finn has left the cloud group, so Cloud0 is gone and the group is no longer
		// activated.
		Finn.charControllerRef.transform.position = new Vector3(-600, 10, 0);
		Run(0.5f);
		Assert.Null(GameObject.Find("Cloud0"));
		Assert.False(GameObject.Find("Clouds").GetComponent<EnemyGroup>().GroupIsActivated);
	}

	[Fact]
	public void StaticAttackersChargeAndAttackFinn()
	{
		EnemyGroup group = null;
		Room(() => group = Enemies.StaticGroup("Bats", 100, 40));
		StaticAttackBehaviour bat = (StaticAttackBehaviour)group.enemies[0];
		Vector3 start = bat.transform.position;
		// Finn is 40 left of the group. After 3 the bat is in its hard attack, more than 20 from
		// where it started, and has hurt Finn.
		Finn.charControllerRef.transform.position = new Vector3(60, 10, 0);
		Run(3f);
		Assert.Equal(EnemyState.StaticAttackingHard, bat.State);
		Assert.True(Vector3.Distance(start, bat.transform.position) > 20);
		Assert.True(Finn.Health < 3);
	}

	[Fact]
	public void AnAvoiderBuzzesShiesFromTheFingerAndCountsWhenSliced()
	{
		AvoidBehaviour avoider = null;
		Room(() => { avoider = Enemies.Avoider(60, 80, 0); });
		Run(0.5f);
		Assert.Equal(EnemyState.Active, avoider.State);
		Vector3 start = avoider.transform.position;
		// After another 0.5 it has moved from where it stood when it became active.
		Run(0.5f);
		Assert.NotEqual(start, avoider.transform.position);
		SliceAt(avoider.transform.position);
		Assert.Equal(EnemyState.Dead, avoider.State);
		// Slicing the avoider adds 1 to the saved AvoidersDestroyed count.
		Assert.Equal(1, Saved(PersistantData.Save.AvoidersDestroyed));
	}

	[Fact]
	public void AnAvoiderLeftAloneWaitsItsTimeThenEscapes()
	{
		AvoidBehaviour avoider = null;
		Room(() => { avoider = Enemies.Avoider(60, 80, 0); avoider.data.waitToStart = 1; });
		// Before any Run the avoider is still at its spawn x.
		Assert.Equal(60f, avoider.transform.position.x);
		Run(7f);
		// With waitToStart 1 and 7 of running without a slice, its normal object has been turned
		// off.
		Assert.False(avoider.normal.active);
	}

	[Fact]
	public void ABouncerIsKnockedAwayByASliceAndDiesOnItsNextBounce()
	{
		BounceBehaviour bouncer = null;
		Room(() =>
		{
			// It starts moving left and up at (-30, 60).
			bouncer = Enemies.One<BounceBehaviour>("Bouncer", 80, 40, 0, b => b.specializedDataHolder.startVelocity = new Vector3(-30, 60, 0));
		});
		Invulnerable();
		Run(0.3f);
		Assert.Equal(EnemyState.Bouncy, bouncer.State);
		// The slice knocks it away but leaves it Bouncy; it reaches Dead only within the next 3.
		SliceAt(bouncer.transform.position);
		Assert.Equal(EnemyState.Bouncy, bouncer.State);
		Run(3f);
		Assert.Equal(EnemyState.Dead, bouncer.State);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void ATumbleweedRollsIntoFinnAndIsKnockedBySlicesIfItCanBe(bool knockable)
	{
		Tumbleweed weed = null;
		// The theory runs once with knocking allowed and once without.
		Room(() => { weed = Enemies.Tumbleweed(200, 20, 0); weed.data.canBeKnocked = knockable; });
		Run(1.5f);
		float x = weed.transform.position.x;
		SliceAt(weed.transform.position, 0.1f);
		Run(0.2f);
		// A knockable weed is pushed right, away from Finn, and never reaches him. An unknockable
		// one keeps rolling and hurts him.
		Assert.Equal(knockable, weed.transform.position.x > x);
		Run(2f);
		Assert.Equal(!knockable, Finn.Health < 3);
	}

	[Fact]
	public void ATumbleweedRollingOnTheFloorTurnsBackAtAWall()
	{
		Tumbleweed weed = null;
		// minBounce is 0 and a wall at x 120 stands between the weed and Finn. The weed must be
		// back past x 150 after 3.
		Room(() => { weed = Enemies.Tumbleweed(200, 20, 0); weed.data.minBounce = 0; Level.Block("Wall", 120, 40, 20, 80); });
		Run(3f);
		Assert.True(weed.transform.position.x > 150);
	}

	[Fact]
	public void ATumbleweedFallsAlikeAtAnyFrameRate()
	{
		// fallen[0] is measured at 30 steps per second and fallen[1] at 60.
		float[] fallen = new float[2];
		for (int rate = 0; rate < 2; rate++)
		{
			Tumbleweed weed = null;
			Room(() => weed = Enemies.Tumbleweed(200, 200, 1000));
			float y = weed.transform.position.y;
			// 15 steps of 1/30 and 30 steps of 1/60 both cover 0.5 of time.
			for (int i = 0; i < 15 * (rate + 1); i++)
				Host.Step(1f / (30 * (rate + 1)));
			fallen[rate] = y - weed.transform.position.y;
		}
		Assert.True(fallen[0] > 10);
		// The two falls must agree within 3, and the first must exceed 10 so that the weed has
		// really fallen.
		Assert.InRange(fallen[1], fallen[0] - 3, fallen[0] + 3);
	}

	[Fact]
	public void TheBombKnightThrowsBombsThatBurnAndASlicedBombKillsHim()
	{
		BombKnight knight = null;
		Room(() => knight = Enemies.BombKnight(150, 15, 0));
		Invulnerable();
		Run(1f);
		// After 1 the knight's bomb is lit; after 2 more, at least one of its fires has hit the
		// ground.
		Assert.True(knight.myBomb.lit);
		Run(2f);
		Assert.Contains(knight.myBomb.fires, f => f.hasHitGround);
		// Takes up to 40 steps of 0.05, 2 in all, and stops as soon as the knight is dead. A lit
		// bomb is sliced only once it is left of x 130, 20 past the knight at 150 on Finn's side.
		for (int i = 0; i < 40 && knight.State != EnemyState.Dead; i++)
		{
			Bomb bomb = knight.myBomb;
			if (bomb.lit && bomb.transform.position.x < 130)
				SliceAt(bomb.transform.position);
			Run(0.05f);
		}
		Assert.Equal(EnemyState.Dead, knight.State);
	}

	[Fact]
	public void ASlicedBombKnightThrowsNoMoreBombs()
	{
		BombKnight knight = null;
		Room(() => knight = Enemies.BombKnight(150, 15, 0));
		Invulnerable();
		Run(1f);
		// Slicing the knight himself kills him at once. After 4 more, his bomb's normal object is
		// off.
		SliceAt(knight.transform.position);
		Assert.Equal(EnemyState.Dead, knight.State);
		Run(4f);
		Assert.False(knight.myBomb.normal.active);
	}

	[Fact]
	public void ARobotPogoHopsAndShootsAndFallsAndExplodesWhenItsLegIsCut()
	{
		RobotPogo pogo = null;
		Room(() => pogo = Enemies.RobotPogo(120, 40, 0));
		Invulnerable();
		bool shot = false, hopped = false;
		// Forty steps of 0.1. shot and hopped stay true once any step saw a projectile in flight
		// or an upward velocity.
		for (int i = 0; i < 40; i++)
		{
			Run(0.1f);
			shot |= ShotsHandler.Instance.activeProjectiles.Count > 0;
			hopped |= pogo.rigidbody.velocity.y > 0;
		}
		Assert.True(shot);
		Assert.True(hopped);
		// Cutting the leg unparents it from the robot at once.
		SliceAt(pogo.leg.position);
		Assert.Null(pogo.leg.parent);
		Run(3f);
		// After 3 the robot has exploded: its normal object is off and its collider is disabled.
		Assert.False(pogo.normal.active);
		Assert.False(pogo.collider.enabled);
	}

	[Fact]
	public void ARobotPogoHitByAFallingLogComesBackWholeWhenTheLevelRestarts()
	{
		RobotPogo pogo = null;
		Room(() =>
		{
			Pit(-150);
			Level.Block("Ledge", 140, 75, 80, 10);
			Enemies.Log(100, 110);
			pogo = Enemies.RobotPogo(140, 105, 300);
		}, 280, 640);
		// Slicing the log at x 100, y 110 lets it fall toward the robot on the ledge at x 140.
		SliceAt(new Vector3(100, 110, 0));
		Run(1f);
		// Finn runs off the edge on the left, and the level restarts.
		OnFinn(-0.2f, 0);
		Run(0.2f);
		OnFinn(-0.2f, 0);
		Run(2f);
		// Back at the start, he walks right until the robot wakes and hops.
		OnFinn(0.2f, 0);
		bool hopped = false;
		// Fifty steps of 0.1. A single upward velocity is enough, and the leg must be parented
		// again.
		for (int i = 0; i < 50; i++)
		{
			Run(0.1f);
			hopped |= pogo.rigidbody.velocity.y > 0;
		}
		Assert.True(hopped);
		Assert.NotNull(pogo.leg.parent);
	}
}

public class MoreEnemyTests : Scene
{

	[Fact]
	public void ASlicedGhostWakesRisesAndDivesAtFinn()
	{
		SleepingBehaviour ghost = null;
		Room(() => ghost = Enemies.Ghost(80, 60));
		Vector3 start = ghost.transform.position;
		// A slice at the sleeping ghost's spot wakes it. It is higher after 0.5, and within 4.5
		// more it has hurt Finn and its sliced object is off.
		SliceAt(start);
		Run(0.5f);
		Assert.True(ghost.transform.position.y > start.y);
		Run(4.5f);
		Assert.True(Finn.Health < 3);
		Assert.False(ghost.sliced.active);
	}

	// The spider's grab and near-kill loops that are playing.
	static int SpiderLoops(Spider spider)
	{
		// Counts the playing AudioSources in the scene whose clip is either of the spider's two
		// loops. A result of 2 means both are playing and 0 means neither is.
		return Object.FindObjectsOfType(typeof(AudioSource)).Cast<AudioSource>().Count(s => s.isPlaying && (s.clip == spider.sounds.grabFinn || s.clip == spider.sounds.nearKillLoop));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void ASpiderGrabsFinnAndCarriesHimUpUntilASliceFreesHim(bool cameraHeld)
	{
		Spider spider = null;
		Room(() =>
		{
			spider = Enemies.Spider(200, 100, 200);
			// With cameraHeld, a trigger box 100 by 300 around the spider sets fixYEnter with a
			// 0.1 smooth time. This way the grab is also checked with that trigger active.
			if (cameraHeld)
				Build.Add<CameraTrigger>(Build.Box(Build.Obj("HeldCamera", null, 200, 100), 100, 300, true).gameObject, c => { c.fixYEnter = true; c.smoothTimeEnter = 0.1f; c.smoothCurveEnter = Build.Curve(0, 0, 1, 1); });
		});
		// Finn is put right under the spider at x 200.
		Finn.charControllerRef.transform.position = new Vector3(200, 10, 0);
		Run(1.5f);
		Assert.False(Finn.HasInput);
		float y = FinnPosition.y;
		// Carried up: y is above 15, over the floor height of 10.
		Assert.True(y > 15);
		Assert.Equal(2, SpiderLoops(spider));
		SliceAt(spider.transform.position);
		Run(1.5f);
		Assert.True(Finn.HasInput);
		// Once freed, Finn has input again and is back at y 10 to the nearest whole unit.
		Assert.Equal(10, FinnPosition.y, 0);
		Assert.Equal(0, SpiderLoops(spider));
	}

	[Fact]
	public void ALaserTurretMovesFiresAndStopsForAMomentWhenItsShellIsHit()
	{
		StaticLaser turret = null;
		Room(() => turret = Enemies.LaserTurret(120, 10, 0));
		Vector3 start = turret.transform.position;
		Run(1f);
		Assert.NotEmpty(ShotsHandler.Instance.activeLasers);
		Assert.True(Finn.Health < 3);
		// During the first second the turret moved right of its start and its laser hurt Finn.
		Assert.True(turret.transform.position.x > start.x);
		SliceAt(turret.transform.position);
		Run(0.3f);
		// The hit stops the laser for a moment: none is active after 0.3, and one is active again
		// after another 1.
		Assert.Empty(ShotsHandler.Instance.activeLasers);
		Run(1f);
		Assert.NotEmpty(ShotsHandler.Instance.activeLasers);
	}

	[Fact]
	public void APatherStartsWithItsGroupAndGoesBackAndForth()
	{
		PathingBehaviour pather = null;
		Room(() => pather = Enemies.Pather(120, 40, 0));
		// The pather is already Pathing right after Room, before any Run.
		Assert.Equal(EnemyState.Pathing, pather.State);
		// Start values that the first readings replace.
		float top = 0, bottom = 1000;
		for (int i = 0; i < 30; i++)
		{
			Run(0.1f);
			top = Mathf.Max(top, pather.transform.position.y);
			bottom = Mathf.Min(bottom, pather.transform.position.y);
		}
		// Over 3, in steps of 0.1, it must swing above 95 and below 45 from its start at y 40.
		Assert.True(top > 95 && bottom < 45);
	}

	[Fact]
	public void ASpinnerStartsWithItsGroupShootsAndDiesFromASlice()
	{
		FollowRotateAttackBehaviour spinner = null;
		Room(() => spinner = Enemies.Spinner(120, 40, 0));
		bool shot = false;
		// Stops at the first step with a projectile in flight, after at most 40 steps.
		for (int i = 0; i < 40 && !shot; i++)
		{
			Run(0.1f);
			shot = ShotsHandler.Instance.activeProjectiles.Count > 0;
		}
		Assert.Equal(EnemyState.FollowShooting, spinner.State);
		Assert.True(shot);
		// Waits up to 2, in steps of 0.05, for its collider to be on before slicing.
		for (int i = 0; i < 40 && !spinner.collider.enabled; i++)
			Run(0.05f);
		SliceAt(spinner.transform.position);
		Assert.Equal(EnemyState.Dead, spinner.State);
	}

	[Fact]
	public void ADiverFliesInAndChargesFinnAndDiesFromASlice()
	{
		FollowAttackBehaviour diver = null;
		Room(() => diver = Enemies.Diver(300, 40, 0));
		Run(0.7f);
		// Within 0.7 the diver is charging hard and the camera is forced right.
		Assert.Equal(EnemyState.FollowAttackingHard, diver.State);
		Assert.True(Camera.main.GetComponent<CamFollow>().forceRight);
		SliceAt(diver.transform.position);
		Assert.Equal(EnemyState.Dead, diver.State);
	}

	[Fact]
	public void ADiverFinnDashesIntoDiesOnceAndGivesItsJunkOnce()
	{
		FollowAttackBehaviour diver = null;
		Room(() => diver = Enemies.Diver(300, 40, 0));
		OnFinn(0.2f, 0);
		// Two swipes back to back dash Finn into the diver. It dies once, and CollectedCandy is
		// exactly 1.
		OnFinn(0.2f, 0);
		Run(1.5f);
		Assert.Equal(EnemyState.Dead, diver.State);
		Assert.Equal(1, Finn.CollectedCandy);
	}

	[Fact]
	public void ASlicedLogFallsAndCrushesTheKnightUnderIt()
	{
		BombKnight knight = null;
		// The log at x 200 hangs above the knight at x 240.
		Room(() => { Enemies.Log(200, 20); knight = Enemies.BombKnight(240, 15, 1000); });
		SliceAt(new Vector3(200, 20, 0));
		Run(1f);
		Assert.Equal(EnemyState.Dead, knight.State);
	}

	[Fact]
	public void AHandHurtsOnTouchAndDiesFromASlice()
	{
		HandBehaviour hand = null;
		Room(() => hand = Enemies.Hand(50, 10));
		OnFinn(0.2f, 0);
		Run(0.8f);
		// Walking into the hand cost Finn a life.
		Assert.True(Finn.Health < 3);
		// Sliced from the side away from Finn, so that the finger doesn't land on him.
		Vector3 v = Camera.main.WorldToViewportPoint(hand.transform.position);
		Swipe(v.x + 0.06f, v.y + 0.02f, v.x - 0.06f, v.y - 0.02f, 3);
		Run(0.1f);
		Assert.Equal(EnemyState.Dead, hand.State);
	}

	[Fact]
	public void TheHydraRegrowsTwoHeadsForOneAndFallsWhenAllHaveGrown()
	{
		Start("Level_017");
		Run(0.5f);
		Invulnerable();
		Finn.charControllerRef.transform.position = new Vector3(150, 10, 0);
		Run(1f);
		// After Finn walks up to x 150, the hydra shows two heads.
		HydraGroup hydra = Find<HydraGroup>();
		Assert.Equal(2, hydra.heads.Count);
		// A hidden head has no neck to cut.
		HydraHead hidden = ((HydraHead[])Object.FindObjectsOfType(typeof(HydraHead))).First(h => !hydra.heads.Contains(h));
		// Slicing at a hidden head's neck leaves the count at 2.
		SliceAt(hidden.neck.bounds.center);
		Assert.Equal(2, hydra.heads.Count);
		// Each cut of a shown head's neck adds one head net, so the count goes from 2 to 3 and
		// then from 3 to 4.
		SliceAt(hydra.heads[0].neck.bounds.center);
		Assert.Equal(3, hydra.heads.Count);
		Run(2.5f);
		Assert.NotEmpty(ShotsHandler.Instance.activeLasers);
		SliceAt(hydra.heads[1].neck.bounds.center);
		Assert.Equal(4, hydra.heads.Count);
		// With four heads, within 6 the hydra is dead and has sunk below y 40.
		Run(6f);
		Assert.Equal(EnemyState.Dead, hydra.State);
		Assert.True(hydra.transform.position.y < 40);
		// Its heads stay cut once it lies dead.
		Run(3f);
		Assert.DoesNotContain(hydra.heads, h => h.normal.active);
		Assert.Empty(ShotsHandler.Instance.activeLasers);
	}

	[Fact]
	public void ATowerWalksFiresReplacesSlicedPartsAndFallsWhenAllAreCannons()
	{
		EnemyTower tower = null;
		Room(() => tower = Enemies.Tower(150, 20, 0));
		Run(2f);
		Assert.NotEmpty(ShotsHandler.Instance.activeProjectiles);
		// Within 2 it has fired and is no longer at x 150 to the nearest whole unit.
		Assert.NotEqual(150, tower.transform.position.x, 0);
		// A sliced part goes back to the pool of its kind, so the pools never run dry.
		for (int i = 0; i < 5; i++)
		{
			// Prefers a cannon part and otherwise takes the first part. Each slice must remove
			// that part from tower.parts.
			EnemyTowerPart part = tower.parts.Find(p => p.cannon) ?? tower.parts[0];
			SliceAt(part.transform.position);
			Run(0.2f);
			Assert.DoesNotContain(part, tower.parts);
		}
		// Then slices non-cannon parts, at most three times, until every part is a cannon.
		for (int i = 0; i < 3 && !tower.parts.TrueForAll(p => p.cannon); i++)
		{
			SliceAt(tower.parts.Find(p => !p.cannon).transform.position);
			Run(0.2f);
		}
		Assert.True(tower.parts.TrueForAll(p => p.cannon));
		Run(1f);
		// After 1 more, the first part shows its sliced object.
		Assert.True(tower.parts[0].sliced.active);
	}

	[Fact]
	public void ATowerThatFellOutOfTheWorldWalksAgainWhenTheLevelRestarts()
	{
		EnemyTower tower = null;
		Room(() =>
		{
			Pit(300);
			tower = Enemies.Tower(180, 20, 0);
			// All three entries of cannons are false.
			tower.cannons = new[] { false, false, false };
		}, 50, 300);
		Invulnerable();
		Run(5f);
		// After 5 the tower has gone into the pit at x 300.
		Assert.True(tower.FellOutOfWorld);
		// Finn runs off the edge too, and the level restarts.
		OnFinn(0.2f, 0);
		Run(5.5f);
		// After the restart Finn is at x 0, the first part is whole again, and the tower has
		// walked past x 181.
		Assert.Equal(0, FinnPosition.x, 0);
		Assert.False(tower.parts[0].sliced.active);
		Assert.True(tower.transform.position.x > 181);
	}
}
