using UnityEngine;

public class ResourceSupplier : Debugger {
	public static object LoadResource(string file, System.Type type) {
		object goo = Resources.Load (file, type);
		
		if (goo == null) {
			LogLow("failed to load Resource: "+file);
		} 
		
		return goo;
	}
	
	public static Texture2D LoadTexture2D(string file) 
	{
		Texture2D goo = Resources.Load (file, typeof(Texture2D)) as Texture2D;
		
		if (goo == null) {
			LogLow("failed to load Resource: "+file);
		} 
		
		return goo;
	}
	
	public static Material LoadMaterial(string file)
	{
		Material goo = Resources.Load (file, typeof(Material)) as Material;
		
		if (goo == null) {
			LogLow("failed to load Resource: "+file);
		} 
		
		return goo;
		
	}

	public static GameObject LoadGameObject(string file)
	{
		var goo = Resources.Load (file, typeof(GameObject)) as GameObject;
		
		if (goo == null) {
			LogLow("failed to load Resource: "+file);
		} 
		
		return goo;
	}


}
