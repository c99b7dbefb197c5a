/*
 * Marks a component as added at runtime when its Start runs more than a second after launch; a
 * context menu toggles dont_show_restore.
 */
using UnityEngine;

[AddComponentMenu("Editing/PlaySave Component")]
public class PlaySaveComponent : MonoBehaviour 
{ 
	public int num_comp;
	public bool added_runtime;

	public bool always_save;
	public bool dont_show_restore;

	void Start() 
	{ 
		if (Time.realtimeSinceStartup > 1.0f)
		{ 
			added_runtime = true; 
		} 
	} 

	[ContextMenu("Don't show restore")]
	void AlwaysSave() { dont_show_restore = !dont_show_restore; }
}
