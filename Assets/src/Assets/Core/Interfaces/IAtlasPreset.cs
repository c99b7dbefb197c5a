/// <summary>
/// Interface for all Atlas presets.
/// </summary>
public interface IAtlasPreset
{
	/// <summary>
	/// Gets all fluid textures
	/// </summary>
	/// <returns>All fluid textures</returns>
	PBBaseParticleTexture[] GetPreset();
}
