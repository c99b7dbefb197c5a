using System;
using System.Reflection;

/// <summary>
/// Reads static fields by name through reflection.
/// </summary>
public static class ClassSupplier
{
	/// <summary>
	/// Gets the value of the static field <paramref name="fieldName"/> of the class <paramref name="className"/>, null if there is no such class or field.
	/// </summary>
	public static object GetStaticFieldOfClass(string className, string fieldName)
	{
		// A name that is not assembly-qualified is only looked up in the calling assembly and
		// mscorlib.
		Type type = Type.GetType(className);
		if(type == null)
			return null;
		
		FieldInfo fieldInfo = type.GetField(fieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
		if(fieldInfo == null)
			return null;
		
		// The field is static, so no instance is passed.
		return fieldInfo.GetValue(null);
	}
}
