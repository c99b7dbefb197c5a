using System;
using UnityEngine.Networking;
using UnityEngine;
using UnityEngine.Events;
using Boo.Lang.Runtime;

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
		var i = (int)0;
		while (i < 100) {
			precalcAttractors[i] = new Vector3(UnityEngine.Random.Range((float)0, (float)100), UnityEngine.Random.Range((float)0, (float)100), UnityEngine.Random.Range((float)0, (float)100));
			++i;
		}
	}
	var outputFile = "PreCalc.txt";
	var path = Application.dataPath.Substring((int)0, (int)Application.dataPath.LastIndexOf((string)"/")) + "/PreCalcData";
	if (!System.IO.Directory.Exists(path)) {
		System.IO.Directory.CreateDirectory(path);
	}
	System.IO.TextWriter output = new System.IO.StreamWriter(path + "/" + outputFile);
	var totPreCalcAtrractors = (int)0;
	var nAttractorsPerLine = (int)0;
	var nAttractorsInLine = (int)0;
	var preCalcStr = (string)null;
	totPreCalcAtrractors = (int)100;
	nAttractorsPerLine = (int)5;
	nAttractorsInLine = (int)0;
	preCalcStr = "\t";
	output.WriteLine("var data : Vector3[] = ");
	output.WriteLine("[");
	{
		var i = (int)0;
		while (i < totPreCalcAtrractors) {
			preCalcStr = preCalcStr + "Vector3(" + precalcAttractors[i].x + "," + precalcAttractors[i].y + "," + precalcAttractors[i].z + ")";
			if (i != totPreCalcAtrractors - (int)1)
				preCalcStr = preCalcStr + ",";
			nAttractorsInLine++;
			if (nAttractorsInLine == nAttractorsPerLine) {
				output.WriteLine(preCalcStr);
				preCalcStr = "\t";
				nAttractorsInLine = (int)0;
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
