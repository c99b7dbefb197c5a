using System.IO;
using System.Text;
using UnityEngine;

public class IOSupplier : MonoBehaviour {
	public static string[] GetDirectories(string path)
	{
		DirectoryInfo[] directoryInfos = new DirectoryInfo(path).GetDirectories();
		string[] returnString = new string[directoryInfos.Length];
		int i = 0;
		foreach(DirectoryInfo directoryInfo in directoryInfos)
		{
			// Only the bare name is stored, not the full path.
			returnString[i++] = directoryInfo.Name;
		}
		
		return returnString;
	}
	public static string[] GetFiles(string path)
	{
		FileInfo[] fileInfos = new DirectoryInfo(path).GetFiles();
		string[] returnString = new string[fileInfos.Length];
		int i = 0;
		foreach(FileInfo fileInfo in fileInfos)
		{
			returnString[i++] = fileInfo.Name;
		}

		return returnString;
	}

	public static string CreateDirectory(string path, string directoryName)
	{
		DirectoryInfo info = new DirectoryInfo(path);
		// Returns the full path of the new subdirectory.
		return info.CreateSubdirectory(directoryName).FullName;
	}
	
	public static IOFileLoader LoadLocalFile(string path, System.Action<WWW> callFunction)
	{
		return (new GameObject()).AddComponent<IOFileLoader>().Init("file://" + path, callFunction);
	}
	public static IOFileLoader LoadOnlineFile(string path, System.Action<WWW> callFunction)
	{
		return (new GameObject()).AddComponent<IOFileLoader>().Init(path, callFunction);
	}
	
	public static void SaveLocalTextFile(string path, string text)
	{
		FileStream file = File.Create(path);
		// GetBytes returns only the encoded text, because the byte-order-mark flag affects the
		// preamble, which is not written here. File.Create replaces any existing file.
		byte[] bytes = new UTF8Encoding(true).GetBytes(text);
		file.Write(bytes, 0, bytes.Length);
		file.Close();
	}
	
	public static string GetFileNameWithoutExtention(string fileName)
	{
		// Takes whichever separator comes later, so "a/b\c.txt.bak" gives "c.txt". With no
		// separator, the index is -1 and the whole name is kept.
		int lastSlashPos = Mathf.Max(fileName.LastIndexOf("/"), fileName.LastIndexOf("\\"));
		fileName = fileName.Substring(lastSlashPos + 1);
		int dotPos = fileName.LastIndexOf(".");
		if(dotPos != -1)
		{
			fileName = fileName.Substring(0, dotPos);
		}
		return fileName;
	}
	
	public static string GetFilePath(string fileName)
	{
		int lastSlashPos = Mathf.Max(fileName.LastIndexOf("/"), fileName.LastIndexOf("\\"));
		// With no separator this returns an empty string, and "dir/file.txt" gives "dir".
		return fileName.Substring(0, Mathf.Max(lastSlashPos, 0));
	}
	
	public static string CreateFilename(string newFilename, DirectoryInfo directoryInfo)
	{
		FileInfo[] fileInfos = directoryInfo.GetFiles();
		int fileInfoLength = fileInfos.Length;
		string[] fileNames = new string[fileInfoLength];
		for(int i = 0; i < fileInfoLength; i++)
		{
			// Names are compared without extensions, so an existing "report.txt" blocks the name
			// "report".
			fileNames[i] = Path.GetFileNameWithoutExtension(fileInfos[i].FullName);
		}
		return CreateFilename(newFilename, fileNames);
	}
	
	public static string CreateFilename(string newFilename, string[] forbiddenNames)
	{
		// A free name is returned unchanged. Otherwise it tries "name 1", "name 2" and so on, so
		// if "a" and "a 1" are forbidden, the result is "a 2".
		if(System.Array.IndexOf(forbiddenNames, newFilename) == -1)
			return newFilename;
		
		for(int count = 0; count < int.MaxValue;)
		{
			string withCount = newFilename + " " + ++count;
			if(System.Array.IndexOf(forbiddenNames, withCount) == -1)
				return withCount;
		}
		return null;
	}
}
