using UnityEngine;
using Xunit;

public class LumpTests : Scene
{
	[Fact]
	public void ALumpSourceMakesFinnLumpyAndACureFallingOnHimEndsIt()
	{
		Room(() => Hazard<LumpSource>(40));
		OnFinn(0.2f, 0);
		Run(0.5f);
		Assert.True(Finn.IsLumpy);
		Run(1f);
		GameObject cure = Build.Obj("Cure", null, FinnPosition.x, FinnPosition.y + 16);
		Build.Box(cure, 8, 8);
		cure.AddComponent<Rigidbody>().velocity = new Vector3(0, -300, 0);
		cure.AddComponent<LumpCure>();
		Run(0.5f);
		Assert.False(Finn.IsLumpy);
	}

	[Fact]
	public void StayingLumpyTooLongStartsTheLevelOver()
	{
		Room(() => Hazard<LumpSource>(40));
		OnFinn(0.2f, 0);
		Run(0.5f);
		Finn.charControllerRef.transform.position = new Vector3(-200, 10, 0);
		Run(Finn.lumpyTime + 0.5f);
		Assert.False(Finn.IsLumpy);
		Assert.Equal(0, FinnPosition.x, 0);
	}

	[Fact]
	public void LumpCloudsBearFinnBreakWhenSlicedAndGrowBack()
	{
		Room(() => Enemies.LumpClouds("Clouds", -20, 60, 3, 0));
		Finn.charControllerRef.transform.position = new Vector3(0, 80, 0);
		Run(1f);

		Assert.True(Finn.IsOnGround);
		Assert.True(FinnPosition.y > 60);
		LumpCloud cloud = GameObject.Find("Cloud1").GetComponent<LumpCloud>();
		// Slicing the cloud beside Finn's breaks the ones next to it too.
		Vector3 from = Camera.main.WorldToViewportPoint(new Vector3(-60, 55, 0)), to = Camera.main.WorldToViewportPoint(new Vector3(-26, 55, 0));
		Swipe(from.x, from.y, to.x, to.y, 3);
		Run(1f);
		Assert.False(cloud.normal.active);
		Run(1f);
		Assert.True(FinnPosition.y < 20);
		Run(5f);
		Assert.True(cloud.normal.active);
		Assert.Equal(EnemyState.Active, cloud.State);
	}
}
