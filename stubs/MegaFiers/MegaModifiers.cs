// Stands in for the MegaFiers mesh-modifier package (Asset Store): the holder of a modifier stack.
using UnityEngine;

public class MegaModifiers : MonoBehaviour
{
	public MegaModContext modContext;

	void Awake()
	{
		modContext.mod = this;
		modContext.go = gameObject;
	}
}
