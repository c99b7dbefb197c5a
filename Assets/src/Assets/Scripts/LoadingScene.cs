/*
 * Shows a centred loading label while the first launch gathers startup data, then calls
 * SceneManager.LoadScene. Start begins each fetch and gives it a two-second timeout. Each
 * coroutine zeroes its own timeout when it finishes, and Update counts all three down and loads
 * the scene once every one has reached zero. The static firstLoad flag limits this to once per
 * run: later instances, or a SetStartOptions call, load at once.
 */
using UnityEngine;
using System.Collections;

public class LoadingScene : TextObject
{
	public LoadingScene()
	{
	}

	private float waitForVersionUpdate;
	private float waitForNewsUpdate;
	private float waitForStartOptions;

	/// <summary>
	/// Static, so it survives scene reloads; once it is cleared, every later LoadingScene skips the
	/// fetches.
	/// </summary>
	private static bool firstLoad = true;

	public override void Awake()
	{
		base.Awake();
	}

	public override void Start()
	{
		if(firstLoad)
		{
			if(Application.isWebPlayer)
			{
				// Web builds ask the hosting page for start options and fetch neither news nor
				// versions, so only the start-options timeout is set here.
				Application.ExternalCall("GetStartOptions",new object[]{DioramaInfo.dioramaName});
				waitForStartOptions = 2.0f;
			}
			else
			{
				if(Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer)
				{
					// The random query number makes each request URL differ, so a cached copy is
					// not reused; only desktop players check versions.
					StartCoroutine(LoadVersionsXMLFromURL("https://updates.example/data/versions.xml?r=" + UnityEngine.Random.Range(0,100000)));
					waitForVersionUpdate = 2.0f;
				}
				
				StartCoroutine(LoadNewsXMLFromURL("https://updates.example/data/news.xml?r=" + UnityEngine.Random.Range(0,100000)));
				waitForNewsUpdate = 2.0f;
			}
		}
		
		base.Start();
	}
	
	public void OnGUI()
	{
		GUIStyle style = Layout.global_loading;
		string text = SystemTerm._loading + "...";
		Vector2 textSize = style.CalcSize(new GUIContent(text));
		GUI.Label(new Rect((Screen.width - textSize.x)*0.5f, (Screen.height - textSize.y)*0.5f, textSize.x,textSize.y),text,style);
	}

	public void Update()
	{
		if(!firstLoad)
		{
			SceneManager.LoadScene();
			return;
		}
		
		// A timeout that was never set stays at zero and goes negative at once, so only the waits
		// started in Start can hold the load back.
		waitForVersionUpdate -= Time.deltaTime;
		waitForNewsUpdate -= Time.deltaTime;
		waitForStartOptions -= Time.deltaTime;
		
		if(waitForVersionUpdate <= 0 && waitForNewsUpdate <= 0 && waitForStartOptions <= 0)
		{
			firstLoad = false;
			SceneManager.LoadScene();
			Debugger.LogLow("loading new scene");
		}
	}

	public void SetStartOptions(string startOptionsString)
	{
		// Clearing firstLoad makes the next Update load the scene without waiting for any timeout.
		firstLoad = false;
		waitForVersionUpdate = 0.0f;

		StartOptionsContainer startOptionsContainer = XMLSupplier.DeserializeObject(startOptionsString,typeof(StartOptionsContainer)) as StartOptionsContainer;
		StartOptions.SetStartOptions(startOptionsContainer.startOptions);
	}

	private IEnumerator LoadVersionsXMLFromURL(string url)
	{
		Debug.Log(url);

		WWW xmlText = new WWW(url);
		yield return xmlText;
		
		if (xmlText.error == null)
		{
			VersionEntries versionEntries = XMLSupplier.DeserializeObject(xmlText.text,typeof(VersionEntries)) as VersionEntries;

			if(versionEntries != null) foreach(VersionEntry versionEntry in versionEntries.entries)
			{
				// An update notice is requested only for this diorama's entry, and only when its
				// version string differs and compares as numerically higher.
				if(versionEntry.id == DioramaInfo.dioramaName && versionEntry.version != DioramaInfo.version && CheckNewVersion(versionEntry.version))
				{
					UpdateNotification.versionEntry = versionEntry;
					UpdateNotification.notificationRequest = true;
				}
			}
		}

		waitForVersionUpdate = 0.0f;
	}

	/// <summary>
	/// Compares dot-separated integer versions part by part, padding the shorter with zeros. For
	/// example, 1.2 against 1.10 compares 2 with 10 and returns true, and 1.2 against 1.2.1
	/// compares a padded 0 with 1 and returns true. Equal versions return false, and a non-numeric
	/// part makes int.Parse throw.
	/// </summary>
	private static  bool CheckNewVersion(string newVersionString)
	{
		string[] numbersOfActualVersionStrings = DioramaInfo.version.Split('.');
		string[] numbersOfNewVersionStrings = newVersionString.Split('.');
		
		int[] oldVersionValues = new int[Mathf.Max(numbersOfActualVersionStrings.Length,numbersOfNewVersionStrings.Length)];
		int[] newVersionValues= new int[Mathf.Max(numbersOfActualVersionStrings.Length,numbersOfNewVersionStrings.Length)];
		for(int i=0; i<numbersOfActualVersionStrings.Length; i++)
		{
			oldVersionValues[i] = int.Parse(numbersOfActualVersionStrings[i]);
		}
		for(int i=0; i<numbersOfNewVersionStrings.Length; i++)
		{
			newVersionValues[i] = int.Parse(numbersOfNewVersionStrings[i]);
		}
		
		int oldVersionCounter = 0;
		int newVersionCounter = 0;
		for(int i=0; i<oldVersionValues.Length; i++)
		{
			if(newVersionValues[i] != oldVersionValues[i]) return newVersionValues[i] > oldVersionValues[i];
			oldVersionCounter += oldVersionValues[i];
			oldVersionCounter *= 10;
			newVersionCounter += newVersionValues[i];
			newVersionCounter *= 10;
		}
		
		return newVersionCounter > oldVersionCounter;
	}

	private IEnumerator LoadNewsXMLFromURL(string url)
	{	
		Debug.Log(url);

		WWW xmlText = new WWW(url);
		yield return xmlText;

		if (xmlText.error == null)
		{
			NewsContainer newsEntries = XMLSupplier.DeserializeObject(xmlText.text,typeof(NewsContainer)) as NewsContainer;
			if(newsEntries != null)
				NewsNotification.SetNews(newsEntries.news);
		}

		waitForNewsUpdate = 0.0f;
	}
}
