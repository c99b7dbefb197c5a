/*
 * Runs the metastasis scene as a per-frame state machine driven by the micro-nutrient slider.
 * Start wraps the cancer cells, wandering cells, both collagen objects and both capillary sets,
 * builds the capillary timers and calls Reset; Update then moves through DEACTIVATE_MODIFIER and
 * ZELL_WACHSTUM to LEERLAUF. Each Update reads the pause and slider values and maps the delayed
 * slider to the collagen fade and pacman count. It switches into APOPTOSE once both slider values
 * reach 85. Apoptose collapses cells and collagen and rewinds the capillaries until all finish,
 * and the scene then waits at SZENENENDE for ResetScene.
 */
using UnityEngine;

public class MetastaseSceneControl : SceneController
{
    private CSInterfaceVariable intermezzoActiveIVar;
    private CSInterfaceVariable appoptosisActiveIVar;
    private bool pauseScene;
    private float microNutrient;
    /// <summary>
    /// The delayed slider value sets the collagen fade and pacman count, while the immediate value
    /// only gates the apoptosis trigger.
    /// </summary>
    protected float delayedMicroNutrient;

    // =================================== COLLAGEN =================================================
    public GameObject collagenNetObject;
    public GameObject collagenTuchObject;
    protected Collagen collagenNet;
    private Collagen collagenTuch;
    /// <summary>
    /// Fade applied to collagenNet while the scene is not collapsing; it is updated only while
    /// delayedMicroNutrient is below 70.
    /// </summary>
    private float actualMaxCollagen;

    // =================================== CANCER CELLS =================================================
    public GameObject cancerCellsRootObject;
    public GameObject[] wanderZellenObjects;
    private GameObject wanderZelleRootObject;
    private CancerCell[] cancerCells;
    private int cancerCellCount;
    public STATES state;
    public GameObject pacmanAndLysinEmitter;
    private float numPacmansMultiplierBySlider;
    private int startNumPacmans = 500;

    // =================================== CAPPILARIES =================================================
    public GameObject cappilary1RootObject;
    public GameObject cappilary2RootObject;
    public Animation cappilary1CenterAnimation;
    public Animation cappilary2CenterAnimation;
    private AnimationState cappilary1CenterAnimationState;
    private AnimationState cappilary2CenterAnimationState;
    /// <summary>
    /// Seconds the capillary rewind waits after apoptosis starts; while it is positive the scene
    /// cannot end.
    /// </summary>
    private float actualCappilaryApoptosisPreDelay;

    private float cappilaryReverseSpeed = 0.3f;
    /// <summary>
    /// Ramp factor for the capillary rewind speed. It is set to 0 when apoptosis starts and raised
    /// by deltaTime up to 1, so the rewind eases in over one second.
    /// </summary>
    private float cappilaryReverseAnimationSpeed;
    private Cappilary[] cappilary1;
    private Cappilary[] cappilary2;
    public Marker cappilaryMarker;


    // =================================== sonstige =================================================
    private PointCacheAnimationTime actualPointCacheAnimationTime;
    private PointCacheAnimationTime[] actualPointCacheAnimationTimes;
    private PointCacheAnimationTime[] actualCappilaryPointCacheAnimationTimes;
    protected float actualPointCacheTime;
    private float normalSpeed = 1.0f;
    /// <summary>
    /// Shared loop counter for Start, InitCappilaries and Reset; these loops run one after another.
    /// </summary>
    protected int i;
    protected float actualSpeed;
    public KollagenaseAnim kollagenaseLittle;
    /// <summary>
    /// Apoptose sets this again each frame before collecting results, and an ApoptoseHook override
    /// can clear it to hold the scene open.
    /// </summary>
    protected bool allDead = true;
    public ControlWanderZelle controlWanderZelle;
    public Marker zoomMarker;
    private bool markerHidden;
    private bool apoptosis;
    public MegaModifyObject intermezzoZelle;
    public MegaModifyObject intermezzoTuch;
    public Marker cancerCellMarker;
    public Marker collagenMarker;
    public Marker pacmanMarker;
    public Marker cancerCellEnteringMarker;
    public Marker cancerCellInBloodStreamMarker;

    // ======================================= FUNKTIONEN ============================================================================

    private Cappilary[] InitCappilaries(GameObject rootObject) // children : MegaModifyObject
    {
        // Each child holding a MegaModifyObject becomes one Cappilary; no such children give an
        // empty array.
        MegaModifyObject[] childrenModifyObjects = rootObject.GetComponentsInChildren<MegaModifyObject>();
        int childrenLength = childrenModifyObjects.Length;
        Cappilary[] cappilaries = new Cappilary[childrenLength];
        for (i = 0; i < childrenLength; i++)
        {
            cappilaries[i] = new Cappilary(childrenModifyObjects[i].gameObject);
        }
        return cappilaries;
    }

    public virtual void Start()
    {
        intermezzoActiveIVar = CSInterface.ConnectToVariable("intermezzoActive");
        appoptosisActiveIVar = CSInterface.ConnectToVariable("apoptosisActive");

        // cancer cells
        MegaModifyObject[] allObjects;
        allObjects = cancerCellsRootObject.GetComponentsInChildren<MegaModifyObject>();
        cancerCellCount = allObjects.Length;
        // One array holds the child cells first and the wandering cells after them, e.g. 12
        // children and 3 wandering cells give indices 0–11 and 12–14.
        cancerCells = new CancerCell[cancerCellCount + wanderZellenObjects.Length];
        for (i = 0; i < cancerCellCount; i++)
        {
            cancerCells[i] = new CancerCell(allObjects[i].gameObject, 0.0f);
        }
        for (i = 0; i < wanderZellenObjects.Length; i++)
        {
            cancerCells[i + cancerCellCount] = new CancerCell(wanderZellenObjects[i], 0.0f);
        }
        // From here cancerCellCount includes the wandering cells, so Reset loops over all of them.
        cancerCellCount += wanderZellenObjects.Length;

        // collagen
        collagenNet = new Collagen(collagenNetObject);
        // The net fades through _fade2, and its collapse noise peaks at five times the base
        // strength.
        collagenNet.fadeNum = 2;
        collagenNet.noiseMaxStrengthMultiplier = 5.0f;
        collagenTuch = new Collagen(collagenTuchObject);

        cappilary1 = InitCappilaries(cappilary1RootObject);
        cappilary2 = InitCappilaries(cappilary2RootObject);

        // Keeping each clip's AnimationState lets Reset and Apoptose set the center animation time
        // directly to match the point caches.
        cappilary1CenterAnimationState = cappilary1CenterAnimation[cappilary1CenterAnimation.clip.name];
        cappilary2CenterAnimationState = cappilary2CenterAnimation[cappilary2CenterAnimation.clip.name];

        actualCappilaryPointCacheAnimationTimes = new PointCacheAnimationTime[2];
        // The capillary timers cover 0–9 and 0–13 without easing; Reset puts them at their ends
        // and Apoptose runs them back to 0.
        actualCappilaryPointCacheAnimationTimes[0] = new PointCacheAnimationTime(0.0f, 9.0f, false);
        actualCappilaryPointCacheAnimationTimes[1] = new PointCacheAnimationTime(0.0f, 13.0f, false);

        // Nutrient emitters toward the capillaries stay off until apoptosis starts.
        NaehrstoffeZuKappilaren.emittersActive = false;

        // *******************************************************
        Reset();
    }

    public override void ResetScene(CoreEvent coreEvent)
    {
        base.ResetScene(coreEvent);
        // The next Update sees RESET and calls Reset, so the rewind happens inside the scene's own
        // frame loop.
        state = STATES.RESET;
        // Markers are shown again and the intermezzo modifiers stopped, matching markerHidden
        // being cleared in Reset.
        Marker.HideAllMarkers(false);
        intermezzoZelle.enabled = false;
        intermezzoTuch.enabled = false;
    }

    public virtual void Update()
    {
        pauseScene = GlobalControl.isPaused;
        microNutrient = MicroNutrientSlider.actualValue;
        delayedMicroNutrient = MicroNutrientSlider.delayedValue;

        // The small kollagenase animation stays hidden for as long as the intermezzo is active.
        kollagenaseLittle.hide = intermezzoActiveIVar.GetBoolean();

        // markerHidden records the last applied intermezzo state, so markers and intermezzo
        // modifiers change only on the frame the variable flips.
        if (intermezzoActiveIVar.GetBoolean() && !markerHidden)
        {
            markerHidden = true;
            Marker.HideAllMarkers(true);
            intermezzoZelle.enabled = true;
            intermezzoTuch.enabled = true;
        }
        else if (!intermezzoActiveIVar.GetBoolean() && markerHidden)
        {
            markerHidden = false;
            Marker.HideAllMarkers(false);
            intermezzoZelle.enabled = false;
            intermezzoTuch.enabled = false;
        }

        actualSpeed = pauseScene ? 0.0f : normalSpeed;

        // ***************** DELAY MICRONUTRIENS ***********************

        if (delayedMicroNutrient < 50) 
        {
            // Below 50 the collagen stays at its minimum and all 500 pacmans are emitted.
            actualMaxCollagen = CFG.kollagenMinPercent;
            numPacmansMultiplierBySlider = 1.0f;
        }
        else if (delayedMicroNutrient < 70) 
        {
            // Between 50 and 70 both values blend linearly; 60 gives cropPercent 0.5, collagen
            // halfway from the minimum to 1, and a multiplier of 0.55, which rounds to 275
            // pacmans.
            float cropPercent = (delayedMicroNutrient - 50)/20;
            actualMaxCollagen = CFG.kollagenMinPercent + (1.0f - CFG.kollagenMinPercent) * cropPercent;
            numPacmansMultiplierBySlider = 1 - (0.9f * cropPercent);
        }
        else if (delayedMicroNutrient >= 85) 
        {
            // From 70 up to 85 no branch runs, so both values keep their previous settings.
            // Apoptosis needs the immediate value at 85 too, so a delayed value that is still high
            // after the slider is lowered does nothing.
            if (microNutrient >= 85) {
                numPacmansMultiplierBySlider = 0.0f;
                if (!apoptosis) 
                {
                    // The apoptosis flag makes this setup run once per reset. It starts the rewind
                    // ramp at 0, turns the nutrient emitters on and stops spawning on the Emmiter
                    // object. It also locks the slider and switcher and moves to APOPTOSE.
                    apoptosis = true;
                    cappilaryReverseAnimationSpeed = 0.0f;
                    NaehrstoffeZuKappilaren.emittersActive = true;
                    GameObject.Find("Emmiter").SendMessage("SetDoSpawn", false);
                    appoptosisActiveIVar.SetBoolean(true);
                    zoomMarker.close = true;
                    MicroNutrientSlider.instance.disabled = true;
                    MicroNutrientSwitcher.instance.disabled = true;
                    state = STATES.APOPTOSE;
                }
            }
        }

        // This is recomputed every frame, so the pacman marker reopens if the delayed value drops
        // below 85.
        pacmanMarker.close = (delayedMicroNutrient >= 85);

        if (state != STATES.APOPTOSE && state != STATES.SZENENENDE)
        {
            // This write is skipped while collapsing or ended so it does not overwrite the fade
            // that Collagen.Collapse is driving down.
            collagenNet.SetFade(actualMaxCollagen);
        }
        ParticleBillboardStarEmitter.numPacmans = Mathf.RoundToInt(startNumPacmans * numPacmansMultiplierBySlider);

        switch (state)
        {
            case STATES.RESET:
                Reset();
                break;

            case STATES.DEACTIVATE_MODIFIER:
                // DEACTIVATE_MODIFIER only holds the scene for one frame after Reset.
                state = STATES.ZELL_WACHSTUM;
                break;
            case STATES.ZELL_WACHSTUM:
                ZellWachstum();
                break;
            case STATES.APOPTOSE:
                Apoptose();
                break;
            case STATES.SZENENENDE:
                // Once the scene has ended, it asks the info box to highlight the reset button
                // every frame.
                MainInfoBox.instance.highlightResetButton = true;
                break;
            case STATES.LEERLAUF:
                break;
            default:
                break;
        }
        
    }

    /// <summary>
    /// Rewinds every part of the scene: cells, both collagen objects shown again, slider and
    /// switcher unlocked, markers reopened and capillaries at the end of their timers. It also
    /// points the pacman emitter at the collagen net for collisions. The state is left at
    /// DEACTIVATE_MODIFIER, so the following Updates go on to ZELL_WACHSTUM.
    /// </summary>
    protected virtual void Reset()
    {
        // Cancer Cells
        for (i = 0; i < cancerCellCount; i++)
        {
            cancerCells[i].Reset();
        }

        // =================================== COLLAGEN =================================================
        collagenNet.Reset();
        collagenNet.ActivateRenderer();

        collagenTuch.Reset();
        collagenTuch.ActivateRenderer();

        if (MicroNutrientSlider.instance) {
            MicroNutrientSlider.instance.ResetSlider();
        }

        if (MicroNutrientSwitcher.instance) {
            MicroNutrientSwitcher.instance.disabled = false;
        }

        

        state = STATES.DEACTIVATE_MODIFIER;
        apoptosis = false;
        kollagenaseLittle.noCancer = false;
        controlWanderZelle.InitGame();
        
        NaehrstoffeZuKappilaren.emittersActive = false;

        // =================================== CAPPILARIES ==============================================
        Cappilary.ResetCappilaries(cappilary1);
        Cappilary.ResetCappilaries(cappilary2);

        // reverse animation
        actualCappilaryPointCacheAnimationTimes[0].actualTime = actualCappilaryPointCacheAnimationTimes[0].endTime;
        actualCappilaryPointCacheAnimationTimes[1].actualTime = actualCappilaryPointCacheAnimationTimes[1].endTime;
        Cappilary.SetCappilariesPointCacheTime(cappilary1, actualCappilaryPointCacheAnimationTimes[0].actualTime);
        Cappilary.SetCappilariesPointCacheTime(cappilary2, actualCappilaryPointCacheAnimationTimes[1].actualTime);
        cappilary1CenterAnimationState.time = actualCappilaryPointCacheAnimationTimes[0].actualTime;
        cappilary2CenterAnimationState.time = actualCappilaryPointCacheAnimationTimes[1].actualTime;


        // ==============
        // Pacmann Control
        pacmanAndLysinEmitter.SendMessage("SetCollisionObject", collagenNet.gameObject);
        // Fixed tiling for the net's main and bump maps, 1.5 across and 3 along.
        collagenNetObject.renderer.material.SetTextureScale("_MainTex", new Vector2(1.5f, 3.0f));
        collagenNetObject.renderer.material.SetTextureScale("_BumpMap", new Vector2(1.5f, 3.0f));
        appoptosisActiveIVar.SetBoolean(false);

        cappilaryMarker.close = false;
        markerHidden = false;

        cancerCellMarker.close = false;
        collagenMarker.close = false;
    }

    protected virtual void ZellWachstum()
    {
        // The base growth step goes straight to LEERLAUF; a subclass can override it.
        state = STATES.LEERLAUF;
    }

    protected virtual void Apoptose()
    {
        // While paused nothing advances, including the capillary rewind.
        if (GlobalControl.isPaused)
        {
            return;
        }
        kollagenaseLittle.noCancer = true;
        // During the intermezzo the collapse is held, but noCancer is already set above.
        if (intermezzoActiveIVar.GetBoolean())
        {
            return;  // nice intermezzo!
        }

        allDead = true;
        // Every Collapse is called each frame with no early exit, so all cells and both collagen
        // objects advance together, and any unfinished one keeps allDead false.
        foreach (CancerCell cancerCell in cancerCells)
        {
            if (!cancerCell.Collapse())
            {
                allDead = false;
            }
        }
        if (!collagenNet.Collapse())
        {
            allDead = false;
        }
        if (!collagenTuch.Collapse())
        {
            allDead = false;
        }

        // The markers are closed once, on the first frame everything has collapsed.
        if (allDead && !cancerCellMarker.close) {
            cancerCellMarker.close = true;
            collagenMarker.close = true;
            cancerCellEnteringMarker.close = true;
            cancerCellInBloodStreamMarker.close = true;
        }

        // reverse animation
        if (actualCappilaryApoptosisPreDelay > 0.0f)
        {
            actualCappilaryApoptosisPreDelay -= Time.deltaTime;
            allDead = false;
        }
        else
        {
            // The rewind speed is 0.3 times the ramp, so after the first second a timer loses 0.3
            // per second; the 9-unit timer takes about 30 seconds in total and the 13-unit one
            // about 44.
            cappilaryReverseAnimationSpeed = Mathf.Min(cappilaryReverseAnimationSpeed + Time.deltaTime, 1.0f);
            actualPointCacheAnimationTime = actualCappilaryPointCacheAnimationTimes[0];
            // Setting the state time and calling Play every frame keeps the center animation on
            // the same moment as the rewinding point caches.
            cappilary1CenterAnimationState.time = actualPointCacheAnimationTime.actualTime;
            cappilary1CenterAnimation.Play();


            // ReverseUpdate returns true only once the timer sits at 0, so a capillary that is
            // still rewinding blocks the scene end.
            if (!actualPointCacheAnimationTime.ReverseUpdate(cappilaryReverseSpeed * cappilaryReverseAnimationSpeed))
            {
                allDead = false;
            }
            Cappilary.SetCappilariesPointCacheTime(cappilary1, actualPointCacheAnimationTime.actualTime);


            actualPointCacheAnimationTime = actualCappilaryPointCacheAnimationTimes[1];
            cappilary2CenterAnimationState.time = actualPointCacheAnimationTime.actualTime;
            cappilary2CenterAnimation.Play();

            if (!actualPointCacheAnimationTime.ReverseUpdate(cappilaryReverseSpeed*cappilaryReverseAnimationSpeed))
            {
                allDead = false;
            }
            Cappilary.SetCappilariesPointCacheTime(cappilary2, actualPointCacheAnimationTime.actualTime);
        }
        // This checks the timer used last, the 13-unit one once the rewind block has run, so the
        // marker closes in the last 1.5 units of its rewind.
        if (!cappilaryMarker.close && actualPointCacheAnimationTime.actualTime < 1.5f)
        {
            cappilaryMarker.close = true;
        }

        // The hook runs before the end check, so an override can still keep allDead false.
        ApoptoseHook();
        if (allDead)
        {
            // From here Update only highlights the reset button until ResetScene sets RESET.
            state = STATES.SZENENENDE;
            cappilary1CenterAnimation.Stop();
            cappilary2CenterAnimation.Stop();
            NaehrstoffeZuKappilaren.emittersActive = false;
        }
    }

    protected virtual void ApoptoseHook() {
        
    }

    /// <summary>
    /// States in the order Update walks them; LEERLAUF idles until apoptosis starts.
    /// </summary>
    public enum STATES
    {
        RESET,
        DEACTIVATE_MODIFIER,
        ZELL_WACHSTUM,
        APOPTOSE,
        SZENENENDE,
        LEERLAUF
    }
}
