using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Text;
using System.Globalization;

using UnityEngine;

/**
 * Version 1.3
 * - It is just a supplier class that many functions something will need. not a script to add to 
 * a gameobject.
 * 
 * SerializeObject( object pObject ) -> returns a xml string
 * DeserializeObject( string pXmlizedString, Type dataType ) -> returns object. cast will need to be done outside the function
 * 
 * UTF8ByteArrayToString( byte[] characters ) -> returns a string. used in SerializeObject
 * StringToUTF8ByteArray( string pXmlString ) -> returns a byte array. used in DeserializeObject
 * 
 * SplitStringToIntArray( string arrayString ) -> returns a int array
 * SplitStringToFloatArray( string arrayString ) -> returns a float array
 * 
 * Vector2ToString( Vector2 vector ) -> returns a string
 * StringToVector2( string vectorString ) -> returns a vector 2
 * Vector3ToString( Vector3 vector ) -> returns a string
 * StringToVector3( string vectorString ) -> return a vector 3
 * 
 * ColorToString( Color color ) -> return a string
 * StringToColor( string colorString ) -> return a color
 */

public class XMLSupplier
{
	//SERIALIZE AND DESERIALIZE FUNCTIONS
	
	/** serialize a of a class into a XML string
	 * 
	 * params: unknown class
	 * returns: XmlString
	 */
	 
	public static string SerializeObject( System.Object pObject )
	{
		string xmlizedString = null;
		MemoryStream memoryStream = new MemoryStream();
		
		// The serializer is built from the runtime type, so an object passed as its base type is
		// written with its own members. pObject must not be null.
		XmlSerializer xs = new XmlSerializer( pObject.GetType() );
		XmlTextWriter xmlTextWriter = new XmlTextWriter( memoryStream, Encoding.UTF8 );
		
		xs.Serialize( xmlTextWriter, pObject );
		memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
		// ToArray copies the whole buffer wherever the stream position is, so no rewind is needed
		// before reading it back.
		xmlizedString = UTF8ByteArrayToString( memoryStream.ToArray() );
		
		return xmlizedString;
	}
	
	/** deserialize a XML the string
	 * 
	 * params: XmlString,object type
	 * warnings: cast will need to be done outside the function
	 * example: obj = XMLSupplier.DeserializeObject( xmlString, typeof( OwnObjectClass ) ) as OwnObjectClass;
	 * returns: unknown class
	 */
	 
	public static System.Object DeserializeObject( string pXmlizedString, System.Type dataType )
	{
		XmlSerializer xs = new XmlSerializer( dataType );
		MemoryStream memoryStream = new MemoryStream( StringToUTF8ByteArray( pXmlizedString ) );
		// If reading fails, this placeholder is returned as is, and a caller's 'as' cast yields
		// null. Errors inside the try are logged, not thrown.
		System.Object oObject = new System.Object();
		
		try
		{
			XmlTextReader xmlTextReader = new XmlTextReader( memoryStream );
			// With no resolver, external references such as a DTD are not loaded while reading.
			xmlTextReader.XmlResolver = null;
			oObject = xs.Deserialize( xmlTextReader );
		}
		catch (Exception e)
		{
			// The failing text goes to the clipboard so it can be inspected, as the log lines
			// below say.
			ClipboardSupplier.CopyToClipboard( pXmlizedString);
			Debugger.LogLow( "xml could not be deserialized. make sure that the xml-file is saved in utf8 without BOM" );
			Debugger.LogLow("\t\tError: -> " + e.Message);
			Debugger.LogLow("\t\txml copied to clipboard");
		}
		
		return oObject;
	}
	
	/** deserialize a specified byte array into a string (UTF8 encoding)
	 * 
	 * params: ByteArray
	 * returns: string
	 */
	 
	private static string UTF8ByteArrayToString( byte[] characters )
    {      
		UTF8Encoding encoding = new UTF8Encoding();
		string sutf8String = encoding.GetString( characters );
		return sutf8String;
	}
	
	/** serialize a specified string into a byte array (UTF8 encoding)
	 * 
	 * params: string
	 * return: bytearray
	 */
	 
	private static byte[] StringToUTF8ByteArray( string pXmlString )
	{
		UTF8Encoding encoding = new UTF8Encoding();
		byte[] byteArray = encoding.GetBytes( pXmlString );
		return byteArray;
	}

	//ARRAY AND VECTOR FUNCTIONS

	/** splits a string into ints
	 * 
	 * params: string that looks like this: "1,2,3,4"
	 * warnings: entries that are not ints become 0
	 * returns: int[]
	 */
	 
	public static int[] SplitStringToIntArray( string arrayString )
	{
		if( arrayString == null ) {
			Debugger.LogWarningMedium( "no string to split" );
			return null;
		}
		// An empty string still splits into one empty entry, so "" gives {0} with a warning.
		// "1,x,3" gives {1,0,3}, since a failed TryParse leaves 0 in its slot.
		string[] array = arrayString.Split(',');
		int length = array.Length;
		
		int[] intArray = new int[ length ];
		for( int i=0; i < length; i++ ) {
			if( ! int.TryParse( array[i], out intArray[i] ) ) {
				Debugger.LogWarningMedium( "string '" + array[i] + "' could not be parsed as int" );
			}
		}
		
		return intArray;
	}
	
	/** splits a string into floats
	 * 
	 * params: string that looks like this: "1.0,2.5,3.3,4.0"
	 * warnings: entries that are not floats become 0
	 * returns: float[]
	 */
	 
	public static float[] SplitStringToFloatArray( string arrayString )
	{
		if( arrayString == null ) {
			Debugger.LogWarningMedium( "no string to split" );
			return null;
		}
		string[] array = arrayString.Split(',');
		int length = array.Length;
		
		float[] floatArray = new float[ length ];
		for( int i=0; i < length; i++ ) {
			// Invariant culture makes '.' the only decimal mark. Since ',' separates entries,
			// "1,5" is two values, 1 and 5.
			if( ! float.TryParse( array[i], NumberStyles.Float, CultureInfo.InvariantCulture, out floatArray[i] ) ) {
				Debugger.LogWarningMedium( "string '" + array[i] + "' could not be parsed as float" );
			}
		}
		
		return floatArray;
	}
	
	//COLOR
	
	public static string ColorToString( Color color ) {
		// Each channel is scaled to 0..255 and truncated, not rounded: r = 0.5 becomes 127 and
		// reads back as 127/255 ≈ 0.498.
		return (int)( color.r * 255 ) + "," + (int)( color.g * 255 ) + "," + (int)( color.b * 255 ) + "," + (int)( color.a * 255 );
	}
	
	public static Color StringToColor( string colorString ) {
		int[] colorArray = SplitStringToIntArray( colorString );
		// At least four entries are needed and extra ones are ignored. A three-value string like
		// "255,0,0" falls back to gray.
		if( colorArray != null && colorArray.Length > 3 ) {
			return new Color( colorArray[0]/255f, colorArray[1]/255f, colorArray[2]/255f, colorArray[3]/255f );
		} else {
			Debugger.LogWarningLow( "string '" + colorString + "' could not be converted to Color, returning Color.gray" );
			return Color.gray;
		}
	}
	
	//VECTOR2
	
	public static string Vector2ToString( Vector2 vector ) {
		// Invariant culture keeps '.' as the decimal mark, so the ',' separator stays unambiguous
		// for StringToVector2.
		return vector.x.ToString( CultureInfo.InvariantCulture ) + "," + vector.y.ToString( CultureInfo.InvariantCulture );
	}
	
	public static Vector2 StringToVector2( string vectorString ) {
		float[] vectorArray = SplitStringToFloatArray( vectorString );
		if( vectorArray != null && vectorArray.Length > 1 ) {
			return new Vector2( vectorArray[0], vectorArray[1] );
		} else {
			Debugger.LogWarningLow( "string '" + vectorString + "' could not be converted to Vector2, returning Vector2.one" );
			return Vector2.one;
		}
	}

	//VECTOR3	
	
	public static string Vector3ToString( Vector3 vector ) {
		return vector.x.ToString( CultureInfo.InvariantCulture ) + "," + vector.y.ToString( CultureInfo.InvariantCulture ) + "," + vector.z.ToString( CultureInfo.InvariantCulture );
	}
	
	public static Vector3 StringToVector3( string vectorString ) {
		// Two entries give z = 0. One entry, an empty string or null give Vector3.one. Entries
		// that fail to parse still count and become 0.
		float[] vectorArray = SplitStringToFloatArray( vectorString );
		if( vectorArray != null ) {
			if( vectorArray.Length == 2 ) {
				return new Vector3( vectorArray[0], vectorArray[1] );
			} else if( vectorArray.Length > 2 ) {
				return new Vector3( vectorArray[0], vectorArray[1], vectorArray[2] );
			}
		}
		
		Debugger.LogWarningLow( "string '" + vectorString + "' could not be converted to Vector3, returning Vector3.one" );
		return Vector3.one;
	}
}
