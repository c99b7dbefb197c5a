/*
 * Detects double clicks when WasDoubleClick is called on each click and Update is called once per
 * frame. A delay of -1 means no first click is pending.
 */
using UnityEngine;

public class MouseSupplier {
	public static float maxDoubleClickDelay = 0.35f;

    private bool updateCalled;
	private float doubleClickDelay = -1;
	public bool WasDoubleClick()
	{
		if(doubleClickDelay != -1)
		{
            if(!updateCalled)
            {
                Debug.LogError("MouseSupplier -> Update() has to be called each frame");
            }
			doubleClickDelay = -1;
			return true;
		}
		// A first click starts the timer at 0, and Update resets it to -1 after
		// maxDoubleClickDelay seconds. A second click before then returns true.
		doubleClickDelay = 0;
        updateCalled = false;
		return false;
	}
	
	public void Update()
	{
        updateCalled = true;
		if(doubleClickDelay != -1)
		{
			doubleClickDelay += Time.deltaTime;
			if(doubleClickDelay >= maxDoubleClickDelay)
			{
				doubleClickDelay = -1;
			}
		}
	}
}
