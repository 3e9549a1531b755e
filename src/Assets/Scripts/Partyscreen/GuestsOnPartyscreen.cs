/*
 * Waits one frame after being enabled, then shows each guest object only if the saved rescued
 * state for its 1-based guest number is nonzero; clears the new-guest flag immediately.
 */
using UnityEngine;
using System.Collections;


public class GuestsOnPartyscreen : MonoBehaviour {
	
	public GameObject[] guests;
	
	void OnEnable()
	{
		StartCoroutine(UpdateGuests());
		PersistantInfo.NewGuest = false;
	}
	
	IEnumerator UpdateGuests()
	{
		yield return null;
		
		Debug.Log ("GuestPartyscreen.OnEnable() ");
		
		for(int index = 0; index < guests.Length; ++index)
		{
			int state = SettingsContainer.GetGuestRescuedState(index+1);
			
			Debug.Log ("Guest " + (index+1) + ":" + state);
			
			guests[index].SetActiveRecursively(state != 0);
		}
	}
}
