/*
 * Registers itself as the static instance, loads its normal and active switcher textures, and sets
 * its XML ids before the base Awake runs.
 */
using UnityEngine;

public class ConventionalMedicineSwitcher : WidgetSwitcher
{
	public static ConventionalMedicineSwitcher instance;
	
	public override void Awake ()
	{
		instance = this;
		contentTexture = ResourceSupplier.LoadResource("core/switcher/ConventionalMedicine", typeof(Texture2D)) as Texture2D;
		contentTextureActive = ResourceSupplier.LoadResource("core/switcher/ConventionalMedicineActive", typeof(Texture2D)) as Texture2D;

		xmlID = labelXMLID = "conventional_medicine";
		// Runs after the textures and ids are assigned, so base initialization sees them.
		base.Awake ();
	}
}
