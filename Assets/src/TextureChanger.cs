using UnityEngine;

//Appearance of a cell in the mutation loop (ControlMimounScript): shown and hidden through its renderer,
//blended between the healthy (_texLerp 0) and the cancer texture (_texLerp 1), dissolved (_Cutoff 0 -> 1) and reset.
//While blocked, the texture stays as it is.
public class TextureChanger : MonoBehaviour {
	public bool blocked = false;
	
	//seconds of a blend between the textures and of a dissolve
	private const float switchDuration = 1f;
	private const float disolveDuration = 2f;
	
	private float texLerp;
	private float texLerpGoal;
	
	//-1: not dissolving; 0..disolveDuration: dissolving / dissolved
	private float disolveTime = -1f;
	
	void Update () {
		//the scene's pseudo pause holds the blends
		if(ValueBuffer.doPause) return;
		
		if(texLerp != texLerpGoal)
		{
			float step = Time.deltaTime / switchDuration;
			// Steps toward the goal without passing it; a full blend from 0 to 1 takes
			// switchDuration seconds.
			texLerp = (texLerp < texLerpGoal) ? Mathf.Min(texLerp + step, texLerpGoal) : Mathf.Max(texLerp - step, texLerpGoal);
			SetMaterialFloat("_texLerp", texLerp);
		}
		
		if(disolveTime >= 0 && disolveTime < disolveDuration)
		{
			// Clamped so _Cutoff ends exactly at 1 and the renderer is hidden once.
			disolveTime = Mathf.Min(disolveTime + Time.deltaTime, disolveDuration);
			SetMaterialFloat("_Cutoff", disolveTime / disolveDuration);
			if(disolveTime >= disolveDuration) setVisibility(false);
		}
	}
	
	public void setVisibility(bool visible)
	{
		// Without a renderer all appearance changes are skipped.
		if(renderer) renderer.enabled = visible;
	}
	
	//back to a whole, healthy cell (the texture only if it is not blocked)
	public void resetCell()
	{
		// Stops a running dissolve; visibility is not restored here.
		disolveTime = -1f;
		SetMaterialFloat("_Cutoff", 0);
		if(!blocked) SetTexture(0);
	}
	
	public void setCancer(bool cancer)
	{
		switchTextureDirectly(cancer);
	}
	
	//blends to the cancer (true) or healthy (false) texture
	public void switchTexture(bool cancer)
	{
		if(blocked) return;
		texLerpGoal = cancer ? 1 : 0;
	}
	
	public void switchTextureDirectly(bool cancer)
	{
		if(blocked) return;
		SetTexture(cancer ? 1 : 0);
	}
	
	//fades the cell out; it is hidden when dissolved
	public void disolve()
	{
		// A running or finished dissolve is not restarted; only resetCell rearms it.
		if(disolveTime < 0) disolveTime = 0;
	}
	
	private void SetTexture(float lerp)
	{
		texLerp = lerp;
		// Goal equals value, so Update does not blend afterwards.
		texLerpGoal = lerp;
		SetMaterialFloat("_texLerp", lerp);
	}
	
	private void SetMaterialFloat(string name, float value)
	{
		// Renderer.material is a per-renderer instance, so other cells sharing the material are
		// unaffected.
		if(renderer) renderer.material.SetFloat(name, value);
	}
}
