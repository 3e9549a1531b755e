// Stand-in for SpriteManager 2's PackedSprite: its animations are asked for and nothing is drawn.
using UnityEngine;

public class PackedSprite : SpriteRoot
{
	public void PlayAnim(int index) { }
}
