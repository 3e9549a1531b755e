using UnityEngine;

// Starts the sprite animations under an animation node when the node is shown.
public class SpriteAnimationStarter : MonoBehaviour {

	public void StartAnimations()
	{
		foreach (PackedSprite sprite in GetComponentsInChildren<PackedSprite>())
			sprite.PlayAnim(0);
	}
}
