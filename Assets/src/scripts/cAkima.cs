using System;
using UnityEngine;
	
/// <summary>
/// Copying this struct shares the coefficient arrays; it does not duplicate them.
/// </summary>
[System.Serializable]
public struct cAkima
{
	public int _numPoints;					// number of points in controller
	/// <summary>
	/// Example: a=1, b=2, c=0, d=0 at x=0.5 gives 2.
	/// </summary>
	public float[] xA, xB, xC, xD;			// ax + bx*x + cx*x*x + dx*x*x*x	// x
	public float[] yA, yB, yC, yD;			// ax + bx*x + cx*x*x + dx*x*x*x	// y
}
