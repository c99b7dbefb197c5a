/*
 * Forwards each frame's Update call to the assigned CameraMovement instance.
 */
using UnityEngine;

public class CameraMovementUpdater : MonoBehaviour
{
	public CameraMovement cameraMovement;
	
	public void Update()
	{
		cameraMovement.Update();
	}
}
