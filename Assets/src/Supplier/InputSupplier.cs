/*
 * Scans the KeyCode values in enum order and returns the first key held this frame, or
 * KeyCode.None if no key is held.
 */
using UnityEngine;

public class InputSupplier : MonoBehaviour {
	private static KeyCode GetPressedKeyCode()
	{
		KeyCode[] keyCodes = (KeyCode[])System.Enum.GetValues(typeof(KeyCode));
		int enumLength = keyCodes.Length;
		for(int i = 0; i < enumLength; i++)
		{
			if(Input.GetKey(keyCodes[i]))
				return keyCodes[i];
		}
		return KeyCode.None;
	}
}
