/*
 * Runs a single dialog box: it shows a line of text, swaps portrait transforms into left and right
 * slots, and starts enter and exit animations on the box and on each portrait. Callers poll
 * IsPlaying to wait for those animations, and read ClickedDialog, which DialogPanelClicked sets to
 * true and which stays true until the setter clears it. Instance is assigned only in Awake, so it
 * is null before then.
 */
using UnityEngine;

public class DialogHandler : MonoBehaviour {
	
	protected static DialogHandler instance = null;
	public static DialogHandler Instance { 
		get { 
			return instance; 
		} 
	}
	
	protected Transform currentLeft, currentRight;
	protected bool clickedDialog;
	public bool ClickedDialog {
		get { 
			return clickedDialog; 
		} 
		set {
			clickedDialog = value;
		}
	}
		
	//Animations.
	
	public Animation animationReference;
	public SpriteText textReference;
	public Transform leftPortraitReference, rightPortraitReference;
	public Animation leftAnimationReference, rightAnimationReference;
	
	public static bool IsVisible { get; set; }
	
	void Awake() {
		instance = this;
		clickedDialog = false;
	}
	
	public void BringIn() {
		animationReference.Play("DialogBox_BringIn");
		// The animation's object must carry a RealTimeAnimation component, or GetComponent returns
		// null and AnimStart throws.
		animationReference.GetComponent<RealTimeAnimation>().AnimStart();
	}
	
	public void BringOut() {
		animationReference.Play("DialogBox_BringOut");	
		animationReference.GetComponent<RealTimeAnimation>().AnimStart();
	}
	
	public void SetString(string line) {
		textReference.Text = line;	
	}
	
	protected int counter;
	public bool IsPlaying() {
		if(animationReference.isPlaying || leftAnimationReference.isPlaying || rightAnimationReference.isPlaying) {
			// The counter is never reset and grows only while something plays, so every 600th such
			// call returns false even mid-animation: calls 1 to 599 return true and call 600
			// returns false.
			if((++counter%600) == 0) {
				Debug.Log("Safety brake.");
				return false;
			}
			return true;
		}
		Debug.Log("Finished.");
		return false;
	}
	
	public void DialogPanelClicked() {
		clickedDialog = true;
	}
	
	public void SetLeftPortrait(Transform face, Transform faceStorage) {
		// Returns the previous face to faceStorage first; passing a null face empties the slot.
		if(currentLeft != null) {
			currentLeft.parent = faceStorage;
			currentLeft.localPosition = Vector3.zero;
			currentLeft.localScale = Vector3.one;
		}
		currentLeft = face;
		if(face != null) {
			face.parent = leftPortraitReference;
			face.localPosition = Vector3.zero;
			face.localScale = Vector3.one;
		}
	}
	
	public void BringInLeftPortrait() {
		leftAnimationReference.Play("FaceLeft_BringIn");
		leftAnimationReference.GetComponent<RealTimeAnimation>().AnimStart();
	}
	
	public void BringOutLeftPortrait() {
		leftAnimationReference.Play("FaceLeft_BringOut");
		leftAnimationReference.GetComponent<RealTimeAnimation>().AnimStart();
	}
	
	public void SetRightPortrait(Transform face, Transform faceStorage) {
		// Same swap as the left slot, using rightPortraitReference.
		if(currentRight != null) {
			currentRight.parent = faceStorage;
			currentRight.localPosition = Vector3.zero;
			currentRight.localScale = Vector3.one;
		}
		currentRight = face;
		if(face != null) {
			face.parent = rightPortraitReference;
			face.localPosition = Vector3.zero;
			face.localScale = Vector3.one;
		}
	}
	
	public void BringInRightPortrait() {
		rightAnimationReference.Play("FaceRight_BringIn");
		rightAnimationReference.GetComponent<RealTimeAnimation>().AnimStart();
	}
	
	public void BringOutRightPortrait() {
		rightAnimationReference.Play("FaceRight_BringOut");
		rightAnimationReference.GetComponent<RealTimeAnimation>().AnimStart();
	}
}
