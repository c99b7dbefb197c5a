using UnityEngine;

//Shows or hides its GameObject through the renderer (ControlMimounScript hides the cells with it).
public class VisibilityChanger : MonoBehaviour {
	
	public void setVisibility(bool visible)
	{
		// Objects without a renderer are skipped instead of throwing.
		if(renderer) renderer.enabled = visible;
	}
}
