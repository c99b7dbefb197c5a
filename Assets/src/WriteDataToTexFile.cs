/*
 * Fills 100 random points in a 0–100 cube on Start and writes them to a text file as an array
 * literal of Vector3 constructor calls, five per line. The file goes in a PreCalcData folder next
 * to the project's data folder, which is created if absent.
 */
using System;
using UnityEngine;

[Serializable]
public class WriteDataToTexFile : MonoBehaviour
{
public WriteDataToTexFile() {
}
public virtual void Start() {
	CreateAttractors();
}
public virtual void CreateAttractors() {
	var precalcAttractors = new Vector3[100];
	{
		var i = 0;
		while (i < 100) {
			precalcAttractors[i] = new Vector3(UnityEngine.Random.Range(0f, 100f), UnityEngine.Random.Range(0f, 100f), UnityEngine.Random.Range(0f, 100f));
			++i;
		}
	}
	var outputFile = "PreCalc.txt";
	// Cuts dataPath at its last slash, so ".../Game/Assets" gives ".../Game/PreCalcData".
	var path = Application.dataPath.Substring(0, Application.dataPath.LastIndexOf("/")) + "/PreCalcData";
	if (!System.IO.Directory.Exists(path)) {
		System.IO.Directory.CreateDirectory(path);
	}
	System.IO.TextWriter output = new System.IO.StreamWriter(path + "/" + outputFile);
	var totPreCalcAtrractors = 100;
	var nAttractorsPerLine = 5;
	var nAttractorsInLine = 0;
	var preCalcStr = "\t";
	output.WriteLine("var data : Vector3[] = ");
	output.WriteLine("[");
	{
		var i = 0;
		while (i < totPreCalcAtrractors) {
			preCalcStr = preCalcStr + "Vector3(" + precalcAttractors[i].x + "," + precalcAttractors[i].y + "," + precalcAttractors[i].z + ")";
			// Every entry except index 99 gets a comma, so the literal has no trailing comma.
			if (i != totPreCalcAtrractors - 1)
				preCalcStr = preCalcStr + ",";
			nAttractorsInLine++;
			if (nAttractorsInLine == nAttractorsPerLine) {
				output.WriteLine(preCalcStr);
				preCalcStr = "\t";
				nAttractorsInLine = 0;
			}
			++i;
		}
	}
	if (nAttractorsInLine > 0)
		output.WriteLine(preCalcStr);
	output.WriteLine("];");
	output.Close();
}
public virtual void Main() {
}
}
