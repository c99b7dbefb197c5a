using UnityEngine;

// One camera-facing quad of a particle: filled by the emitters, batched into a mesh by ParticleBillboards(CS).
public class Billboard {
	public Vector3	pos;		// centre in world space
	public float	angle;		// rotation in steps of 2048 per turn (AddBillboard)
	public int	angleIdx;	// one of the 16 precalculated rotations (AddBillboardFast)
	public int	billboardIndex;	// which quad of the emitter's UV template
	public float	width;
	public float	height;
	/// <summary>
	/// Rotation pivot inside the quad; the star emitter defaults it to half of width and height.
	/// </summary>
	public float	rotCenterX;
	public float	rotCenterY;
}
