/*
 * Draws a red wire-sphere gizmo in the editor. The sphere sits at the center of an attached
 * PackedSprite when there is one, otherwise at the transform position. Message and Radius are
 * serialized fields exposed as properties; only Radius is read in this class.
 */
using UnityEngine;

public class DebugDisplay : MonoBehaviour {
    [SerializeField]
    string message = "ERROR!";
    public string Message {
        get {
            return message;
        }
        set {
            message = value;
        }
    }

    [SerializeField]
    float radius = 7f;
    public float Radius {
        get {
            return radius;
        }
        set {
            radius = value;
        }
    }

    void OnDrawGizmos() {
        PackedSprite sprite = GetComponent<PackedSprite>();
        Vector3 pos = transform.position;
        if (sprite != null) {
            Vector2 size = new Vector2(sprite.width, sprite.height);
            // Multiplying by lossyScale makes the offset match the sprite's size in the world.
            size.x *= transform.lossyScale.x;
            size.y *= transform.lossyScale.y;

            // The anchor tells which edge or corner the transform sits on, so the position moves
            // half the scaled size toward the center. A 10 by 4 sprite anchored upper left moves
            // +5 in x, then falls through to move -2 in y; middle center and any unlisted anchor
            // stay unchanged.
            switch (sprite.Anchor) {
            case SpriteRoot.ANCHOR_METHOD.UPPER_LEFT:
            pos.x += size.x / 2;
            goto case SpriteRoot.ANCHOR_METHOD.UPPER_CENTER;
            case SpriteRoot.ANCHOR_METHOD.UPPER_RIGHT:
            pos.x -= size.x / 2;
            goto case SpriteRoot.ANCHOR_METHOD.UPPER_CENTER;
            case SpriteRoot.ANCHOR_METHOD.UPPER_CENTER:
            pos.y -= size.y / 2;
            break;
            case SpriteRoot.ANCHOR_METHOD.MIDDLE_LEFT:
            pos.x += size.x / 2;
            break;
            case SpriteRoot.ANCHOR_METHOD.MIDDLE_RIGHT:
            pos.x -= size.x / 2;
            break;
            case SpriteRoot.ANCHOR_METHOD.BOTTOM_LEFT:
            pos.x += size.x / 2;
            goto case SpriteRoot.ANCHOR_METHOD.BOTTOM_CENTER;
            case SpriteRoot.ANCHOR_METHOD.BOTTOM_RIGHT:
            pos.x -= size.x / 2;
            goto case SpriteRoot.ANCHOR_METHOD.BOTTOM_CENTER;
            case SpriteRoot.ANCHOR_METHOD.BOTTOM_CENTER:
            pos.y += size.y / 2;
            break;
            }
        }

        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(pos, Radius);
    }
}
