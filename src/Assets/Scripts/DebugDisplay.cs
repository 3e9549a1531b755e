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
        PackedSprite sprt = GetComponent<PackedSprite>();
        Vector3 pos = transform.position;
        if (sprt != null) {
            Vector2 sz = new Vector2(sprt.width, sprt.height);
            sz.x *= transform.lossyScale.x;
            sz.y *= transform.lossyScale.y;

            switch (sprt.Anchor) {
            case SpriteRoot.ANCHOR_METHOD.UPPER_LEFT:
            pos.x += sz.x / 2;
            goto case SpriteRoot.ANCHOR_METHOD.UPPER_CENTER;
            case SpriteRoot.ANCHOR_METHOD.UPPER_RIGHT:
            pos.x -= sz.x / 2;
            goto case SpriteRoot.ANCHOR_METHOD.UPPER_CENTER;
            case SpriteRoot.ANCHOR_METHOD.UPPER_CENTER:
            pos.y -= sz.y / 2;
            break;
            case SpriteRoot.ANCHOR_METHOD.MIDDLE_LEFT:
            pos.x += sz.x / 2;
            break;
            case SpriteRoot.ANCHOR_METHOD.MIDDLE_RIGHT:
            pos.x -= sz.x / 2;
            break;
            case SpriteRoot.ANCHOR_METHOD.BOTTOM_LEFT:
            pos.x += sz.x / 2;
            goto case SpriteRoot.ANCHOR_METHOD.BOTTOM_CENTER;
            case SpriteRoot.ANCHOR_METHOD.BOTTOM_RIGHT:
            pos.x -= sz.x / 2;
            goto case SpriteRoot.ANCHOR_METHOD.BOTTOM_CENTER;
            case SpriteRoot.ANCHOR_METHOD.BOTTOM_CENTER:
            pos.y += sz.y / 2;
            break;
            }
        }

        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(pos, Radius);
    }
}
