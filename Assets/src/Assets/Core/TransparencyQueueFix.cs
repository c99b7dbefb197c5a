/*
 * Sets the renderer material's render queue to queueDepth on Start, and in every LateUpdate if
 * updateEveryFrame.
 */
using UnityEngine;

public class TransparencyQueueFix : MonoBehaviour
{
	public int queueDepth;
	public bool updateEveryFrame;
	
	void Start()
	{
		renderer.material.renderQueue = queueDepth;
	}
	
	void LateUpdate()
	{
		if( updateEveryFrame ) {
			renderer.material.renderQueue = queueDepth;
		}
	}
}
