/*
 * Registers itself as the static instance, loads its normal and active switcher textures and sets
 * its XML ids, then runs the base Awake.
 */
using UnityEngine;

public class MicroNutrientSwitcher : WidgetSwitcher
{
	public static MicroNutrientSwitcher instance;
	
	public override void Awake ()
	{
		instance = this;
		contentTexture = ResourceSupplier.LoadResource("core/switcher/CellularMedicine", typeof(Texture2D)) as Texture2D;
		contentTextureActive = ResourceSupplier.LoadResource("core/switcher/CellularMedicineActive", typeof(Texture2D)) as Texture2D;

		xmlID = labelXMLID = "cellular_medicine";
		base.Awake ();
	}
}
