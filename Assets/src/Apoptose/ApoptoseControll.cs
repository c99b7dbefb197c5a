/*
 * Drives the apoptosis scene from a micronutrient slider read through CSInterface variables. It
 * delays and smooths that value, then turns it into an animation speed and a collagen fade. Update
 * handles reset, info-box tips and pausing. It then either advances the AnimationsAblauf state
 * machine, which plays the transition, growth and collagen-blend animations in a fixed order, or,
 * once the speed has stayed at zero long enough, runs the collapse sequence. FixedUpdate fills a
 * ring buffer that Update reads as its delayed input, and Reset restores all objects, timers and
 * flags.
 */
using UnityEngine;

public class ApoptoseControll : MonoBehaviour {

	public enum STATES
	{
		START,
		DEACTIVATE_MODIFIER,
		PRE_DELAY,
		ZELL_UEBERGANG,
		DEACTIVATE_UEBERGANG_ANIMATION,
		ZELL_WACHSTUM,
		COLLAGEN_BLEND,
		LEERLAUF

	}

	public GameObject krebszellenRootObject;
	public GameObject uebergangsRootObject;
	public GameObject wachstumsRootObject;
	public GameObject metastasenTeilungRootObject; 
	public GameObject wanderzelleObject; 
	public GameObject cappilar1RootObject;
	public GameObject cappilar2RootObject;

	public GameObject kollagenSmall;
	public GameObject kollagenLarge;

	public GameObject zellblockLinksRoot;
	public GameObject zellblockRechtsRoot;

	private ApoptoseMegaAnimationObject[] uebergangsObjekte;
	private ApoptoseMegaAnimationObject[] wachstumsObjekte; 
	private ApoptoseMegaAnimationObject[] metastasenObjekte;
	private ApoptoseMegaAnimationObject[] krebszellenObjekte;
	private ApoptoseMegaAnimationObject wanderzelle;
	private MegaPointCache[] cappilar1PointCaches;
	private MegaPointCache[] cappilar2PointCaches;


	public float uebergangsAnimDuration = 10.0f;
	public float wachstumsAnimDuration = 10.0f;
	public float kollagenBlendDuration = 2.0f;
	public float preDelay = 5.0f;

	/// <summary>
	/// Derived each unpaused frame from the smoothed nutrient. It is 0 at or above CFG.optimalLevel
	/// and rises toward 1 as the nutrient falls to zero.
	/// </summary>
	private float animationSpeed = 1.0f;

	private int uebergangsObjekteLength;
	private int wachstumsObjekteLength;
	private int metastasenObjekteLength;
	private int krebszellenObjekteLength;
	private float actualPreDelay;

	private float animationTime = 0;

	private ControlWanderZelleApoptose controlWanderZelleApoptose;

	/// <summary>
	/// Smoothed, delayed nutrient on the 0–1 scale. The external reset sets it to 0, so smoothing
	/// restarts from zero.
	/// </summary>
	private float delayedMicroNutrient = 0.1f;

	private int i;
	private int arrLength;

	private CSInterfaceVariable microNutrientIVar;
	private float microNutrient;

	public int microNutrientStoreLength = 100;

	/// <summary>
	/// Ring buffer written once per fixed step. After Reset it holds zeros until every slot has
	/// been overwritten.
	/// </summary>
	private float[] microNutrientStore;
	private int microNutrientStoreIndex = 0;

	public STATES state;

	private float collagenBlend;
	private float actualCollagen;

	private CSInterfaceVariable pauseIVar;
	private CSInterfaceVariable resetIVar;

	/// <summary>
	/// Runs from 0 to 1 over about one second of the death branch and scales both collagen fades
	/// down to zero.
	/// </summary>
	private float kollagenDeathTime = 0.0f;

	private bool oldPause;

	private bool death;

	private float cappilar1Time = 0;
	private float cappilar2Time = 0;

	private CSInterfaceVariable showMessageBoxIVar;
	private CSInterfaceVariable hideMessageBoxIVar;
	private CSInterfaceVariable infoBoxTextSetterIVar;
	private CSInterfaceVariable microNutrientChangedIVar;

	public KollagenaseAnim kollagenaseLittle;
	private string[] infoTexts = new string[4]; 
	private int showInfoText = -1;
	private int oldShowInfoText = -1;
	/// <summary>
	/// Grace time that counts down only while animationSpeed is exactly 0. Raising the speed again
	/// does not restore it; only Reset sets it back to 4.
	/// </summary>
	public float waitForDeath = 0;

	/// <summary>
	/// Advances the write index and wraps it at microNutrientStoreLength, then stores the current
	/// nutrient. When Update has run, that value is the slider value divided by 100. Writes
	/// continue while paused, because the pause check lives only in Update.
	/// </summary>
	public void FixedUpdate()
	{
		microNutrientStoreIndex++;
		if(microNutrientStoreIndex == microNutrientStoreLength)
		{
			microNutrientStoreIndex = 0;
		}
		microNutrientStore[microNutrientStoreIndex] = microNutrient; 
	}

	// Use this for initialization
	void Start () 
	{
		oldShowInfoText = -1;


		infoTexts[0] = "micro_nutrients_apoptosis_0"; 
		infoTexts[1] = "micro_nutrients_apoptosis_1";
		infoTexts[2] = "micro_nutrients_apoptosis_2";
		infoTexts[3] = "micro_nutrients_apoptosis_3";


		pauseIVar = CSInterface.ConnectToVariable("pauseScene");
		resetIVar = CSInterface.ConnectToVariable("resetScene");
		showMessageBoxIVar = CSInterface.ConnectToVariable("showMessageBox");
		hideMessageBoxIVar = CSInterface.ConnectToVariable("hideMessageBox");
		infoBoxTextSetterIVar = CSInterface.ConnectToVariable("infoBoxTextSetter");
		microNutrientChangedIVar = CSInterface.ConnectToVariable("microNutrient_sliderValueChanged");

		microNutrientStore = new float[microNutrientStoreLength];

		microNutrientIVar = CSInterface.ConnectToVariable("microNutrient_sliderValue");

		controlWanderZelleApoptose = GetComponent<ControlWanderZelleApoptose>(); 

		MegaModifyObject[] objMods;
		objMods = uebergangsRootObject.GetComponentsInChildren<MegaModifyObject>(); 
		uebergangsObjekteLength = objMods.Length;
		uebergangsObjekte = new ApoptoseMegaAnimationObject[uebergangsObjekteLength]; 
		for(i = 0; i < uebergangsObjekteLength; i++)
		{
			uebergangsObjekte[i] = new ApoptoseMegaAnimationObject(objMods[i].gameObject, 0); 
		}


		objMods = wachstumsRootObject.GetComponentsInChildren<MegaModifyObject>(); 
		wachstumsObjekteLength = objMods.Length;
		wachstumsObjekte = new ApoptoseMegaAnimationObject[wachstumsObjekteLength]; 
		for(i = 0; i < wachstumsObjekteLength; i++)
		{
			wachstumsObjekte[i] = new ApoptoseMegaAnimationObject(objMods[i].gameObject, 0); 
		}


		objMods = metastasenTeilungRootObject.GetComponentsInChildren<MegaModifyObject>(); 
		metastasenObjekteLength = objMods.Length;
		metastasenObjekte = new ApoptoseMegaAnimationObject[metastasenObjekteLength]; 
		for(i = 0; i < metastasenObjekteLength; i++)
		{
			metastasenObjekte[i] = new ApoptoseMegaAnimationObject(objMods[i].gameObject, 0); 
		}

		objMods = krebszellenRootObject.GetComponentsInChildren<MegaModifyObject>(); 
		krebszellenObjekteLength = objMods.Length;
		krebszellenObjekte = new ApoptoseMegaAnimationObject[krebszellenObjekteLength]; 
		for(i = 0; i < krebszellenObjekteLength; i++)
		{
			krebszellenObjekte[i] = new ApoptoseMegaAnimationObject(objMods[i].gameObject, 0); 
		}

		cappilar1PointCaches = cappilar1RootObject.GetComponentsInChildren<MegaPointCache>();
		cappilar2PointCaches = cappilar2RootObject.GetComponentsInChildren<MegaPointCache>();

		wanderzelle = new ApoptoseMegaAnimationObject(wanderzelleObject, 0); 

		state = STATES.START;

		waitForDeath = 4f;

	}
	
	// Update is called once per frame
	void Update () 
	{
		
		// Reset already sets the state to START, and the START case calls Reset again on its first
		// step. Zeroing delayedMicroNutrient makes the smoothed value climb from zero instead of
		// keeping its old level.
		if(resetIVar.GetFunctionCall())
		{
			Reset();
			state = STATES.START;
			microNutrientIVar.SetFunctionCall();
			controlWanderZelleApoptose.Reset();
			delayedMicroNutrient = 0f;
		}

		microNutrient = microNutrientIVar.GetFloat(); 


		//------------ TIPPFENSTER -----------
		if(microNutrientChangedIVar.GetFunctionCall())
		{
			
			// Uses the raw 0–100 slider value read just above. For example, 65 is not below 50 but
			// is below 70, so it picks tip index 1.
			if(microNutrient < 50f)
			{
				showInfoText = 0;
			}
			else if(microNutrient < 70f)
			{
				showInfoText = 1;
			}
			else if(microNutrient < 85f)
			{
				showInfoText = 2;
			}
			else
			{
				showInfoText = 3;
			}
			
			// A tip is sent only when its band changes, or when the changed variable's boolean is
			// set; that boolean is then cleared so the send fires once.
			if((oldShowInfoText != showInfoText || microNutrientChangedIVar.GetBoolean() == true))
			{
				microNutrientChangedIVar.SetBoolean(false);
				oldShowInfoText = showInfoText;
				
				infoBoxTextSetterIVar.SetString(infoTexts[showInfoText]); 
				infoBoxTextSetterIVar.SetFunctionCall(); 
				
			}
		}
		//------------------------------------

		

		microNutrient = microNutrientIVar.GetFloat()/100f; 
		// Edge detection through oldPause means the cell blocks and kollagenase are toggled only
		// on transitions. The early return freezes smoothing, fades and the state machine while
		// paused.
		if(pauseIVar.GetBoolean()) 
		{
			if(!oldPause)
			{
				oldPause = true; 
				SetPauseOnCellBlocks(true);
				kollagenaseLittle.DoPause(true);
			}
			return; 

		}
		else
		{
			if(oldPause)
			{
				oldPause = false;
				SetPauseOnCellBlocks(false);
				kollagenaseLittle.DoPause(false);
			}
		}








		// Reads slot index+1, the oldest entry, so the input lags by microNutrientStoreLength-1
		// fixed steps. It then moves a fraction min(deltaTime,1) toward that value; a 0.02 s frame
		// closes 2% of the gap.
		delayedMicroNutrient += ( microNutrientStore[(microNutrientStoreIndex + 1) % microNutrientStoreLength ] - delayedMicroNutrient)* Mathf.Min(Time.deltaTime,1.0f) * 1.0f; 

		// If the delayed value is half of CFG.optimalLevel, the speed is 1 - 0.5 = 0.5.
		animationSpeed = delayedMicroNutrient  >= CFG.optimalLevel ? 0f : 1 - delayedMicroNutrient  / CFG.optimalLevel; 

		// Lerp clamps its factor to 0–1, so the collagen level stays between the configured min
		// and max.
		actualCollagen = Mathf.Lerp(CFG.kollagenMinPercent, CFG.kollagenMaxPercent, delayedMicroNutrient);

		// The small and large collagen fades split actualCollagen by collagenBlend: at a blend of
		// 0.25 the small one gets 75% and the large one 25%.
		kollagenSmall.renderer.material.SetFloat("_fade2", actualCollagen*(1-collagenBlend)*(1-kollagenDeathTime)); 
		kollagenLarge.renderer.material.SetFloat("_fade2", actualCollagen*collagenBlend*(1-kollagenDeathTime)); 

		// Parsed as (speed > 0 && !death) || waitForDeath > 0. Once death is set, only the
		// remaining grace time keeps the animations running, and that time runs out only while the
		// speed is zero.
		if(animationSpeed > 0 && !death || waitForDeath > 0)
		{
			AnimationsAblauf();

			if(animationSpeed == 0)
			{
				waitForDeath -= Time.deltaTime;
			}

		}
		else
		{

			// Death stays set until Reset. The message box is triggered only if it is not already
			// showing.
			death = true;
			if(!showMessageBoxIVar.GetBoolean())
			{
				showMessageBoxIVar.SetFunctionCall();
			}
			controlWanderZelleApoptose.SetDeath(); 

			//Did everything collapse?
			bool completeCollaps = true;

			// Collapse is called on every object each frame, with no early exit. The flag stays
			// true only if every call reports completion.
			for(i = 0; i < krebszellenObjekteLength; i++)
			{
				if(!krebszellenObjekte[i].Collapse())
				{
					completeCollaps = false; 
				}
			}

			for(i = 0; i < uebergangsObjekteLength; i++)
			{
				if(!uebergangsObjekte[i].Collapse())
				{
					completeCollaps = false; 
				}
			}

			for(i = 0; i < wachstumsObjekteLength; i++)
			{
				if(!wachstumsObjekte[i].Collapse())
				{
					completeCollaps = false; 
				}
			}

			for(i = 0; i < metastasenObjekteLength; i++)
			{
				if(!metastasenObjekte[i].Collapse())
				{
					completeCollaps = false; 
				}
			}

			if(!wanderzelle.Collapse())
			{
				completeCollaps = false;
			}

			// Clamped so the collagen fade stays between 0 and 1.
			kollagenDeathTime = Mathf.Clamp01(kollagenDeathTime + Time.deltaTime);

			// The capillary times count down to 0 from the 12 and 15 that Reset sets, and they are
			// written to every capillary point cache below.
			cappilar1Time = Mathf.Max(0f, cappilar1Time - Time.deltaTime);
			cappilar2Time = Mathf.Max(0f, cappilar2Time - Time.deltaTime);

			if(completeCollaps) 
			{
				kollagenaseLittle.noCancer = true;
			}

			foreach(MegaPointCache pc in cappilar1PointCaches)
			{
				pc.time = cappilar1Time;
				pc.GetComponent<MegaModifyObject>().enabled = true;  
			}

			foreach(MegaPointCache pc in cappilar2PointCaches)
			{
				pc.time = cappilar2Time;
				pc.GetComponent<MegaModifyObject>().enabled = true;  
			}


		}
	}

	/// <summary>
	/// Looks up the point caches on each call, which happens only on pause transitions, and stops
	/// or restarts their playback.
	/// </summary>
	private void SetPauseOnCellBlocks(bool pause)
	{
		MegaPointCache[] cells1 = zellblockLinksRoot.GetComponentsInChildren<MegaPointCache>();
		MegaPointCache[] cells2 = zellblockRechtsRoot.GetComponentsInChildren<MegaPointCache>();

		foreach(MegaPointCache pc in cells1)
		{
			pc.animated = !pause;
		}

		foreach(MegaPointCache pc in cells2)
		{
			pc.animated = !pause; 
		}
	}

	/// <summary>
	/// Each call performs one step of the sequence. The modifier-switch states last a single frame,
	/// the delay and collagen blend run on unscaled time, and the transition and growth stages run
	/// on time scaled by animationSpeed.
	/// </summary>
	private void AnimationsAblauf()
	{
		switch(state)
		{
		case STATES.START:

			Reset();
			state = STATES.DEACTIVATE_MODIFIER;
			break;

		case STATES.DEACTIVATE_MODIFIER: 

			for(i = 0; i < wachstumsObjekteLength; i++)
			{
				wachstumsObjekte[i].DeActivateModifier();
			}
			
			foreach(MegaPointCache pc in cappilar1PointCaches)
			{
				pc.GetComponent<MegaModifyObject>().enabled = false;  
			}
			
			foreach(MegaPointCache pc in cappilar2PointCaches)
			{
				pc.GetComponent<MegaModifyObject>().enabled = false;  
			}

			state = STATES.PRE_DELAY; 
			break;


		// Counts down real time, not speed-scaled time. When it expires it enables the transition
		// modifiers.
		case STATES.PRE_DELAY: 
			actualPreDelay -= Time.deltaTime; 
			if(actualPreDelay <= 0)
			{
				state = STATES.ZELL_UEBERGANG;

				for(i = 0; i < uebergangsObjekteLength; i++)
				{
					uebergangsObjekte[i].ActivateModifier();
				}
			}
			break;


		case STATES.ZELL_UEBERGANG:
			animationTime += Time.deltaTime*animationSpeed; 
			if(animationTime >= uebergangsAnimDuration)
			{
				animationTime = 0;
				state = STATES.DEACTIVATE_UEBERGANG_ANIMATION; 
				for(i = 0; i < wachstumsObjekteLength; i++)
				{
					wachstumsObjekte[i].ActivateRenderer();
					wachstumsObjekte[i].ActivateModifier(); 
				}
			}
			for(i = 0; i < uebergangsObjekteLength; i++)
			{
				// On the switching frame the state has already changed and animationTime is back
				// at 0. Passing the duration pins the transition objects at their final pose.
				uebergangsObjekte[i].SetTime(state == STATES.ZELL_UEBERGANG ? animationTime : uebergangsAnimDuration);
			}
			break;


		case STATES.DEACTIVATE_UEBERGANG_ANIMATION:
			for(i = 0; i < uebergangsObjekteLength; i++)
			{
				uebergangsObjekte[i].DeActivateModifier();
			}
			state = STATES.ZELL_WACHSTUM;
			break;


		// Sets the time before the end check, so the last frame applies a time at or past
		// wachstumsAnimDuration.
		case STATES.ZELL_WACHSTUM:
			animationTime += Time.deltaTime * animationSpeed; 
			for(i = 0; i < wachstumsObjekteLength; i++)
			{
				wachstumsObjekte[i].SetTime(animationTime);
			}
			if(animationTime >= wachstumsAnimDuration)
			{
				animationTime = 0;
				state = STATES.COLLAGEN_BLEND; 
				for(i = 0; i < wachstumsObjekteLength; i++)
				{
					wachstumsObjekte[i].DeActivateModifier();
				}
				
				kollagenLarge.renderer.enabled = true; 
			}
			break;


		case STATES.COLLAGEN_BLEND: 
			animationTime+=Time.deltaTime; 
			if(animationTime >= kollagenBlendDuration)
			{
				collagenBlend = 1.0f;
				state = STATES.LEERLAUF;
				kollagenSmall.renderer.enabled = false;
			}
			else
			{
				// With the default 2 s duration, 0.5 s in gives a blend of 0.25. The value is also
				// passed to the ControlWanderZelleApoptose component.
				collagenBlend = animationTime/kollagenBlendDuration; 
			}
			controlWanderZelleApoptose.collagenBlend = collagenBlend;
			break;

		case STATES.LEERLAUF: 
			break;
		}
	}

	/// <summary>
	/// Restores the start layout: growth objects and the wanderzelle are hidden, transition
	/// modifiers are on, only the small collagen is shown, and the grace time and capillary times
	/// are restored.
	/// </summary>
	private void Reset()
	{

		if(showMessageBoxIVar.GetBoolean())
		{
			hideMessageBoxIVar.SetFunctionCall();
		}

		waitForDeath = 4f;

		kollagenaseLittle.noCancer = false;

		cappilar1Time = 12f;
		cappilar2Time = 15f;

		// A new zeroed buffer makes the delayed nutrient read zeros until FixedUpdate has refilled
		// all slots.
		microNutrientStore = new float[microNutrientStoreLength];

		death = false;

		actualPreDelay = preDelay; 

		foreach(MegaPointCache pc in cappilar1PointCaches)
		{
			pc.time = cappilar1Time;
			pc.GetComponent<MegaModifyObject>().enabled = true;  
		}
		
		foreach(MegaPointCache pc in cappilar2PointCaches)
		{
			pc.time = cappilar2Time;
			pc.GetComponent<MegaModifyObject>().enabled = true;  
		}

		for(i = 0; i < krebszellenObjekteLength; i++)
		{
			krebszellenObjekte[i].Reset();
		}
		for(i = 0; i < uebergangsObjekteLength; i++)
		{
			uebergangsObjekte[i].Reset();
			uebergangsObjekte[i].ActivateModifier();
		}
		for(i = 0; i < wachstumsObjekteLength; i++)
		{
			wachstumsObjekte[i].Reset();
			wachstumsObjekte[i].DeActivateRenderer();
		}
		for(i = 0; i < metastasenObjekteLength; i++)
		{
			metastasenObjekte[i].Reset();
		}

		wanderzelle.Reset();
		wanderzelle.DeActivateRenderer();

		animationTime = 0;

		collagenBlend = 0;
		controlWanderZelleApoptose.collagenBlend = 0;
		kollagenSmall.renderer.enabled = true;
		kollagenLarge.renderer.enabled = false;

		kollagenDeathTime = 0f;


	}
}
