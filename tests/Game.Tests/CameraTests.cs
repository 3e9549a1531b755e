/*
 * Drives Level_001 and a bare Level_900 with the Scene helpers and checks the main camera's
 * position and its CamFollow state. The checks cover clamping to the CamBox collider, Hills moving
 * at half the camera's speed, Sky moving with the camera, a zone that changes targetOffset, and
 * forceRight while a group's bats live. Each test starts or lays out a level, then alternates
 * input with Run steps before it asserts.
 */
using UnityEngine;
using Xunit;

public class CameraTests : Scene
{
	/// <summary>
	/// Read fresh on each use, so it always gives the camera's position after the latest Run.
	/// </summary>
	static Vector3 Cam { get { return Camera.main.transform.position; } }

	[Fact]
	public void TheCameraFollowsFinnWithinTheCameraBoxAndTheBackgroundComesAlong()
	{
		Start("Level_001");
		Host.KeyDown(KeyCode.I);
		Run(0.5f);
		float camStart = Cam.x;
		Vector3 hills = GameObject.Find("Hills").transform.position;
		// Two leftward swipes, 0.1 apart, send Finn far left toward the CamBox edge.
		OnFinn(-0.2f, 0);
		Run(0.1f);
		OnFinn(-0.2f, 0);
		Run(2f);
		Assert.True(FinnPosition.x < -80);
		float left = GameObject.Find("CamBox").collider.bounds.min.x;
		// The camera's left edge is its x minus half the view width, which is orthographicSize
		// times aspect. That edge may sit at most 0.5 past the box's left bound.
		Assert.True(Cam.x - Camera.main.orthographicSize * Camera.main.aspect >= left - 0.5f);
		OnFinn(0.2f, 0);
		Run(0.1f);
		OnFinn(0.2f, 0);
		Run(2.5f);
		Assert.True(Cam.x > 60);
		Assert.True(Mathf.Abs(Cam.x - FinnPosition.x) < 140);
		// Hills must have moved half as far as the camera, give or take 3. For example, if the
		// camera moved 200, Hills moved between 97 and 103.
		Assert.InRange(GameObject.Find("Hills").transform.position.x - hills.x, (Cam.x - camStart) * 0.5f - 3, (Cam.x - camStart) * 0.5f + 3);
		// Sky keeps the camera's x to one decimal.
		Assert.Equal(Cam.x, GameObject.Find("Sky").transform.position.x, 1);
	}

	[Fact]
	public void ACameraWhoseTargetIsNotFinnStaysWhereItIs()
	{
		// The camera's target is a Buoy at x 50 rather than Finn, so after Run its x must still be
		// 0.
		Layout("Level_900", () => Build.Add<CamFollow>(Build.Camera("Main Camera", 100).gameObject, c => c.target = Build.Obj("Buoy", null, 50, 0).transform));
		Run(0.5f);
		Assert.Equal(0, Cam.x, 1);
	}

	[Fact]
	public void ACameraZoneChangesTheOffsetUntilFinnLeavesIt()
	{
		Start("Level_001");
		Host.KeyDown(KeyCode.I);
		Run(0.5f);
		CamFollow cam = Camera.main.GetComponent<CamFollow>();
		Vector3 original = cam.targetOffset;
		Finn.charControllerRef.transform.position = new Vector3(300, 10, 0);
		Run(1f);
		// At x 300 the zone's offset y of -60 applies; at x 500 Finn has left it and the original
		// y is back.
		Assert.Equal(-60f, cam.targetOffset.y, 1);
		Finn.charControllerRef.transform.position = new Vector3(500, 10, 0);
		Run(1f);
		Assert.Equal(original.y, cam.targetOffset.y, 1);
	}

	[Fact]
	public void AGroupForcesTheCameraRightUntilItsEnemiesDie()
	{
		Start("Level_001");
		Host.KeyDown(KeyCode.I);
		Run(0.5f);
		CamFollow cam = Camera.main.GetComponent<CamFollow>();
		OnFinn(0.2f, 0);
		Run(1f);
		Assert.True(cam.forceRight);
		foreach (StaticAttackBehaviour bat in Object.FindObjectsOfType(typeof(StaticAttackBehaviour)))
		{
			Vector3 v = Camera.main.WorldToViewportPoint(bat.transform.position);
			Swipe(v.x - 0.06f, v.y + 0.03f, v.x + 0.06f, v.y - 0.03f, 3);
			Run(0.2f);
			Assert.Equal(EnemyState.Dead, bat.State);
		}
		Assert.False(cam.forceRight);
	}
}
