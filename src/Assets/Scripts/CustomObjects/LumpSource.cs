/*
 * A hurter that also makes Finn lumpy when it damages him.
 */
using UnityEngine;

public class LumpSource : Hurter
{
	public override void HurtFinn (int damage)
	{
		base.HurtFinn (damage);
		finn.MakeLumpy();
	}
}
