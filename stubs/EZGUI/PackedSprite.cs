// Stand-in for SpriteManager 2's PackedSprite: keeps which of its animations plays.
using UnityEngine;

public class PackedSprite : SpriteRoot
{
	public int CurrentAnimIndex { get; private set; }

	public void PlayAnim(int index) { CurrentAnimIndex = index; }
}
