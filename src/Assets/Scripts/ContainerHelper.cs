using UnityEngine;

public class ContainerHelper : MonoBehaviour {
    public GameObject lockedObject;
    protected GameObject unlockedObject;

    protected UIListItemContainer self;

    public bool IsSet {
        get { return unlockedObject != null; }
    }

    public void Set( GameObject item ) {
        if( unlockedObject ) {
            return;
        }
        
        self = GetComponent<UIListItemContainer>();
        unlockedObject = item;

        Vector3 pos = unlockedObject.transform.localPosition;

        self.MakeChild( unlockedObject );
        unlockedObject.transform.localPosition = pos;

        self.RemoveChild( lockedObject );
        Destroy( lockedObject );
    }
}
