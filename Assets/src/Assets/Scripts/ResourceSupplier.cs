/*
 * Wraps Resources.Load for a path and a type, passing a failure message with the path to LogLow
 * when nothing is returned. The result is returned either way, so callers receive null on failure.
 */
using UnityEngine;

public class ResourceSupplier : Debugger {
	public static object LoadResource(string file, System.Type type) {
		object resource = Resources.Load (file, type);
		
		if (resource == null) {
			LogLow("failed to load Resource: "+file);
		} 
		
		return resource;
	}
	
	public static Texture2D LoadTexture2D(string file) 
	{
		// The as cast also yields null if the loaded asset is not a Texture2D, and that case is
		// logged just like a missing file.
		Texture2D resource = Resources.Load (file, typeof(Texture2D)) as Texture2D;
		
		if (resource == null) {
			LogLow("failed to load Resource: "+file);
		} 
		
		return resource;
	}
	
	public static Material LoadMaterial(string file)
	{
		Material resource = Resources.Load (file, typeof(Material)) as Material;
		
		if (resource == null) {
			LogLow("failed to load Resource: "+file);
		} 
		
		return resource;
		
	}

	public static GameObject LoadGameObject(string file)
	{
		var resource = Resources.Load (file, typeof(GameObject)) as GameObject;
		
		if (resource == null) {
			LogLow("failed to load Resource: "+file);
		} 
		
		return resource;
	}


}
