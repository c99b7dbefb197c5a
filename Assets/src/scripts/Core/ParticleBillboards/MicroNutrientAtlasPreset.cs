/*
 * Supplies a fixed list of eleven atlas entries for micronutrient particles: one larger entry
 * built with extra arguments, followed by ten unit-size entries.
 */
using UnityEngine;

public class MicroNutrientAtlasPreset : IAtlasPreset {

	/// <summary>
	/// A new array is built on every call, so changing it doesn't affect later calls.
	/// </summary>
	public PBBaseParticleTexture[] GetPreset(){
		
		return new PBBaseParticleTexture[]{
			
			new PBBaseParticleTexture(new Vector2(10.0f, 10.0f),  0,  0,	 7, 7,20f,60f),
			new PBBaseParticleTexture(new Vector2( 1.0f,  1.0f),  1,  8),
			new PBBaseParticleTexture(new Vector2( 1.0f,  1.0f),  2,  8),
			new PBBaseParticleTexture(new Vector2( 1.0f,  1.0f),  3,  8),
			new PBBaseParticleTexture(new Vector2( 1.0f,  1.0f),  4,  8),
			new PBBaseParticleTexture(new Vector2( 1.0f,  1.0f),  5,  8),
			new PBBaseParticleTexture(new Vector2( 1.0f,  1.0f),  6,  8),
			new PBBaseParticleTexture(new Vector2( 1.0f,  1.0f),  7,  8),
			new PBBaseParticleTexture(new Vector2( 1.0f,  1.0f),  0,  9),
			new PBBaseParticleTexture(new Vector2( 1.0f,  1.0f),  1,  9),
			new PBBaseParticleTexture(new Vector2( 1.0f,  1.0f),  2,  9)
		};
		
	}

}
