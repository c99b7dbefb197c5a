/*
 * Writes a texture as PNG bytes to a new file at path; FileMode.CreateNew throws if the file
 * already exists.
 */
using UnityEngine;

using System.IO;

public class SaveTextureToFile : MonoBehaviour {
	public static void SaveTexture (Texture2D texture, string path)
	{
		byte[] png = texture.EncodeToPNG ();
		FileStream fileStream = new FileStream (path, FileMode.CreateNew);
		BinaryWriter writer = new BinaryWriter (fileStream);
		writer.Write (png);
		writer.Close ();
		fileStream.Close ();
	}
}
