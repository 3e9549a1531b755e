using UnityEngine;
using System.Collections;

// Ash's amplifier, the part Finn hits: a slice or a dash while it isn't invulnerable hurts Ash (the first one starts the fight).
public class Amplifier : EnemyScript {

	public Ash ash;
	public bool invulnerable;
	public GameObject onVisual;
	public float dieTime = 1f;

	public EnemyData data = new EnemyData();
	public override EnemyData DataHolder
	{
		get { return data; }
	}

	void Start()
	{
		State = EnemyState.Active;
		hurtFinnOnContact = false;
		finnReference = FinnMovement.Instance;
	}

	public override void HandleSlice(bool skipFinnSlice = false)
	{
		if (invulnerable)
			return;
		invulnerable = true;
		ash.StartCoroutine(ash.TakeDamage());
		if (!skipFinnSlice)
			finnReference.SliceAnimMaybe();
	}

	public void On()
	{
		if (onVisual)
			onVisual.SetActiveRecursively(true);
	}

	public void Off()
	{
		if (onVisual)
			onVisual.SetActiveRecursively(false);
	}

	public IEnumerator Die()
	{
		invulnerable = true;
		Off();
		if (sliced)
			sliced.SetActiveRecursively(true);
		yield return new WaitForSeconds(dieTime);
		gameObject.SetActiveRecursively(false);
	}
}
