/*
 * Builds the apoptosis diorama on the shared wandering-cell setup, then adds two three-cell tumour
 * groups and one hide object each, fields that only ApoptoseSceneControl takes.
 */
using UnityEngine;

public static partial class Scenes
{
	static void Apoptosis()
	{
		Widgets();
		ApoptoseSceneControl c = WanderingCell<ApoptoseSceneControl>();
		c.cancerCellsTransTo3RootObject = Group("TumorTransTo3", "cancer_cell_trans_", 3);
		c.cancerCellsAni3RootObject = Group("TumorAni3", "cancer_cell_ani3_", 3);
		c.transTo3CellsToHide = new GameObject[] { Obj("TransTo3CellToHide", null, typeof(MeshRenderer)) };
		c.ani3CellsToHide = new GameObject[] { Obj("Ani3CellToHide", null, typeof(MeshRenderer)) };
	}
}
