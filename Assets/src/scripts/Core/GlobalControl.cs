/*
 * Per-scene bootstrap and frame loop for the core. Awake resets static UI and input state, clears
 * event listeners, loads languages, adds scene-dependent components and builds the core
 * background, camera and modules. Update handles the presentation-mode first click, the
 * player-prefs reset, welcome and notification screens and the Escape quit box. Static fields
 * carry pause, platform and presentation state to other code.
 */
using UnityEngine;

public class GlobalControl : EventDispatcher
{
	static public bool isMobile;
	static public bool isPaused;
	static public bool sound = true;
	static public GameObject instanceGameObject;
	static public bool presentationMode;
	
	public bool restartSceneByGlobalControl = true;

	static public GlobalControl instance;
	
	static bool loadingExternalLanguages;

  
	/// <summary>
	/// Background and camera prefabs are parented to this object, then modules load beneath it.
	/// </summary>
	void BuildCoreObject(){
		// the core background
		
		GameObject background = Instantiate(ResourceSupplier.LoadResource("core/global/background",typeof(GameObject)) as GameObject) as GameObject;
		background.transform.parent = transform;


		// the core camera

		GameObject coreCamera = Instantiate( ResourceSupplier.LoadResource("core/global/coreCamera",typeof(GameObject)) as GameObject) as GameObject;
		coreCamera.transform.parent = transform;
		
		CoreModules.LoadModules(transform);

	}
	
	/// <summary>
	/// Static, so it survives scene reloads: only the first click of the run unpauses presentation
	/// mode.
	/// </summary>
	static bool waitForFirstClick = true;
	
	/// <summary>
	/// Awake clears this flag; when it is set later, Update wipes all prefs once and reinitializes
	/// Settings so defaults reload.
	/// </summary>
	public bool deletePlayerPrefs;
	public void Awake(){
		// Presentation mode starts paused until the first left click.
		if(presentationMode && waitForFirstClick){
			isPaused = true;
		}
		
		deletePlayerPrefs = false;
		
		isMobile = (Application.platform == RuntimePlatform.Android) || (Application.platform == RuntimePlatform.IPhonePlayer);
		
		Settings.Init();
		Layout.Init();
		OptionsMenu.Init();
		
		TextObject.Reset();
		GUIObject.Reset();
		UserInteraction.Reset();
		InfoBox.ResetBoxData();
		Marker.ResetLists();
		
		// Removes listeners left by the previous scene; the restart listener must be added after
		// the clear or it would be wiped. Background, instantiated below, registers its own
		// listener later in Start.
		EventDispatcher.ClearListeners();
		EventDispatcher.AddEventListener(SceneEvent.RESTART_SCENE, RestartScene);
		
		Language.LoadLanguages();
		
		// Expects the "core_system" term to exist with at least one content and paragraph.
		LanguageTermContent lc = Language.actualCoreLanguage.GetTerm("core_system").contents[0];
		lc.paragraphs[0].needsEditing = true;
		
		// Start options override the presentation-mode pause set above.
		if(StartOptions.currentOptions != null)
			isPaused = StartOptions.currentOptions.paused;
		
		CreateComponents();
		instance = this;
		instanceGameObject = this.gameObject;
		
		this.BuildCoreObject();
		
		
		GlobalLightSettings.Init();
	}
	
	public void CreateComponents() {

		// The loading scene gets only LoadingScene; the other scene components are skipped.
		if(Application.loadedLevelName == SceneManager.loadingSceneName) {
			gameObject.AddComponent<LoadingScene>();
			
		}
		else
		{
		
			if(CoreDebug.showDebugWindow) gameObject.AddComponent<CoreDebug>();
			
			gameObject.AddComponent<UserInteraction>();
			
			// The welcome screen is requested unless it was already shown, was dismissed through
			// the stored pref, or presentation mode is on.
			if(!WelcomeScreen.wasShown && !PlayerPrefsX.GetBool("dontShowWelcomeScreenV2") && !presentationMode)
				WelcomeScreen.requestToShow = true;
			
			gameObject.AddComponent<UserInputInfo>();
			
			// A scene outside the scene structure that isn't the tutorial gets no info box,
			// navigator, tutorial or thumbnail creator.
			if(!Tutorial.isTutorialScene && !SceneManager.CheckScenePosition()){
				Debug.Log("this is a external startScene (not in scene sctructure)");
			}
			else
			{
				gameObject.AddComponent<MainInfoBox>();
				gameObject.AddComponent<Navigator>();
				
				if(Tutorial.isTutorialScene)
					gameObject.AddComponent<Tutorial>();
				else
					gameObject.AddComponent<ThumbnailCreator>();
				
			}
		}

		
	}
	
	public void Update(){

		if(presentationMode && waitForFirstClick && Input.GetMouseButtonDown(0)){
			waitForFirstClick = false;
			isPaused = false;
		}
		
		if(deletePlayerPrefs)
		{
			PlayerPrefs.DeleteAll();
			deletePlayerPrefs = false;
			Settings.Init();
		}
		
		Settings.Update();
		
		if(Application.loadedLevelName != SceneManager.loadingSceneName) {
			// While the welcome screen is requested, no notification is added; news also waits for
			// any active update notification.
			if(WelcomeScreen.requestToShow)
			{
				gameObject.AddComponent<WelcomeScreen>();
			}
			else
			{
				if(UpdateNotification.notificationRequest && !WelcomeScreen.isActive)
					gameObject.AddComponent<UpdateNotification>();
				
				if(NewsNotification.notificationRequest && !WelcomeScreen.isActive && !UpdateNotification.isActive)
					gameObject.AddComponent<NewsNotification>();
			}

		}
		
		// Escape toggles the quit box, closing it if present; the web player is excluded.
		if(Input.GetKeyDown( KeyCode.Escape ) && !Application.isWebPlayer)
		{
			MessageBoxQuit mbq = GetComponent<MessageBoxQuit>();
			if( mbq == null )
				gameObject.AddComponent<MessageBoxQuit>();
			else
				mbq.Close();
		}
		
		CoreDebug.CheckForDebug();
		
		// Once external languages finish loading, the scene components are created again.
		if(loadingExternalLanguages && Language.languagesLoaded){
			loadingExternalLanguages = false;
			CreateComponents();
		}

	}

	public void OnGUI2(){
		GUILayout.BeginHorizontal();
			if(presentationMode){
				if(InfoBoxLayout.DrawButton("End Presentation Mode"))
					presentationMode = false;
			}
			else
			{
				if(InfoBoxLayout.DrawButton("Start Presentation Mode"))
					presentationMode = true;
			}
		GUILayout.EndHorizontal();
	}
	
	/// <summary>
	/// Only acts when restartSceneByGlobalControl is set; reloads the current scene and clears the
	/// pause.
	/// </summary>
	void RestartScene(CoreEvent coreEvent)  {
		if(restartSceneByGlobalControl)
		{
			SceneManager.LoadNewScene(SceneManager.actualScene);
			isPaused = false;
		}
	}
	
	public const string xMLEditorSaveLocation = "http://intranet.studio.example/xmleditor_new/save.php";
	public const string xMLEditorLoadLocation = "http://intranet.studio.example/xmleditor_new/";
	public const string dataLocation = "http://intranet.studio.example/data/";
}
