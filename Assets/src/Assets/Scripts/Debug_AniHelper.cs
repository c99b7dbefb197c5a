/*
 * Previews animation poses by hand: each frame sets every cancer cell under cells to cellsStart
 * plus actualTime, and the collagen net to netStart plus actualTime.
 */
using UnityEngine;

public class Debug_AniHelper : MonoBehaviour {
	
	public GameObject cells;
	public GameObject net;
	
	public float cellsStart;
	public float netStart = 0;
	
	public float actualTime = 0;
	
	
	CancerCell[] cCells;
	
	Collagen coll;
	
	void Start () {
		cCells = CancerCell.InitCancerCells(cells);
		coll = new Collagen(net);

	}
	
	void Update () {
		CancerCell.SetCancerCellsPointCacheTime(
			cCells,
			cellsStart + actualTime
		);	
		
		coll.SetPointCacheTime(
			netStart + actualTime
		);	
		
	}
}
