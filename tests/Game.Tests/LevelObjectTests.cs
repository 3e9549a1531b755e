using UnityEngine;
using Xunit;

public class LevelObjectTests : Scene
{
	[Fact]
	public void MoveUpwardsRisesAtItsSpeed()
	{
		MoveUpwards mover = null;
		Load("Level_000", () => { mover = new GameObject("Bubble").AddComponent<MoveUpwards>(); mover.speed = 3f; });
		Host.Run(1f);
		Assert.InRange(mover.transform.position.y, 2.9f, 3.1f);
	}
}
