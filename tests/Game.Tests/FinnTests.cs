/*
 * Checks Finn's controls in empty or walled rooms. Swipes on him run, turn, jump, double jump and
 * dash, and taps stop him or set him floating. The wall tags Sticky, NoWallSlide, Ice and
 * Breakable change how he slides, stops or dashes. The last theory sets the control option before
 * Room and checks where the corner control lands.
 */
using UnityEngine;
using Xunit;

public class FinnTests : Scene
{
	[Fact]
	public void SwipesOnFinnRunTurnAndATapStops()
	{
		Room();
		OnFinn(0.2f, 0);
		Run(0.5f);
		float x = FinnPosition.x;
		Assert.True(x > 20);
		Assert.Equal(1f, Finn.Direction);
		OnFinn(-0.2f, 0);
		Run(0.5f);
		Assert.True(FinnPosition.x < x);
		Assert.Equal(-1f, Finn.Direction);
		TapFinn();
		x = FinnPosition.x;
		Run(0.5f);
		// The tap stopped him: x holds to one decimal over 0.5.
		Assert.Equal(x, FinnPosition.x, 1);
		Assert.True(Finn.IsIdle);
	}

	[Fact]
	public void FinnJumpsDoubleJumpsGlidesAndLands()
	{
		Room();
		// An upward swipe jumps. A second one in the air takes him above the first peak, and a tap
		// then sets him floating until he lands at y 10.
		OnFinn(0, 0.2f);
		Run(0.2f);
		Assert.False(Finn.IsOnGround);
		float peak = FinnPosition.y;
		OnFinn(0, 0.2f);
		Run(0.3f);
		Assert.True(FinnPosition.y > peak);
		TapFinn();
		Assert.True(Finn.IsFloating);
		Run(3f);
		Assert.True(Finn.IsOnGround);
		Assert.Equal(10, FinnPosition.y, 1);
	}

	[Fact]
	public void WithEightWayControlAnUpDoubleJumpKeepsFinnFacingHisWay()
	{
		Room();
		// Eight-way control is set after Room. Finn is turned left first, and the two upward
		// swipes must not turn him.
		Finn.eightWayControl = true;
		OnFinn(-0.2f, 0);
		Run(0.3f);
		OnFinn(0, 0.2f);
		Run(0.2f);
		OnFinn(0, 0.2f);
		Run(0.1f);
		Assert.Equal(-1f, Finn.currentlyFacing);
	}

	[Fact]
	public void ASecondSwipeDashesAndASwipeDownStomps()
	{
		Room();
		OnFinn(0.2f, 0);
		Run(0.2f);
		OnFinn(0.2f, 0);
		// The second swipe, 0.2 after the first, turns the run into a dash; it is checked with no
		// Run in between.
		Assert.True(Finn.IsDashing);
		Run(1f);
		Assert.False(Finn.IsDashing);
		OnFinn(0, 0.2f);
		Run(0.15f);
		// A downward swipe 0.15 into a jump starts the stomp, which ends on landing.
		OnFinn(0, -0.2f);
		Assert.True(Finn.IsDashingDown);
		Run(1f);
		Assert.True(Finn.IsOnGround);
		Assert.False(Finn.IsDashingDown);
	}

	// Finn jumps at the wall to his right until he hangs on it.
	static void JumpAtWall()
	{
		OnFinn(0.2f, 0);
		Run(0.2f);
		OnFinn(0.02f, 0.2f);
		// Waits up to 20 steps of 0.05 for the WallSlide node; callers check whether it was
		// reached.
		for (int i = 0; i < 20 && Finn.animHolder.CurrentNode.name != "WallSlide"; i++)
			Run(0.05f);
	}

	[Fact]
	public void FinnSlidesDownAWallAndJumpsOffIt()
	{
		// The wall is at x 60, 20 wide and 200 tall.
		Room(() => Level.Block("Wall", 60, 100, 20, 200));
		JumpAtWall();
		Assert.Equal("WallSlide", Finn.animHolder.CurrentNode.name);
		Assert.True(Finn.IsOnWall());
		Run(0.4f);
		float y = FinnPosition.y;
		Run(0.2f);
		Assert.True(FinnPosition.y < y);
		// An up-left swipe jumps him off: he ends left of x 40 and off the wall.
		OnFinn(-0.05f, 0.2f);
		Run(0.3f);
		Assert.True(FinnPosition.x < 40);
		Assert.False(Finn.IsOnWall());
	}

	[Fact]
	public void StickyWallsHoldFinnAndNoWallSlideWallsDont()
	{
		Room(() => Level.Block("Sticky", 60, 100, 20, 200, "Sticky"));
		JumpAtWall();
		Run(0.4f);
		float y = FinnPosition.y;
		Run(0.5f);
		// On a Sticky wall, y holds to one decimal over 0.5.
		Assert.Equal(y, FinnPosition.y, 1);
		// A second Room call builds a new room, this time with a NoWallSlide wall.
		Room(() => Level.Block("Slippery", 60, 100, 20, 200, "NoWallSlide"));
		JumpAtWall();
		Assert.NotEqual("WallSlide", Finn.animHolder.CurrentNode.name);
	}

	[Fact]
	public void OnIceATapDoesNotStopFinn()
	{
		Room(() => Level.Block("Ice", 150, 5, 400, 10, "Ice"));
		OnFinn(0.2f, 0);
		Run(1.2f);
		TapFinn();
		float x = FinnPosition.x;
		Run(0.3f);
		// On ice the tap leaves Finn sliding more than 5 in 0.3.
		Assert.True(FinnPosition.x > x + 5);
	}

	[Theory]
	[InlineData("Untagged", false)]
	[InlineData("Breakable", true)]
	public void AWallHaltsADashUnlessItIsBreakable(string tag, bool stillDashing)
	{
		// The wall at x 45 is close enough that the dash reaches it within 0.1.
		Room(() => Level.Block("Wall", 45, 100, 20, 200, tag));
		OnFinn(0.2f, 0);
		Run(0.1f);
		OnFinn(0.2f, 0);
		Run(0.1f);
		// In both cases he must get past x 28; only a Breakable wall leaves him still dashing.
		Assert.True(FinnPosition.x > 28);
		Assert.Equal(stillDashing, Finn.IsDashing);
	}

	[Theory]
	[InlineData(1, EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_LEFT)]
	[InlineData(2, EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_RIGHT)]
	public void TheCornerControlsSitInTheirCornerAndMoveFinn(int option, EZScreenPlacement.HORIZONTAL_ALIGN side)
	{
		// Option 1 must put the corner control on the left and option 2 on the right.
		SettingsContainer.OptionsControl = option;
		Room();
		// Finn is parented under ControlCorner, and his control visual is active.
		Assert.Equal("ControlCorner", Finn.transform.parent.name);
		Assert.Equal(side, Find<EZScreenPlacement>().relativeTo.horizontal);
		Assert.True(Finn.controlVisual.active);
		OnFinn(0.2f, 0);
		Run(0.5f);
		Assert.True(FinnPosition.x > 20);
	}
}
