/*
 * A component that waits on a WWW request in a coroutine, hands it to the callback, then destroys
 * its own GameObject.
 */
using UnityEngine;
using System.Collections;

public class IOFileLoader : MonoBehaviour {
	WWW www;
	System.Action<WWW> callFunction;

	public float progress
	{
		// Reads the request created in Init.
		get { return www.progress; }
	}

	public IOFileLoader Init(string path, System.Action<WWW> callFunction)
	{
		gameObject.name = "file loader: " + path;
		this.www = new WWW(path);
		this.callFunction = callFunction;
		StartCoroutine(WaitForFile());
		return this;
	}

	public IEnumerator WaitForFile ()
	{
		yield return www;
		callFunction(www);
		Destroy(gameObject);
	}
}
