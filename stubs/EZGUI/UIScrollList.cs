// Stand-in for EZ GUI's scroll list and its item containers: holds its items in order and snaps to one, calling the item-snapped delegates.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public interface IUIListObject
{
	int Index { get; set; }
	GameObject gameObject { get; }
}

public delegate void ItemSnappedDelegate(IUIListObject item);

public class UIListItemContainer : MonoBehaviour, IUIListObject
{
	public int Index { get; set; }
	public void MakeChild(GameObject go) { go.transform.parent = transform; }
	public void RemoveChild(GameObject go) { if (go.transform.parent == transform) go.transform.parent = null; }
}

public class UIScrollList : MonoBehaviour
{
	List<ItemSnappedDelegate> snapped = new List<ItemSnappedDelegate>();
	public float ScrollPosition { get; set; }
	public IUIListObject SnappedItem { get; private set; }

	// The items are the containers under the list, in the scene's order.
	List<IUIListObject> Items
	{
		get
		{
			List<IUIListObject> items = new List<IUIListObject>(GetComponentsInChildren<UIListItemContainer>(true));
			for (int i = 0; i < items.Count; i++) items[i].Index = i;
			return items;
		}
	}
	public int Count { get { return Items.Count; } }
	public IUIListObject GetItem(int index) { List<IUIListObject> items = Items; return index >= 0 && index < items.Count ? items[index] : null; }
	public void AddItemSnappedDelegate(ItemSnappedDelegate del) { snapped.Add(del); }
	public void ScrollToItem(int index, float scrollTime) { ScrollToItem(GetItem(index), scrollTime); }
	public void ScrollToItem(IUIListObject item, float scrollTime)
	{
		if (item == null) return;
		if (gameObject.active) StartCoroutine(SnapAfter(item, scrollTime));
		else Snap(item);
	}
	/// <summary>
	/// The list does not move during the wait in this stub; it jumps to the item once scrollTime is
	/// over, whereas EZ GUI scrolls toward it over that time.
	/// </summary>
	IEnumerator SnapAfter(IUIListObject item, float scrollTime)
	{
		yield return new WaitForSeconds(scrollTime);
		Snap(item);
	}
	void Snap(IUIListObject item)
	{
		SnappedItem = item;
		int count = Count;
		ScrollPosition = count > 1 ? (float)item.Index / (count - 1) : 0f;
		foreach (ItemSnappedDelegate d in snapped.ToArray()) d(item);
	}
}
