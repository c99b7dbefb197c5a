/*
 * Drags rotate a target object with the left mouse button, when the press starts inside an area
 * given as screen fractions. Horizontal motion turns it about world up and vertical motion about
 * world right; with Alt held, as read in OnGUI, horizontal motion rolls it about world forward.
 */
using UnityEngine;

public class RotateObjectByMouse : MonoBehaviour {
	bool altPressed;
	public Rect relativeRect = new Rect(0,0,1,1);
	private Rect absoluteRect;
	
	public GameObject objectToRotate;
	
	private bool dragging = false;	// if the left mouse button is pressed within the specified rect
	private Vector3 lastMousePosition = Vector3.zero;
	
	public void Start () {
		if( objectToRotate == null ) {
			// when empty, take the gameobject that this script is attached to
			objectToRotate = gameObject;
		}
	}
	
	public void Update() {
		// Rebuilt each frame so the area follows the screen size; e.g. x 0.5 and width 0.5 on an
		// 800-pixel-wide screen span 400 to 800.
		absoluteRect = new Rect(
			relativeRect.x * Screen.width,
			relativeRect.y * Screen.height,
			relativeRect.width * Screen.width,
			relativeRect.height * Screen.height
			);
		
		if( ! dragging ) {
			if( Input.GetMouseButtonDown( 0 ) ) {
				if( absoluteRect.Contains( new Vector2( Input.mousePosition.x, Input.mousePosition.y ) ) ) {
					dragging = true;
					lastMousePosition = Input.mousePosition;
				}
			}
		} else {
			if( Input.GetMouseButtonUp( 0 ) ) {
				dragging = false;
			}
			
			Vector3 diff = Input.mousePosition - lastMousePosition;
			
			// A new pivot with identity rotation at the target's position makes its rotation turn
			// the target about world axes through that point, before the old parent is restored.
			GameObject temp = new GameObject();
			temp.transform.position = objectToRotate.transform.position;
			
			Transform parent = objectToRotate.transform.parent;
			objectToRotate.transform.parent = temp.transform;
			if( altPressed ) {
				temp.transform.Rotate( Vector3.forward * - diff.x );
			} else {
				temp.transform.Rotate( Vector3.up * - diff.x );
				temp.transform.Rotate( Vector3.right * diff.y );
			}
			objectToRotate.transform.parent = parent;
			
			DestroyImmediate( temp );
			
			lastMousePosition = Input.mousePosition;
		}
	}
	
	public void OnGUI()
	{
		altPressed = Event.current.alt;
	}
}
