// Stand-in for SpriteManager 2's SpriteRoot: a sprite's anchor, size and colour, kept and not drawn.
using UnityEngine;

public class SpriteRoot : MonoBehaviour
{
	public enum ANCHOR_METHOD { UPPER_LEFT, UPPER_CENTER, UPPER_RIGHT, MIDDLE_LEFT, MIDDLE_CENTER, MIDDLE_RIGHT, BOTTOM_LEFT, BOTTOM_CENTER, BOTTOM_RIGHT }

	public ANCHOR_METHOD anchor = ANCHOR_METHOD.MIDDLE_CENTER;
	public float width = 1f;
	public float height = 1f;
	public Color color = Color.white;

	public ANCHOR_METHOD Anchor { get { return anchor; } set { anchor = value; } }
	public void SetColor(Color c) { color = c; }
}
