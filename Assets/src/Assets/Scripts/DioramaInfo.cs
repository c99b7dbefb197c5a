using UnityEngine;

//holds scene structure for the current Diorama
//used to automaticaly generate the menu structure
//dialogue files must exist for the scenes in this hierarchy
public class DioramaInfo {
	//Only 24 nodes may be displayed on the menu screen!
	public const string version = "2.3";
	public const string dioramaName = "cancer";
	
	public const string SCENE_GROWTH = "scene_cancer_growth";
	public const string SCENE_ANGIOGINESIS = "scene_cancer_angiogenesis"; 
	public const string SCENE_METASTASIS= "scene_cancer_metastasis";
	public const string SCENE_APOPTOSIS = "scene_cancer_apoptosis"; 
	public const string SCENE_SOMATIC_CELL = "scene_somatic_cell";

	/// <summary>
	/// The start scene is the first node of sceneStructure.
	/// </summary>
	public const string startScene = SCENE_GROWTH;
	public const string homeScene = null;
	
	public static string[] supportedLanguages = { "english",
												"dutch",
												"french",
												"german",
												"greek",
												"italian",
												"polish",
												"romanian",
												"russian",
												"spanish",
												"hungarian",
												"turkish"};
	/// <summary>
	/// This must match an entry of supportedLanguages.
	/// </summary>
	public static string startLanguage = "english";
	/// <summary>
	/// A single row of four nodes, counting toward the 24-node menu limit; each link passes the
	/// same scene constant for both arguments.
	/// </summary>
	public static SceneTermLink[,] sceneStructure = new SceneTermLink[,]
        {{
												new SceneTermLink(SCENE_GROWTH, SCENE_GROWTH),
												new SceneTermLink(SCENE_ANGIOGINESIS, SCENE_ANGIOGINESIS),
												new SceneTermLink(SCENE_METASTASIS, SCENE_METASTASIS),
												new SceneTermLink(SCENE_APOPTOSIS, SCENE_APOPTOSIS),
		}};
}
