/*
 * Shows a one-time prompt about the control method and hides it for good once answered. Start
 * hides the dialog when the ControlsMethodPopup key is present in PersistantData. Either answer
 * sets that key and writes the save before hiding.
 */
using UnityEngine;

public class ControlsPopup : MonoBehaviour {

    public GameObject dialogRoot;

    // Use this for initialization
    void Start () {
        bool present;
        PersistantData.Instance.GetData(PersistantData.Save.ControlsMethodPopup,out present);
        if(present) {
            Hide();
        }
    }

    private void DoNotChangeInput() {
        Debug.Log("Don't change controls");
        PersistantData.Instance.SetData(PersistantData.Save.ControlsMethodPopup,true);
        PersistantData.Instance.Write();
        Hide();
    }

    private void DoChangeInput() {
        Debug.Log("Change controls");
        int option = SettingsContainer.OptionsControl;
        // Switches between the two control options, 0 and 1; any nonzero stored value becomes 0.
        option = option == 0 ? 1 : 0;
        SettingsContainer.OptionsControl = option;
        PersistantData.Instance.SetData( PersistantData.Save.ControlsMethodPopup, true );
        PersistantData.Instance.SetData( PersistantData.Save.ControlsMethod, option );
        PersistantData.Instance.Write();
        Hide();
    }

    private void Hide() {
        Debug.Log("Hiding controls popup");
        dialogRoot.SetActiveRecursively(false);
    }
}
