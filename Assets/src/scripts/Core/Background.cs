/*
 * Draws a full-screen background quad on its own layer, rescaled to the screen aspect at Start and
 * on every resolution-change event. It fades the quad by writing the material's "_fade" value each
 * frame. A static instance lets other code swap the material and later restore the one captured at
 * Start. Update runs at most one fade at a time, and fade-out wins when both flags are set.
 */
using UnityEngine;


public class Background : EventDispatcher
{
	public static Background instance;
	
	public float screenFadeTime = 1.0f;
	public bool  fadeInEnabled;
	public bool  fadeOutEnabled;
	
	float screenAlpha;
	Material originalMaterial;
	
	public void Start() {
		instance = this;
		FillScreen();
		
		screenAlpha = 0.0f;
		               
		
		// NameToLayer returns -1 for an unknown layer name, so the layer and culling setup is
		// skipped with only a log message.
		int backgroundLayer = LayerMask.NameToLayer("background");
		if(backgroundLayer == -1)
			Debug.Log( "layer 'background' not found, pleade add it to Layers");
		else
		{
			gameObject.layer = backgroundLayer;
			// The parent's camera is limited to the background layer, so it renders this quad and
			// nothing on other layers.
			transform.parent.camera.cullingMask = 1 << backgroundLayer;
		}

		EventDispatcher.AddEventListener(ScreenEvent.RESOLUTION_CHANGE,ResolutionChange);
		
		// Captured after the instance is set so ResetMaterial can return to it; SetMaterial and
		// ResetMaterial need Start to have run first.
		originalMaterial = instance.renderer.material;
	}
	
	private void ResolutionChange(CoreEvent c){
		FillScreen();
	}
	

	public static void SetMaterial(Material newMaterial){
		instance.renderer.material = newMaterial;
	}
	
	public static void ResetMaterial(){
		instance.renderer.material = instance.originalMaterial;
	}
	
	public void Update() {
		// Fade-out raises alpha from 0 toward 1. On its first frame alpha is 0, so the renderer
		// stays hidden; the fade stops once alpha passes 0.999. With a 1-second fade at 60 fps,
		// alpha grows by about 0.0167 per frame.
		if( fadeOutEnabled ) {
			screenAlpha = Mathf.Clamp01( screenAlpha ) ; 
			if(screenAlpha < 0.001f)
			{
				renderer.enabled = false;
				
			} else {
				renderer.material.SetFloat( "_fade",screenAlpha );
				renderer.enabled = true;
			
				if( screenAlpha > 0.999f ) {
					fadeOutEnabled = false;
				}
			}
			screenAlpha += Time.deltaTime / screenFadeTime;
		} else if( fadeInEnabled ) {
			screenAlpha = Mathf.Clamp01( screenAlpha ) ; 
			if(screenAlpha < 0.001f)
			{
				renderer.enabled = false;
				fadeInEnabled = false;
				
			} else {
				renderer.material.SetFloat( "_fade",screenAlpha );
			}
			screenAlpha -= Time.deltaTime / screenFadeTime;
		}
	}
	
	/// <summary>
	/// A call made while the same fade is running is ignored; the given time replaces the fade time
	/// shared by both directions.
	/// </summary>
	public void StartFadeIn( float time ){
		if( !fadeInEnabled ){
			screenFadeTime = time;
			screenAlpha = 1.0f;
			fadeInEnabled = true;
		}
	}
	
	public void StartFadeOut( float time ){
		if( !fadeOutEnabled ){
			screenFadeTime = time;
			screenAlpha = 0.0f;
			fadeOutEnabled = true;
		}
	}
	
	/// <summary>
	/// The x scale carries the screen aspect and both axes add two pixels' worth: at 800×600, x =
	/// 802/800 × 1600/600 ≈ 2.673 and y = 602/600 × 2 ≈ 2.007.
	/// </summary>
	public void FillScreen() {
		transform.position = Vector3.zero;

		transform.localScale = new Vector3( 
			(Screen.width+2f) / (Screen.width) * (2f*Screen.width)/Screen.height, 
			(Screen.height+2f) / Screen.height * 2.0f,
			1.0f
		);
		
	}
	
}
