// Stands in for the MegaFiers mesh-modifier package (Asset Store): the base of all modifiers.
// The placeholder art has no vertices, so a modifier only keeps the values the code sets; MegaModifyObject
// runs ModLateUpdate of the enabled modifiers on its GameObject once a frame.
using UnityEngine;

public class MegaModifier : MonoBehaviour
{
	public bool ModEnabled = true;

	// Applies the modifier's current state for this frame (nothing to deform on placeholder meshes).
	public virtual void ModLateUpdate(MegaModContext mc)
	{
	}
}
