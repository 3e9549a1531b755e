using UnityEngine;
using Xunit;

public class LumpTests : Scene
{
	// Finn runs into the lump patch of Level_016.
	static void IntoTheLumps()
	{
		// Run before moving Finn so the level has loaded and FinnMovement.Instance is his.
		Start("Level_016");
		Run(0.5f);
		// FinnPosition reads the character controller's transform, so Finn is moved through it.
		Finn.charControllerRef.transform.position = new Vector3(320, 10, 0);
		OnFinn(0.2f, 0);
		Run(0.5f);
		Assert.True(Finn.IsLumpy);
	}

	[Fact]
	public void ALumpSourceMakesFinnLumpyAndTheCureFallingOnHimPastItEndsIt()
	{
		IntoTheLumps();
		// Knocked back by the patch, he jumps over it and floats on to the pillar, where the cure falls on him.
		OnFinn(0.02f, 0.2f);
		OnFinn(0.2f, 0);
		Run(5f);
		Assert.False(Finn.IsLumpy);
	}

	[Fact]
	public void StayingLumpyTooLongStartsTheLevelOver()
	{
		IntoTheLumps();
		Finn.charControllerRef.transform.position = new Vector3(250, 10, 0);
		// Half a second past lumpyTime, so the limit has surely run out.
		Run(Finn.lumpyTime + 0.5f);
		Assert.False(Finn.IsLumpy);
		// Precision 0 compares x rounded to whole units, so a small drift after the restart still
		// passes.
		Assert.Equal(0, FinnPosition.x, 0);
	}

	[Fact]
	public void LumpCloudsBearFinnBreakWhenSlicedAndGrowBack()
	{
		Start("Level_016");
		Run(0.5f);
		Finn.charControllerRef.transform.position = new Vector3(200, 80, 0);
		Run(1f);

		Assert.True(Finn.IsOnGround);
		Assert.True(FinnPosition.y > 60);
		LumpCloud cloud = GameObject.Find("Cloud1").GetComponent<LumpCloud>();
		// Slicing the cloud beside Finn's breaks the ones next to it too.
		Vector3 from = Camera.main.WorldToViewportPoint(new Vector3(140, 55, 0)), to = Camera.main.WorldToViewportPoint(new Vector3(174, 55, 0));
		Swipe(from.x, from.y, to.x, to.y, 3);
		Run(1f);
		Assert.False(cloud.normal.active);
		Run(1f);
		Assert.True(FinnPosition.y < 20);
		// Five seconds leaves the sliced cloud time to grow back.
		Run(5f);
		Assert.True(cloud.normal.active);
		Assert.Equal(EnemyState.Active, cloud.State);
	}
}
