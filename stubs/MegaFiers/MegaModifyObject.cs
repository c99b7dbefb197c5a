// Stands in for the MegaFiers mesh-modifier package (Asset Store): the component that runs the modifiers of its
// GameObject. While it is enabled it applies them every LateUpdate, after the scene scripts have set their values
// in Update; disabling it freezes them (point caches stop playing).
using UnityEngine;

public class MegaModifyObject : MegaModifiers
{
	void LateUpdate()
	{
		foreach (MegaModifier mod in GetComponentsInChildren<MegaModifier>())
		{
			if (mod.gameObject == gameObject && mod.ModEnabled)
			{
				mod.ModLateUpdate(modContext);
			}
		}
	}
}
