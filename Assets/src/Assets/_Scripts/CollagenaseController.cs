using UnityEngine;

//Plays the collagenase intermezzo that ControlWanderZelle switches to: the collagenases on the collagen cloth, and the
//lysine that a high micronutrient supply brings against them.
public class CollagenaseController : MonoBehaviour {

	public MetastaticPacmanEmmiter collagenases;
	public LysinEmitter lysin;
	public GameObject kollagenTuch;

	/// <summary>
	/// These methods are reached by name through SendMessage from ControlWanderZelle, so a rename
	/// silently breaks those calls.
	/// </summary>
	void EnableLysin(bool enable)
	{
		lysin.SetDoSpawnLysin(enable);
	}

	//the cloth closes with its encapsulation grade, as CollagenTuch1 in the main scene; the collagenases leave where it fades
	void SetKollagenTuchAlpha(float alpha)
	{
		kollagenTuch.renderer.material.SetFloat("_fade", alpha);
		// Example: alpha 0 gives 1, alpha 0.3 gives 0.2, and alpha 0.5 or more gives 0; below 0.01
		// the reference jumps to 1.
		collagenases.SetCollagenAlphaRef(alpha < 0.01f ? 1f : Mathf.Clamp01(0.5f - alpha));
	}

	//the collagenases present leave at once, new ones come
	void Restart(bool restart)
	{
		collagenases.SetCurrentLifeTimeRange(Vector2.zero);
		collagenases.SetDoSpawn(restart);
	}

	void setPause(bool pause)
	{
		collagenases.setPause(pause);
		lysin.LysinSetPause(pause);
	}
}
