/*
 * Swaps a list item's locked placeholder for an unlocked object, only once. Set moves the given
 * object into this GameObject's UIListItemContainer and keeps its local position, then removes and
 * destroys the placeholder.
 */
using UnityEngine;

public class ContainerHelper : MonoBehaviour {
    public GameObject lockedObject;
    protected GameObject unlockedObject;

    protected UIListItemContainer container;

    public bool IsSet {
        get { return unlockedObject != null; }
    }

    /// <summary>
    /// After the first call an object is stored, so IsSet is true and later calls return at once.
    /// </summary>
    public void Set( GameObject item ) {
        if( unlockedObject ) {
            return;
        }
        
        container = GetComponent<UIListItemContainer>();
        unlockedObject = item;

        Vector3 pos = unlockedObject.transform.localPosition;

        container.MakeChild( unlockedObject );
        // Reapplies the local position saved before MakeChild.
        unlockedObject.transform.localPosition = pos;

        container.RemoveChild( lockedObject );
        Destroy( lockedObject );
    }
}
