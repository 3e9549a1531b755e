// Stand-in for SpriteManager 2's PackedSprite: keeps which of its animations plays.
using UnityEngine;

public class PackedSprite : SpriteRoot
{
	public string[] animations = new string[0];
	public int CurrentAnimIndex { get; private set; }
	public string CurrentAnimName { get; private set; }

	public void PlayAnim(int index)
	{
		CurrentAnimIndex = index;
		CurrentAnimName = index < animations.Length ? animations[index] : index.ToString();
	}
	public void PlayAnim(string name)
	{
		int index = System.Array.IndexOf(animations, name);
		CurrentAnimIndex = index;
		CurrentAnimName = name;
	}
}
