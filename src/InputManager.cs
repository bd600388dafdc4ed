using System.Collections.Generic;
using UnityEngine;

public class InputManager : MonoBehaviour {

	[SerializeField]
	private List<ITouchHandler> touchHandlers;

	//Touch time controller for mobile screen
	private float lastTouchTime;

	//To save the first touch, need it to reassign the designatedTouchHandler
	private TouchEvent firstTouchEvent;
	//The first touchHandler found when a touch event is received. Will be reused when the designatedTouchHandler is reassigned
	private ITouchHandler designatedTouchHandler;


	void Awake (){
		// Created in Awake; whatever is serialized is discarded, and handlers registering from
		// Start onward find the list ready.
		this.touchHandlers = new List<ITouchHandler> ();

	}

	// Use this for initialization
	void Start () {

	}


	//This method gets called by the AbstractTouchHandler.cs to add everyone who listens to the touch events to this list, which calls HandleTouch on those AbstractTouchHandlers
	public void AddTouchHandler(ITouchHandler touchHandler){
		this.touchHandlers.Add (touchHandler);
	}

	public void RemoveTouchHandler(ITouchHandler touchHandler){
		this.touchHandlers.Remove (touchHandler);
	}

	void Update(){
		if (Input.GetMouseButtonDown (0)) {
			ConvertMouseToTouch (TouchPhase.Began);
		} else if (firstTouchEvent.fingerID == 1) {
			if (Input.GetMouseButton (0)) {
				ConvertMouseToTouch (TouchPhase.Moved);
			} else if (Input.GetMouseButtonUp (0)) {
				ConvertMouseToTouch (TouchPhase.Ended);
			}
		}
	}

	//Method for handling mouse as if it were touches
	private TouchEvent ConvertMouseToTouch (TouchPhase phase){
		// Needs a camera tagged MainCamera; z is dropped.
		Vector3 currTouchPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		Vector2 currTouchPosition = new Vector2(currTouchPos.x, currTouchPos.y);

		if (phase == TouchPhase.Began) {
			firstTouchEvent = new TouchEvent ();
			firstTouchEvent.fingerID = 1;
			firstTouchEvent.startTime = Time.time;
			firstTouchEvent.startPos = currTouchPosition;
		}
		TouchEvent currTouchEvent = firstTouchEvent;
		currTouchEvent.fingerID = 1;
		currTouchEvent.phase = phase;
		currTouchEvent.currTime = Time.time;
		currTouchEvent.currPos = currTouchPosition;



		// A zero direction makes this a point query returning every collider under the pointer.
		RaycastHit2D[] touchHits = Physics2D.RaycastAll (currTouchPosition, Vector2.zero);

		if (phase == TouchPhase.Began) {
			// The first hit belonging to a registered handler decides who receives the rest of
			// this press, even after the pointer leaves that object.
			foreach (RaycastHit2D touchHit in touchHits) {
				for (int i = 0; i < this.touchHandlers.Count; i++) {
					if (touchHit.collider != null && touchHit.collider.gameObject == this.touchHandlers [i].gameObject) {
						currTouchEvent.gameObject = touchHit.collider.gameObject;
						firstTouchEvent.gameObject = currTouchEvent.gameObject;
						currTouchEvent.hits = touchHits;
						this.designatedTouchHandler = this.touchHandlers [i];
						this.designatedTouchHandler.HandleTouch (currTouchEvent);
						return currTouchEvent;
					}
				}
			}
		} else {
			if (designatedTouchHandler != null) {
				currTouchEvent.hits = touchHits;
				this.designatedTouchHandler.HandleTouch(currTouchEvent);
			}
			if (phase == TouchPhase.Ended) {	//For p.c. only, reset it (means this finger finished touching, to accept next touch)
				firstTouchEvent.fingerID = 0;
			}
		}
		return currTouchEvent;
	}
}
