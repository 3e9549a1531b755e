/*
 * Pooled falling lemon. ThrowLemons readies it with LemonSpawned, sets attackSpeed, then calls
 * SetRandomPosition. LemonHandler moves it through ControlledUpdate each frame. It flies straight
 * at the player's position captured at spawn, spinning faster the faster it moves. It returns to
 * the pool when it falls 50 units below the view, when it is sliced, or when it hits the player.
 */
using UnityEngine;

public class Lemon : EnemyScript {


    [System.Serializable]
    public class Sounds
    {
        public AudioClip slice;
    }
    public Sounds sounds;

    [System.Serializable]
    public class LemonData : EnemyData
    {
    }

    public LemonData specializedDataHolder = new LemonData();
    public override EnemyData DataHolder { get { return specializedDataHolder; } }
    public LemonData TypedDataHolder { get { return specializedDataHolder; } }


    public Vector3 velocity;
    private float spinSpeed = 5;
    public float attackSpeed;

    Camera cam;

	// Use this for initialization
	void Start () {
        collider.enabled = true;
        finnReference = FinnMovement.Instance;
        cam = Camera.main;
	}

    public void ControlledUpdate()
    {  
        transform.position += velocity * Time.deltaTime;
        // Spin is 5 degrees per second per unit of speed. For example, a speed of 40 spins it at
        // 200 degrees per second.
        transform.Rotate(new Vector3(0, 0, spinSpeed) * Time.deltaTime * velocity.magnitude);
        // Removal only queues the lemon with the handler; it leaves the active list in LateUpdate.
        if (transform.position.y < cam.transform.position.y - cam.orthographicSize - 50)
            LemonHandler.Instance.RemoveLemon(this);
    }

    public void SetRandomPosition()
    {

        // Integer Random.Range excludes its maximum, so x lands 75 units left to 74 units right of
        // the player. y lands up to 100 units above the top edge of the view.
        transform.position = new Vector3(finnReference.charControllerRef.transform.position.x + Random.Range(0, 150) - 75, 
                                        cam.transform.position.y + cam.orthographicSize + 100 * Random.value,
                                        0);
        velocity = (finnReference.charControllerRef.transform.position - transform.position).normalized * attackSpeed;
    }

    public void LemonSpawned()
    {
        if (normal)
            normal.SetActiveRecursively(true);
        if (sliced)
            sliced.SetActiveRecursively(false);
        collider.enabled = true;
    }

    public void LemonHurt()
    {
        if(normal)
            normal.SetActiveRecursively(false);
        if (sliced)
            sliced.SetActiveRecursively(true);
        collider.enabled = false;
    }

    /// <summary>
    /// Marks the lemon dead, shows the sliced object, disables its collider and returns it to the
    /// pool. skipFinnSlice is true for player contact, so no slice animation plays then.
    /// </summary>
    public override void HandleSlice(bool skipFinnSlice = false)
    {
        Debug.Log("Lemon.HandleSlice() " + name);
        SoundPlayer.CreateSourceAtPoint(sounds.slice, transform, false, 1, 1);
        State = EnemyState.Dead;

        collider.enabled = false;

        LemonHurt();
        LemonHandler.Instance.RemoveLemon(this);

        if (!skipFinnSlice)
        {
            finnReference.SliceAnimMaybe();
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            finnReference.TakeDamage(transform.position, 1);
            HandleSlice(true);
        }
    }
}
