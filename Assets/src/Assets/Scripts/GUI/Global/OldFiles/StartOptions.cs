using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// An intermediate container class for the <c>StartOptions</c>
/// </summary>
public class StartOptionsContainer
{
	/// <summary>
	/// The startOptions has to be here to be able to parse an xml with it
	/// </summary>
	[XmlElement("StartOptions")]
	public StartOptions startOptions;
}

/// <summary>
/// This class stores the initial values that control the beggining of the execution
/// of the diorama
/// </summary>
public class StartOptions
{
	/// <summary>
	/// These attribute names are the XML keys. After renaming one, files written with the old name
	/// no longer fill that field.
	/// </summary>
	[XmlAttribute("language")]
	public string language;
	[XmlAttribute("sceneName")]
	public string sceneName;
	[XmlAttribute("sound")]
	public bool sound;
	[XmlAttribute("displayMarkers")]
	public MarkerDisplayType displayMarkers;
	[XmlAttribute("paused")]
	public bool paused;
	
	[XmlAttribute("presentationMode")]
	public bool presentationMode;
	
	[XmlAttribute("cameraType")]
	public CoreCameraType cameraType;
	/// <summary>
	/// Vectors are not written directly. The string property next to each one carries it as text in
	/// the XML.
	/// </summary>
	[XmlIgnore]
	public Vector3 cameraCenter;
		[XmlAttribute("cameraCenter")]
		public string cameraCenterString
		{
			// Vector3.ToString rounds each component, so a value saved and read back can differ
			// slightly from the original.
			get { return cameraCenter.ToString(); }
			set { cameraCenter = GeometrySupplier.FromString(default(Vector3), value); }
		}
	[XmlIgnore]
	public Vector3 cameraRotation;
		[XmlAttribute("cameraRotation")]
		public string cameraRotationString
		{
			get { return cameraRotation.ToString(); }
			set { cameraRotation = GeometrySupplier.FromString(default(Vector3), value); }
		}
	[XmlIgnore]
	public Vector2 cameraDrag;
		[XmlAttribute("cameraDrag")]
		public string cameraDragString
		{
			get { return cameraDrag.ToString(); }
			set { cameraDrag = GeometrySupplier.FromString(default(Vector2), value); }
		}
	[XmlAttribute("cameraZoom")]
	public float cameraZoom;
	
	/// <summary>
	/// Stores information about how it has to started the initial scene because different views
	/// can use different starting options
	/// </summary>
	public static StartOptions currentOptions = null;

	/// <summary>
	/// Gets and set automatically all the parameters of the <c>StartOptions</c>, so that
	/// there is no pre-fixed settings
	/// </summary>
	public static StartOptionsContainer GetStartOptionsByCurrentState()
	{
		StartOptionsContainer startOptionsContainer = new StartOptionsContainer();
		
		StartOptions startOptions = new StartOptions();
		startOptions.sceneName = SceneManager.actualScene;
		
		startOptions.sound = GlobalControl.sound;
		startOptions.displayMarkers = Marker.displayMarkers;
		
		startOptions.presentationMode = GlobalControl.presentationMode;
		startOptions.paused = GlobalControl.isPaused;
		
		// Without a camera instance the camera fields and the language stay at their defaults, and
		// a null language is left out of the XML.
		if(CameraControl.instance!=null)
		{
			startOptions.cameraType = CameraControl.instance.cameraType;
			startOptions.cameraCenter = CameraControl.instance.center;
			startOptions.cameraRotation = CameraControl.instance.rotation;
			startOptions.cameraDrag = CameraControl.instance.drag;
			startOptions.cameraZoom = CameraControl.instance.zoom;
			
			startOptions.language = Language.actualLanguage.name;
		}
		
		startOptionsContainer.startOptions = startOptions;
		return startOptionsContainer;
	}
	
	/// <summary>
	/// Gets and start automatically all the start options
	/// </summary>
	public static void SetStartOptions(StartOptions options)
	{
		// Stored before anything is applied, so code running during the scene load can read the
		// options in force.
		currentOptions = options;
	
		GlobalControl.presentationMode = options.presentationMode;	
		GlobalControl.sound = options.sound;
		// The paused flag and the camera fields are not applied here.
		Language.SetActualLanguage(options.language);
		Marker.displayMarkers = options.displayMarkers;
		
		//If exists scene string reference, change to that scene
		if(!string.IsNullOrEmpty(options.sceneName))
		{
			Debugger.LogLow(" ko "+options.sceneName);
			SceneManager.LoadNewScene(options.sceneName);
		}
	}
}
