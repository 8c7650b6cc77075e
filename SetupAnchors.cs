/*
 * Saves a widget's four anchor targets as object names, with their absolute offsets, and applies
 * them back to the widget. RecordAnchors copies the widget's current anchors into the public
 * fields. SetupAnchorsForWidget finds each stored name in the scene and writes the target and
 * offset back. Update applies the fields again every frame.
 */
using UnityEngine;

public class SetupAnchors : MonoBehaviour {

	public UIWidget myWidget;
	
	public string leftAnchorTarget;
	public string rightAnchorTarget;
	public string topAnchorTarget;
	public string bottomAnchorTarget;
	
	public int leftAnchorValue;
	public int rightAnchorValue;
	public int topAnchorValue;
	public int bottomAnchorValue;


	// Use this for initialization
	void Awake () {
	}
	
	void Start () {
	
	
	}
	
	/// <summary>
	/// Each side is handled on its own. If no scene object has the stored name, that side keeps its
	/// existing target and offset. Unlike RecordAnchors, this method does not fill myWidget, so
	/// myWidget must already be assigned.
	/// </summary>
	public void SetupAnchorsForWidget(){
		
		GameObject LeftAnchorTarget = GameObject.Find(leftAnchorTarget);
		if(LeftAnchorTarget != null) {
			myWidget.leftAnchor.target = LeftAnchorTarget.transform;
			myWidget.leftAnchor.absolute = leftAnchorValue;

		}
		
		GameObject RightAnchorTarget = GameObject.Find(rightAnchorTarget);
		if(RightAnchorTarget != null) {
			myWidget.rightAnchor.target = RightAnchorTarget.transform;
			myWidget.rightAnchor.absolute = rightAnchorValue;
		}
		
		GameObject TopAnchorTarget = GameObject.Find(topAnchorTarget);
		if(TopAnchorTarget != null) {
			myWidget.topAnchor.target = TopAnchorTarget.transform;
			myWidget.topAnchor.absolute = topAnchorValue;
		}
		
		GameObject BottomAnchorTarget = GameObject.Find(bottomAnchorTarget);
		if(BottomAnchorTarget != null) {
			myWidget.bottomAnchor.target = BottomAnchorTarget.transform;
			myWidget.bottomAnchor.absolute = bottomAnchorValue;

		}
		
		// These calls come after all four sides are set, so the widget recalculates from the new
		// targets at once.
		myWidget.ResetAnchors();
		myWidget.UpdateAnchors();
		
	}
	
	
	public void RecordAnchors() {

		if(myWidget == null) {
			myWidget = this.transform.GetComponent<UIWidget>(); // In case the var hasn't been filled
			if(myWidget == null) {
				Debug.Log("Error. You need a widget on this object.");
				return;
			}
		}
			
		// Only sides that have a target are copied. A side without one leaves its earlier name and
		// value in the fields.
		if(myWidget.leftAnchor.target != null) {
			leftAnchorTarget = myWidget.leftAnchor.target.gameObject.name;
		}
		if(myWidget.rightAnchor.target != null) {
			rightAnchorTarget = myWidget.rightAnchor.target.gameObject.name;
		}
		if(myWidget.topAnchor.target != null) {
			topAnchorTarget = myWidget.topAnchor.target.gameObject.name;
		}
		if(myWidget.bottomAnchor.target != null) {
			bottomAnchorTarget = myWidget.bottomAnchor.target.gameObject.name;
		}
		
		if(myWidget.leftAnchor.target != null) {
			leftAnchorValue = myWidget.leftAnchor.absolute;
		}
		if(myWidget.rightAnchor.target != null) {
			rightAnchorValue = myWidget.rightAnchor.absolute;
		}
		if(myWidget.topAnchor.target != null) {
			topAnchorValue = myWidget.topAnchor.absolute;
		}
		if(myWidget.bottomAnchor.target != null) {
			bottomAnchorValue = myWidget.bottomAnchor.absolute;
		}
		
		Debug.Log("Anchors have been recorded.");
	}
	
	// Update is called once per frame
	void Update () {
		// Does four scene-wide name lookups each frame.
		SetupAnchorsForWidget();
	}
}
