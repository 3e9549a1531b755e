using UnityEngine;

// Shows the blade and hilt the player has equipped (their item indices in BlacksmithDB; nothing saved means the first).
public class IngameSwordHandler : MonoBehaviour {

	public GameObject[] blades;
	public GameObject[] hilts;

	void Start()
	{
		ReEquip();
	}

	public void ReEquip()
	{
		int blade, hilt;
		PersistantData.Instance.GetData(PersistantData.Save.EquippedBlade, out blade);
		PersistantData.Instance.GetData(PersistantData.Save.EquippedHilt, out hilt);
		// A negative saved index shows the first item. An index past the end of the array hides
		// them all.
		Show(blades, Mathf.Max(blade, 0));
		Show(hilts, Mathf.Max(hilt, 0));
	}

	static void Show(GameObject[] items, int index)
	{
		// Only the item at index is left active.
		for (int i = 0; i < items.Length; i++)
			items[i].SetActiveRecursively(i == index);
	}
}
