/*
 * Detects optional modules by resolving class names through reflection and records each module's
 * static name and version in a shared list. Each property read repeats the lookup. LoadModules
 * creates a "_modules" object and instantiates a prefab for each module class that resolves.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using System;


public class CoreModuleInfo{
	public string name;
	public string version;	
}

public class CoreModules 
{

	public static List<CoreModuleInfo> moduleInfos = new List<CoreModuleInfo>();
	
	/// <summary>
	/// Returns false only when the type name can't be resolved. A type lacking moduleName or
	/// moduleVersion still returns true, logs an error and is not recorded. GetValue(null) reads
	/// static fields.
	/// </summary>
	static bool ReflectModule(string controlClassName){

		Type type = Type.GetType(controlClassName);
		if(type == null)
			return false;
		
		FieldInfo fieldInfoName    = type.GetField("moduleName");
		FieldInfo fieldInfoVersion = type.GetField("moduleVersion");
		
		CoreModuleInfo cmi = new CoreModuleInfo();
		
		if(fieldInfoName != null)
			cmi.name = fieldInfoName.GetValue(null).ToString();
		else {
			Debug.LogError(controlClassName + " misses static Field 'moduleName'");
			return true;
		}
			
		if(fieldInfoVersion != null)
			cmi.version = fieldInfoVersion.GetValue(null).ToString();
		else {
			Debug.LogError(controlClassName + " misses static Field 'moduleVersion'");
			return true;
		}
		
		// Entries are matched by name, so repeated checks record a module once.
		bool foundIdentical = false;
		foreach(CoreModuleInfo c in moduleInfos){
			if(c.name == cmi.name){
				foundIdentical = true;
				break;
			}
		}
		
		if(!foundIdentical)
			moduleInfos.Add(cmi);

		return true;
	}
	
	/// <summary>
	/// Every read reruns ReflectModule, including its list scan.
	/// </summary>
	public static bool termEditor {
		get { return ReflectModule("TermEditorControl"); }
	}

	public static bool sketch {
		get { return ReflectModule("SketchControl"); }
	}
	
	public static bool socialLink {
		get { return ReflectModule("SocialLinkControl"); }
	}

	/// <summary>
	/// Called through reflection so this code doesn't reference the module's class directly; the
	/// argument array must match the target's parameter order.
	/// </summary>
	public static void AddDisplayTermEdit(Vector2 position, LanguageTerm term, bool left = false, bool top = false){
		if(termEditor)
		{
			MethodInfo method = Type.GetType("TermEditorControl").GetMethod("AddDisplayTermEdit");
			method.Invoke(null, new object[]{position, term, left, top});  
		}
	}

	//Must be attach to GlobalControl
	public static void LoadModules(Transform parent = null){
		
		// The loading scene gets no modules at all.
		if(Application.loadedLevelName != SceneManager.loadingSceneName)
		{
			Transform modulesTransform = null;
			
			if(modulesTransform == null)
			{
				modulesTransform = new GameObject("_modules").transform;
				if(parent)
					modulesTransform.parent = parent;
			}
				
			if(termEditor)
			{
				GameObject o = UnityEngine.Object.Instantiate( ResourceSupplier.LoadResource("core/modules/termEditor/termEditor",typeof(GameObject)) as GameObject) as GameObject;
				o.transform.parent = modulesTransform;
			}
		
		
			if(sketch)
			{
				GameObject o = UnityEngine.Object.Instantiate( ResourceSupplier.LoadResource("core/modules/sketch/sketchControl",typeof(GameObject)) as GameObject) as GameObject;
				o.transform.parent = modulesTransform;
			}
			
			if(socialLink)
			{
				GameObject o = UnityEngine.Object.Instantiate( ResourceSupplier.LoadResource("core/modules/socialLink/socialLinkControl",typeof(GameObject)) as GameObject) as GameObject;
				o.transform.parent = modulesTransform;
			}
			
		}
		
		
	}
}
