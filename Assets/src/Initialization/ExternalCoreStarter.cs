using UnityEngine;

public class ExternalCoreStarter : MonoBehaviour
{

    public ExternalCoreStarter()
    {
    }

    public void Awake()
    {
        // Platform detection runs before the resets below and overwrites any earlier value.
        GlobalControl.isMobile = (
            Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.Android);

        // Note, that this can be run twice on edit pages because scripts are re-init after updates and because of not
        // running the whole timeline... this is not a Unity3D bug or any error of the framework, this is normal when running
        // Unity3D in edit mode (the game is not running in this mode)!

        Settings.Init();
        // Static registries and listeners are cleared here, so a repeated Awake starts from empty
        // state.
        Layout.Init();
        TextObject.Reset();
        GUIObject.Reset();
        UserInteraction.Reset();
        InfoBox.ResetBoxData();
        Marker.ResetLists();
        EventDispatcher.ClearListeners();


        Language.LoadLanguages();
    }

	public void Start ()
    {
		// Unity runs Start after Awake, so modules load only once the shared state has been reset.
		CoreModules.LoadModules(null);
	}

}
