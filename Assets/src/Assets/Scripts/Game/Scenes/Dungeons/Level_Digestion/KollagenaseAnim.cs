/*
 * Runs a small picture-in-picture scene. A second camera shows three rows of five strand objects
 * sliding sideways over scrolling background layers, and an IMGUI row of three labelled buttons
 * with coloured dots sits beneath the view. Start instantiates the strands and backgrounds. Each
 * frame, Update reads the micro-nutrient slider, follows the global pause, animates the zoom of
 * the camera viewport, scrolls and fades the backgrounds, and on every whole cycle of actualTime
 * shifts each row by one slot. During that shift, when noCancer is off, the middle slot is swapped
 * for one of two animated variants picked at random. OnGUI turns the viewport rect that Update set
 * into screen space, and a click on the view toggles the zoom.
 */
using UnityEngine;
public class KollagenaseAnim : GUITextObject {
	public bool hide = false;
	public bool debugmode_autoupdate_vars = false;
	public GameObject strang1Static = null, strang1Kaputt = null, strang1Erhalten = null;
	public GameObject strang2Static = null, strang2Kaputt = null, strang2Erhalten = null;
	public GameObject strang3Static = null, strang3Kaputt = null, strang3Erhalten = null;
	public GameObject collagenBackground = null;
	public Texture2D dotRed = null, dotGreen = null, dotWhite = null;

	/// <summary>
	/// Normalised viewport rects with the origin at the bottom left. zoomPercent blends them into
	/// camRectActual.
	/// </summary>
	private Rect camRectNormal = new Rect(0.473f, 0.06f, 0.19f, 0.165f);
	private Rect camRectZoom = new Rect(0.22f, 0.22f, 0.44f, 0.47f);
	/// <summary>
	/// Written in Update and read in OnGUI to place the overlay over the camera view.
	/// </summary>
	private Rect camRectActual = new Rect(0, 0, 0, 0);
	public Transform cam = null;
	public float speed = 0.2f;
	private float animSpeed = 1.0f;
	/// <summary>
	/// Local x spacing between neighbouring slots. One full cycle of actualTime moves each strand
	/// exactly one slot.
	/// </summary>
	public float stringDistance = 5;
	private int i;
	public ParticleSystem lysinParticleEmitter = null;
	public ParticleSystem pacmanParticleEmitter = null;

	// Animations
	private SingleKollagenaseAnim[] animationsA = new SingleKollagenaseAnim[5];
	private SingleKollagenaseAnim[] animationsB = new SingleKollagenaseAnim[5];
	private SingleKollagenaseAnim[] animationsC = new SingleKollagenaseAnim[5];
	private GameObject[] backgounds = new GameObject[2];
	public float startPercent1;
	public float startPercent2;
	public float startPercent3;
	public float microNutrient;
	private float actualTime;
	public float backgorundSpeedMulti = 0.25f, backgroundLayerDistance = 1, backgroundLayerDamping = 0.5f, backgroundScaleMulti = 1.1f;
	Transform myTrans;
	float calcScale;
	float actualSpeed = 0;
	/// <summary>
	/// Holds one scroll offset in [0,1) per layer; only the first bgCount entries are used.
	/// </summary>
	float[] actualBackgroundOffset = new float[5];
	float zoomPercent;
	bool zooming;
	bool zoomingIn;
	bool doPause = false;
	float zoomingDuration = 1f;
	float actualZoomingTime = 0;
	int bgCount;
	public bool noCancer = false;
	bool oldPause;
	private GUIStyle invisibleButton = new GUIStyle();
	private Vector3 newPos = new Vector3(0, -6.374329f, -18.03936f);
	private Vector3 newAngles = new Vector3(22.35f, 0.0f, 0.0f);
	private MarkerHidingRectangle markerHidingRectangle = new MarkerHidingRectangle();
	/// <summary>
	/// When hidden, empties both rects so the overlay neither masks markers nor reports bounds.
	/// </summary>
	void OnGUI() {
		if (hide) {
			markerHidingRectangle.rect = new Rect();
			bounds = new Rect();
			return;
		}
		if (debugmode_autoupdate_vars) {
			microNutrient = GUILayout.HorizontalSlider(microNutrient, 0, 1, GUILayout.Width(100));
		}
		// The height of one line of text in the switcher style sets the height of the button row.
		float buttonHeight = Layout.widgets_style_switcher_background.CalcHeight(new GUIContent("O"), 1000f);
		// Flips the viewport y (measured from the bottom) into GUI y (measured from the top), then
		// extends the rect downward by buttonHeight for the button row. Example: y 0.06, height
		// 0.165 and a screen 1000 high give a top of 940 - 165 = 775.
		displayRect = new Rect(camRectActual.x * Screen.width, (1f - camRectActual.y) * Screen.height - camRectActual.height * Screen.height, camRectActual.width * Screen.width, camRectActual.height * Screen.height + buttonHeight);
		// Takes the bounds left by the previous UpdateBounds call, because UpdateBounds runs at
		// the end of OnGUI.
		markerHidingRectangle.rect = bounds;
		float buttonWidth = displayRect.width / 3f;
		Rect buttonRect1 = new Rect(displayRect.x, displayRect.yMax - buttonHeight, buttonWidth, buttonHeight);
		Rect buttonRect2 = new Rect(displayRect.x + buttonWidth, displayRect.yMax - buttonHeight, buttonWidth, buttonHeight);
		Rect buttonRect3 = new Rect(displayRect.x + buttonWidth * 2, displayRect.yMax - buttonHeight, buttonWidth, buttonHeight);
		// Titles are shown only when fully zoomed in and not animating.
		bool displayButtonTitle = (zoomPercent == 1f && !zooming);
		// RepeatButton reports true on every frame it is held. buttonBlocker allows one info-box
		// request per press and is cleared on mouse up in Update.
		if (GUI.RepeatButton(buttonRect1, displayButtonTitle ? colagenTerm.title : string.Empty, Layout.widgets_style_switcher_background) && !buttonBlocker) {
			buttonBlocker = true;
			MainInfoBox.instance.languageTermRequest = colagenTerm;
		}
		if (GUI.RepeatButton(buttonRect2, displayButtonTitle ? pacmanTerm.title : string.Empty, Layout.widgets_style_switcher_background) && !buttonBlocker) {
			buttonBlocker = true;
			MainInfoBox.instance.languageTermRequest = pacmanTerm;
		}
		if (GUI.RepeatButton(buttonRect3, displayButtonTitle ? lysinTerm.title : string.Empty, Layout.widgets_style_switcher_background) && !buttonBlocker ) {
			buttonBlocker = true;
			MainInfoBox.instance.languageTermRequest = lysinTerm;
		}

		// Draw Dots
		float dotSize = buttonRect1.height * Mathf.Lerp(0.8f, 0.7f, zoomPercent);
		GUI.DrawTexture(new Rect(Mathf.Lerp(buttonRect1.center.x - dotSize * 0.5f, buttonRect1.x, zoomPercent), Mathf.Lerp(buttonRect1.center.y - dotSize * 0.5f, buttonRect1.y - dotSize * 0.5f, zoomPercent), dotSize, dotSize), dotWhite, ScaleMode.ScaleToFit);
		GUI.DrawTexture(new Rect(Mathf.Lerp(buttonRect2.center.x - dotSize * 0.5f, buttonRect2.x, zoomPercent), Mathf.Lerp(buttonRect2.center.y - dotSize * 0.5f, buttonRect1.y - dotSize * 0.5f, zoomPercent), dotSize, dotSize), dotRed, ScaleMode.ScaleToFit);
		GUI.DrawTexture(new Rect(Mathf.Lerp(buttonRect3.center.x - dotSize * 0.5f, buttonRect3.x, zoomPercent), Mathf.Lerp(buttonRect3.center.y - dotSize * 0.5f, buttonRect1.y - dotSize * 0.5f, zoomPercent), dotSize, dotSize), dotGreen, ScaleMode.ScaleToFit);

		GUI.Box(displayRect, "", Layout.widgets_style_outline);
		// An invisible button covers the whole view. Clicks are ignored mid-zoom; otherwise a
		// click reverses the zoom direction and restarts the timer.
		if(!zooming && GUI.Button(displayRect, "", invisibleButton)) {
			zooming = true;
			zoomingIn = !zoomingIn;
			actualZoomingTime = 0;
		}

		UpdateBounds();
	}
	public override void UpdateBounds() {
		bounds = hide ? new Rect() : displayRect;
	}
	LanguageTerm colagenTerm, pacmanTerm, lysinTerm;
	/// <summary>
	/// Loads the three terms used for the button titles and for the info-box requests.
	/// </summary>
	public override void RefreshText() {
		base.RefreshText();
		colagenTerm = Language.GetLanguageTerm("collagen_fibers");
		pacmanTerm = Language.GetLanguageTerm("collagenases");
		lysinTerm = Language.GetLanguageTerm("lysine");
	}
	Rect displayRect;
	private CSInterfaceVariable intermezzoActiveIVar;
	/// <summary>
	/// Zeroes newPos and newAngles before use, so every strand is placed at the zero position and
	/// rotation before being parented. It then creates 15 strands and the background layers.
	/// </summary>
	public override void Start() {
		intermezzoActiveIVar = CSInterface.ConnectToVariable("intermezzoActive");
		base.Start();
		Marker.AddHidingRect(markerHidingRectangle);
		newPos = Vector3.zero;
		newAngles = Vector3.zero;

		myTrans = transform;
		for (i = 0; i < 5; i++) {
			animationsA[i] = new SingleKollagenaseAnim(Instantiate(strang1Static, myTrans.position, myTrans.rotation) as GameObject);
			animationsB[i] = new SingleKollagenaseAnim(Instantiate(strang2Static, myTrans.position, myTrans.rotation) as GameObject);
			animationsC[i] = new SingleKollagenaseAnim(Instantiate(strang3Static, myTrans.position, myTrans.rotation) as GameObject);
			animationsA[i].gameObject.transform.position = newPos;
			animationsA[i].gameObject.transform.eulerAngles = newAngles;
			animationsB[i].gameObject.transform.position = newPos;
			animationsB[i].gameObject.transform.eulerAngles = newAngles;
			animationsC[i].gameObject.transform.position = newPos;
			animationsC[i].gameObject.transform.eulerAngles = newAngles;
			animationsA[i].gameObject.transform.parent = myTrans;
			animationsB[i].gameObject.transform.parent = myTrans;
			animationsC[i].gameObject.transform.parent = myTrans;
		}
		bgCount = backgounds.Length;
		for (i = 0; i < bgCount; i++) {
			backgounds[i] = Instantiate(collagenBackground, cam.position, myTrans.rotation) as GameObject;
			backgounds[i].transform.parent = myTrans;
			// Deeper layers are darker. Layer 0 gets 0.65 and layer 1 gets (1 - 0.5) * 0.5 + 0.15
			// = 0.4.
			float grey = (1f - ((float)i / (float)bgCount)) * 0.5f + 0.15f;
			backgounds[i].renderer.material.SetColor("_Color", new Color(grey, grey, grey));
			actualBackgroundOffset[i] = Random.Range(0f, 1f);
		}
		// Runs before the camera is moved below, so the background positions come from the
		// camera's earlier position.
		UpdateChanges();
		cam.position = new Vector3(-33.4f, 42, -31.07f);
		cam.eulerAngles = new Vector3(50.7f, 85.8f, 0);
	}

	/// <summary>
	/// Scale grows by backgroundScaleMulti per layer: with 1.1, layer 0 gets 2 and layer 1 gets
	/// 3.1. Tiling is scale minus 0.5 (1.5 and 2.6), doubled for the dissolve texture. Each layer
	/// sits 12 units further in x and backgroundLayerDistance lower in y.
	/// </summary>
	public void UpdateChanges() {
		for (i = 0; i < bgCount; i++) {
			calcScale = 2 + backgroundScaleMulti * i;
			backgounds[i].transform.localScale = new Vector3(calcScale, calcScale, calcScale);
			backgounds[i].renderer.material.SetTextureScale("_MainTex", Vector2.one * (calcScale - 0.5f));
			backgounds[i].renderer.material.SetTextureScale("_BumpMap", Vector2.one * (calcScale - 0.5f));
			backgounds[i].renderer.material.SetTextureScale("_DisolveTex", Vector2.one * (calcScale - 0.5f) * 2);
			backgounds[i].transform.position = new Vector3(cam.position.x + 12 * i, 35.8f - backgroundLayerDistance * i, cam.position.z);
		}
	}

	/// <summary>
	/// The stored flag makes Update set actualSpeed to 0, which stops the scrolling and, through
	/// animSpeed, the strand animations.
	/// </summary>
	public void DoPause(bool doPause) {
		this.doPause = doPause;
		if(doPause) {
			lysinParticleEmitter.Pause();
			pacmanParticleEmitter.Pause();
		} else {
			lysinParticleEmitter.Play();
			pacmanParticleEmitter.Play();
		}
	}
	
	bool buttonBlocker;
	void Update() {
		if(Input.GetMouseButtonUp(0)) {
			buttonBlocker = false;
		}
		// Reacts only when the global pause flag changes, so the particle systems get one Pause or
		// Play call per change.
		if(oldPause != GlobalControl.isPaused) {
			oldPause = GlobalControl.isPaused;
			DoPause(oldPause);
		}
		if (!debugmode_autoupdate_vars) {
			// The slider's 0–100 value becomes 0–1 unless the debug slider in OnGUI is driving it.
			microNutrient = MicroNutrientSlider.actualValue / 100f;
		}
		if(zooming) {
			if(zoomingIn) {
				// Once the timer reaches zoomingDuration, the next frame snaps zoomPercent to
				// exactly 1 (in) or 0 (out) and ends zooming. Zooming out mirrors the cubic curve.
				if(actualZoomingTime < zoomingDuration) {
					actualZoomingTime += Time.deltaTime;
					zoomPercent = TransitionCS.Calc(TransitionCS.TYPES.cubic, 2, actualZoomingTime / zoomingDuration);
				} else {
					zooming = false;
					zoomPercent = 1f;
				}
			} else {
				if(actualZoomingTime < zoomingDuration) {
					actualZoomingTime += Time.deltaTime;
					zoomPercent = 1f - TransitionCS.Calc(TransitionCS.TYPES.cubic, 2, actualZoomingTime / zoomingDuration);
				} else {
					zooming = false;
					zoomPercent = 0;
				}
			}
		}
		camRectActual = new Rect(Mathf.Lerp(camRectNormal.x, camRectZoom.x, zoomPercent), Mathf.Lerp(camRectNormal.y, camRectZoom.y, zoomPercent), Mathf.Lerp(camRectNormal.width, camRectZoom.width, zoomPercent), Mathf.Lerp(camRectNormal.height, camRectZoom.height, zoomPercent));
		cam.camera.enabled = !hide;
		cam.camera.rect = camRectActual;

		if (debugmode_autoupdate_vars) { // Only when this feature is enabled
			UpdateChanges();
		}
		microNutrient = Mathf.Clamp01(microNutrient);
		startPercent1 = Mathf.Clamp01(startPercent1);
		startPercent2 = Mathf.Clamp01(startPercent2);
		startPercent3 = Mathf.Clamp01(startPercent3);
		// Lysine rises from 0 to 100 per second. The other emitter falls from 40 at microNutrient
		// 0 to 10 at 1; at 0.5 it is 30 - 15 + 10 = 25.
		lysinParticleEmitter.emissionRate = microNutrient * 100f;
		pacmanParticleEmitter.emissionRate = noCancer ? 0f : (30 - microNutrient * 30) + 10;
		actualSpeed = doPause ? 0 : speed;
		animSpeed = actualSpeed * 7;
		actualTime += actualSpeed * Time.deltaTime;
		
		for (i = 0; i < bgCount; i++) {
			// Layer i scrolls at speed * backgorundSpeedMulti * backgroundLayerDamping^i. With a
			// damping of 0.5, layer 1 moves at half the speed of layer 0. The modulo keeps the
			// offset in [0,1).
			actualBackgroundOffset[i] = (actualBackgroundOffset[i] + actualSpeed * Time.deltaTime * backgorundSpeedMulti * Mathf.Pow(backgroundLayerDamping, i)) % 1f;
			backgounds[i].renderer.material.SetTextureOffset("_MainTex", new Vector2(actualBackgroundOffset[i], 0)); 
			backgounds[i].renderer.material.SetTextureOffset("_BumpMap", new Vector2(actualBackgroundOffset[i], 0));
			// Doubled to match the doubled tiling of the dissolve texture.
			backgounds[i].renderer.material.SetTextureOffset("_DisolveTex", new Vector2(actualBackgroundOffset[i] * 2, 0));
			if(noCancer) {
				// Raises _fade by deltaTime each frame up to 1, so reaching full takes about a
				// second.
				backgounds[i].renderer.material.SetFloat("_fade", Mathf.Min(1, backgounds[i].renderer.material.GetFloat("_fade") + Time.deltaTime));
			} else {

				// alles unter 50 ist 0.2, 50-70 wird gelerpt, alles über 70 ist 1
				float dissolveValue = MicroNutrientSlider.delayedValue;
				// Example: a delayedValue of 60 gives (10 / 20) * 0.8 + 0.2 = 0.6.
				if (dissolveValue < 50)
					dissolveValue = 0.2f;
				else if (dissolveValue < 70)
					dissolveValue = (dissolveValue - 50) / (70 - 50) * 0.8f + 0.2f;
				else
					dissolveValue = 1;

				backgounds[i].renderer.material.SetFloat("_fade", dissolveValue);
			}
		}

		if(actualTime >= 1f) { // Optimized: Only update string, when in new cycle
			// Subtracts rather than resetting, so the leftover fraction carries over and the
			// motion stays continuous.
			actualTime -= 1f;

			// Each row draws on its own. At 0.85 or above the Erhalten variant is always chosen;
			// below that the chance equals microNutrient, so 0.3 gives 30%.
			bool doDestroyA = microNutrient >= 0.85f ? true : Random.Range(0f, 1f) < microNutrient;
			bool doDestroyB = microNutrient >= 0.85f ? true : Random.Range(0f, 1f) < microNutrient;
			bool doDestroyC = microNutrient >= 0.85f ? true : Random.Range(0f, 1f) < microNutrient;
			// Destroys the oldest strand, moves each remaining one right by a slot and puts a new
			// static strand in slot 0.
			Destroy(animationsA[4].gameObject);
			animationsA[4] = animationsA[3];
			animationsA[3] = animationsA[2];
			animationsA[2] = animationsA[1];
			animationsA[1] = animationsA[0];
			animationsA[0] = new SingleKollagenaseAnim(Instantiate(strang1Static, myTrans.position, myTrans.rotation) as GameObject);
			animationsA[0].gameObject.transform.position = newPos;
			animationsA[0].gameObject.transform.eulerAngles = newAngles;
			animationsA[0].gameObject.transform.parent = myTrans;
			// Slot 2 has just received the former slot 1, which is replaced by an animated
			// variant. Erhalten starts at 0 and Kaputt at startPercent1.
			if(!noCancer) {
				Destroy(animationsA[2].gameObject);
				animationsA[2] = new SingleKollagenaseAnim(Instantiate(doDestroyA ? strang1Erhalten : strang1Kaputt, myTrans.position, myTrans.rotation) as GameObject);
				animationsA[2].gameObject.transform.position = newPos;
				animationsA[2].gameObject.transform.eulerAngles = newAngles;
				animationsA[2].gameObject.transform.parent = myTrans;
				animationsA[2].PlayAnimation();
				animationsA[2].SetAnimationPercent(doDestroyA ? 0 : startPercent1);
			}

			Destroy(animationsB[4].gameObject);
			animationsB[4] = animationsB[3];
			animationsB[3] = animationsB[2];
			animationsB[2] = animationsB[1];
			animationsB[1] = animationsB[0];
			animationsB[0] = new SingleKollagenaseAnim(Instantiate(strang2Static, myTrans.position, myTrans.rotation) as GameObject);
			animationsB[0].gameObject.transform.position = newPos;
			animationsB[0].gameObject.transform.eulerAngles = newAngles;
			animationsB[0].gameObject.transform.parent = myTrans;
			if(!noCancer) {
				Destroy(animationsB[2].gameObject);
				animationsB[2] = new SingleKollagenaseAnim(Instantiate(doDestroyB ? strang2Erhalten : strang2Kaputt, myTrans.position, myTrans.rotation) as GameObject);
				animationsB[2].gameObject.transform.position = newPos;
				animationsB[2].gameObject.transform.eulerAngles = newAngles;
				animationsB[2].gameObject.transform.parent = myTrans;
				animationsB[2].PlayAnimation();
				animationsB[2].SetAnimationPercent(doDestroyB ? 0 : startPercent2);
			}

			Destroy(animationsC[4].gameObject);
			animationsC[4] = animationsC[3];
			animationsC[3] = animationsC[2];
			animationsC[2] = animationsC[1];
			animationsC[1] = animationsC[0];
			animationsC[0] = new SingleKollagenaseAnim(Instantiate(strang3Static, myTrans.position, myTrans.rotation) as GameObject);
			animationsC[0].gameObject.transform.position = newPos;
			animationsC[0].gameObject.transform.eulerAngles = newAngles;
			animationsC[0].gameObject.transform.parent = myTrans;
			if(!noCancer) {
				Destroy(animationsC[2].gameObject);
				animationsC[2] = new SingleKollagenaseAnim(Instantiate(doDestroyC ? strang3Erhalten : strang3Kaputt, myTrans.position, myTrans.rotation) as GameObject);
				animationsC[2].gameObject.transform.position = newPos;
				animationsC[2].gameObject.transform.eulerAngles = newAngles;
				animationsC[2].gameObject.transform.parent = myTrans;
				animationsC[2].PlayAnimation();
				animationsC[2].SetAnimationPercent(doDestroyC ? 0f : startPercent3);
			}
		}
		// Slot k sits at (k - 2) * stringDistance + stringDistance * actualTime. With a spacing of
		// 5 and actualTime 0.4, slot 0 is at -8 and slot 2 at 2. When actualTime wraps, the shift
		// above puts each strand back where it was.
		animationsA[0].gameObject.transform.localPosition = new Vector3((-stringDistance * 2) + stringDistance * actualTime, animationsA[0].gameObject.transform.localPosition.y, animationsA[0].gameObject.transform.localPosition.z);
		animationsA[1].gameObject.transform.localPosition = new Vector3(-stringDistance + stringDistance * actualTime, animationsA[1].gameObject.transform.localPosition.y, animationsA[1].gameObject.transform.localPosition.z);
		animationsA[2].gameObject.transform.localPosition = new Vector3(stringDistance * actualTime, animationsA[2].gameObject.transform.localPosition.y, animationsA[2].gameObject.transform.localPosition.z);
		animationsA[3].gameObject.transform.localPosition = new Vector3(stringDistance + stringDistance * actualTime, animationsA[3].gameObject.transform.localPosition.y, animationsA[3].gameObject.transform.localPosition.z);
		animationsA[4].gameObject.transform.localPosition = new Vector3(stringDistance * 2 + stringDistance * actualTime, animationsA[4].gameObject.transform.localPosition.y, animationsA[4].gameObject.transform.localPosition.z);
		for(i = 0; i < 5; i++) {
			// Copies the whole local position, y and z included, so all three rows keep the same
			// position.
			animationsB[i].gameObject.transform.localPosition = animationsA[i].gameObject.transform.localPosition;
			animationsC[i].gameObject.transform.localPosition = animationsA[i].gameObject.transform.localPosition;
		}

		// Applied every frame, so a pause, which makes animSpeed 0, also freezes the strand
		// animations.
		for (i = 0; i < 5; i++) {
			animationsA[i].SetAnimationSpeed(animSpeed);
			animationsB[i].SetAnimationSpeed(animSpeed);
			animationsC[i].SetAnimationSpeed(animSpeed);
		}
	}
}
