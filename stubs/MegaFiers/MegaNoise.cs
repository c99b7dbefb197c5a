// Stands in for the MegaFiers mesh-modifier package (Asset Store): the noise (wobble) modifier; it keeps the values the code sets.
using UnityEngine;

public class MegaNoise : MegaModifier
{
	public Vector3 Strength = Vector3.zero;
	public bool Animate = false;
	public bool Fractal = false;
	public float Freq = 0.25f;
}
