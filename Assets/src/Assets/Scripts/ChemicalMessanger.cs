/*
 * Sets up a particle emitter on its own GameObject and switches it on and off. Start finds the
 * target locators and the billboard object by name, adds a ParabolicMissilePacmanEmmiter with
 * fixed settings, and picks the target from cappilaryNr and cappilaryPart. Update copies the
 * static flag for its capillary into doSpawn every frame, so setting emitter1Active or
 * emitter2Active switches every instance for that capillary at once.
 */
using UnityEngine;

public class ChemicalMessanger : MonoBehaviour {


	/// <summary>
	/// These flags are shared by all instances: capillary 0 reads emitter1Active and capillary 1
	/// reads emitter2Active.
	/// </summary>
	public static bool emitter1Active = false;
	public static bool emitter2Active = false;

	/// <summary>
	/// Valid parts are 0 to 1 for capillary 0 and 0 to 2 for capillary 1. Other values leave
	/// EmitterTarget unset.
	/// </summary>
	public int cappilaryNr = 0;
	public int cappilaryPart = 0;

	bool emitterActive = false;

	private GameObject capp1CenterLoc1;
	private GameObject capp1CenterLoc2;

	private GameObject capp2CenterLoc1;
	private GameObject capp2CenterLoc2;
	private GameObject capp2CenterLoc3;

	private GameObject billboardObject;

	private ParabolicMissilePacmanEmmiter emitter;

	// Use this for initialization
	public void Start () {
		
		// GameObject.Find matches by name and only finds active objects. A missing object stays
		// null and is only logged.
		capp1CenterLoc1 = GameObject.Find("center_locator_01");
		capp1CenterLoc2 = GameObject.Find("center_locator_02");
		             
		capp2CenterLoc1 = GameObject.Find("loc_aim_01");
		capp2CenterLoc2 = GameObject.Find("loc_aim_02");
		capp2CenterLoc3 = GameObject.Find("loc_aim_03");

		billboardObject = GameObject.Find("BillboardsPacMan");

		if(capp1CenterLoc1 == null) { Debug.Log("capp1CenterLoc1 - GameObject not found"); }
		if(capp1CenterLoc2 == null) { Debug.Log("capp1CenterLoc1 - GameObject not found"); }
		if(capp2CenterLoc1 == null) { Debug.Log("capp1CenterLoc1 - GameObject not found"); }
		if(capp2CenterLoc2 == null) { Debug.Log("capp1CenterLoc1 - GameObject not found"); }
		if(capp2CenterLoc3 == null) { Debug.Log("capp1CenterLoc1 - GameObject not found"); }

		if(billboardObject == null) { Debug.Log("BillboardsPacMan2 - GameObject not found"); }

		// add Emitter Component
		emitter = gameObject.AddComponent<ParabolicMissilePacmanEmmiter>();

		// set settings
		emitter.billboardObject = billboardObject;

		emitter.Emitter = gameObject;

		emitter.meshCenter = true;
		emitter.maxNumParticles = 100;
		emitter.numSimultanousSpawns = 10;
		emitter.attractorStrength = 0.5f;
		emitter.billboardWidth = 0.075f;
		emitter.billboardHeight = 0.075f;
		emitter.minSpawnDelay = 0.25f;
		emitter.maxSpawnDelay = 0.5f;
		emitter.maxLifeTime = 7;

		// distingush which capillary and part to use
		switch(cappilaryNr) {
			case 0:
				switch(cappilaryPart) {
					case 0:
						emitter.EmitterTarget = capp1CenterLoc1;
					break;
					case 1:
						emitter.EmitterTarget = capp1CenterLoc2;
					break;
				}
			break;
			case 1:
				switch(cappilaryPart) {
					case 0:
						emitter.EmitterTarget = capp2CenterLoc1;
					break;
					case 1:
						emitter.EmitterTarget = capp2CenterLoc2;
					break;
					case 2:
						emitter.EmitterTarget = capp2CenterLoc3;
					break;
				}
			break;
		}

		// The emitter starts silent. Update then sets doSpawn from the static flag on each frame.
		emitter.doSpawn = false;


	}
	
	// Update is called once per frame
	public void Update () {

		// For any cappilaryNr other than 0 or 1, doSpawn keeps the false set in Start.
		switch(cappilaryNr) {
			case 0:
				emitter.doSpawn = emitter1Active;
			break;
			case 1:
				emitter.doSpawn = emitter2Active;
			break;
		}
	
	}
}
