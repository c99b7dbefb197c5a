/*
 * Static helpers for 2D and 3D geometry: parsing vectors from text, converting between radians and
 * points on a circle, solving a line through two points for one coordinate, wrapping Euler angles,
 * and fitting a circle through three points. CircleByPoints builds a 3x4 augmented matrix, reduces
 * it in place with the private GLSL routine, then reads the center and radius from the last
 * column.
 */
using UnityEngine;
using System.Globalization;

public static class GeometrySupplier
{
	public static Vector2 FromString(this Vector2 vector, string value)
	{
		// Parentheses and spaces are stripped before splitting, so "(1.5, -2)" becomes "1.5" and
		// "-2". Invariant culture makes the dot the decimal separator on any locale, and any
		// components after the second are ignored.
		string[] vectorValues = value.Replace("(", string.Empty).Replace(")", string.Empty).Replace(" ", string.Empty).Split(',');
		vector.x = float.Parse(vectorValues[0], CultureInfo.InvariantCulture);
		vector.y = float.Parse(vectorValues[1], CultureInfo.InvariantCulture);
		return vector;
	}
	
	/// <summary>
	/// Vector3 is a struct passed by value, so the receiver is not changed and only the returned
	/// vector carries the parsed values.
	/// </summary>
	public static Vector3 FromString(this Vector3 vector, string value)
	{
		string[] vectorValues = value.Replace("(", string.Empty).Replace(")", string.Empty).Replace(" ", string.Empty).Split(',');
		vector.x = float.Parse(vectorValues[0], CultureInfo.InvariantCulture);
		vector.y = float.Parse(vectorValues[1], CultureInfo.InvariantCulture);
		vector.z = float.Parse(vectorValues[2], CultureInfo.InvariantCulture);
		return vector;
	}

	public static float VectorToRadian(Vector2 vector)
	{
		// Atan2 returns radians in -π..π, so (0, 1) gives π/2.
		return Mathf.Atan2(vector.y, vector.x);
	}
	public static Vector3 RadianToVector(float rad, float radius)
	{
		// z is 0, so radian π/2 with radius 2 gives about (0, 2, 0).
		return new Vector3(Mathf.Cos(rad) * radius, Mathf.Sin(rad) * radius, 0);
	}
	/// <summary>
	/// Only x and y are written, and the caller's z is kept.
	/// </summary>
	public static void RadianToVector(ref Vector3 vector, float rad, float radius)
	{
		vector.x = Mathf.Cos(rad) * radius;
		vector.y = Mathf.Sin(rad) * radius;
	}

	public static Vector2 GetPointOnLineByX(Vector2 lineStart, Vector2 lineEnd, float x)
	{
		// Uses y = slope * x + intercept with intercept (x2*y1 - x1*y2) / (x2 - x1). For (0,1) to
		// (2,5), slope 2 and intercept 1, so x 3 gives y 7. Equal x values divide by zero.
		return new Vector2(x, (lineEnd.y - lineStart.y) / (lineEnd.x - lineStart.x) * x + (lineEnd.x * lineStart.y - lineStart.x * lineEnd.y) / (lineEnd.x - lineStart.x));
	}
	public static Vector2 GetPointOnLineByY(Vector2 lineStart, Vector2 lineEnd, float y)
	{
		// Inverts the same equation as x = (y - intercept) / slope. On that line, y 7 gives (7 -
		// 1) * 2 / 4 = 3. Equal y values divide by zero.
		return new Vector2((y - (lineEnd.x * lineStart.y - lineStart.x * lineEnd.y) / (lineEnd.x - lineStart.x)) * (lineEnd.x - lineStart.x) / (lineEnd.y - lineStart.y), y);
	}

	/// <summary>
	/// Each axis is shifted by at most one 360 so it lands within 180 of the goal. For example, x
	/// 350 with goal 10 becomes -10.
	/// </summary>
	public static Vector3 ModToNearestEuler(Vector3 vectorToMod, Vector3 goalVector)
	{
		if(goalVector.x - vectorToMod.x > 180)
			vectorToMod.x += 360;
		else if(goalVector.x - vectorToMod.x < -180)
			vectorToMod.x -= 360;
		if(goalVector.y - vectorToMod.y > 180)
			vectorToMod.y += 360;
		else if(goalVector.y - vectorToMod.y < -180)
			vectorToMod.y -= 360;
		if(goalVector.z - vectorToMod.z > 180)
			vectorToMod.z += 360;
		else if(goalVector.z - vectorToMod.z < -180)
			vectorToMod.z -= 360;

		return vectorToMod;
	}

	public static Vector3 EulerMod360(Vector3 euler)
	{
		// Negative angles get the smallest multiple of 360 that makes them non-negative, so -30
		// becomes 330 and -720 becomes 0. Others use %, so 370 becomes 10.
		if(euler.x < 0)
			euler.x += Mathf.Ceil(euler.x / -360) * 360;
		else
			euler.x %= 360;
		if(euler.y < 0)
			euler.y += Mathf.Ceil(euler.y / -360) * 360;
		else
			euler.y %= 360;
		if(euler.z < 0)
			euler.z += Mathf.Ceil(euler.z / -360) * 360;
		else
			euler.z %= 360;
		return euler;
	}
	public static Vector3 EulerModMinus180(Vector3 euler)
	{
		// Shifting by 180, wrapping, and shifting back maps into -180..180, so 270 gives -90.
		return EulerMod360(euler + Vector3.one * 180) - Vector3.one * 180;
	}

	/// <summary>
	/// Returns the center in x and y and the radius in z. It returns Vector3.zero when any input is
	/// NaN or when a pivot cannot be made 1, for example with collinear or repeated points.
	/// </summary>
	public static Vector3 CircleByPoints(Vector2 p1, Vector2 p2, Vector2 p3)
	{
		float[] rowX = new float[] { p1.x, p2.x, p3.x };
		float[] rowY = new float[] { p1.y, p2.y, p3.y };

		float[] m = new float[12];

		for(int i = 0; i < 3; i++)
		{
			if(float.IsNaN(rowX[i]) || float.IsNaN(rowY[i]))
			{
				return Vector3.zero;
			}
		}
		
		for(int i = 0; i < 3; i++)
		{
			int idx = i * 4;
			// Row [1, -2x, -2y | -(x²+y²)] solves for c, a and b in x²+y² - 2ax - 2by + c = 0,
			// where c = a²+b²-r².
			m[idx] = 1;
			m[idx + 1] = -2 * rowX[i];
			m[idx + 2] = -2 * rowY[i];
			m[idx + 3] = -rowX[i] * rowX[i] - rowY[i] * rowY[i];
		}
		
		GLSL(ref m, 3, 4);
		
		// Indices 0, 5 and 10 are the diagonal of the row-major 3x4 matrix.
		for(int i = 0; i < 12; i+= 5)
		{
			if(m[i] != 1)
			{
				return Vector3.zero;
			}
		}
		
		float center_x = m[7];
		float center_y = m[11];
		// Column 3 now holds c, a and b, so r = sqrt(a² + b² - c).
		float radius = Mathf.Sqrt(center_x * center_x + center_y * center_y - m[3]);
		
		return new Vector3(center_x, center_y, radius);
	}
	
	/// <summary>
	/// Gauss-Jordan elimination in place on nz rows of ns columns, over the first ns-1 columns. A
	/// zero pivot first gets the first lower row with a nonzero entry added to it. The pivot row is
	/// divided by the pivot, and then that column is cleared in every other row.
	/// </summary>
	private static void GLSL(ref float[] m, int nz, int ns)
	{
		int l;
		
		for(int i = 0; i < ns - 1; i++)
		{
			int k, j;
			
			float t = m[i * ns + i];
			
			if(t == 0)
			{
				l = i + 1;
				
				for(; l < nz; l++)
				{
					if(m[l * ns + i] != 0)
					{
						for(j = 0; j < ns; j++)
						{
							m[i * ns + j] += m[l * ns + j];
						}
						
						t = m[i * ns + i];
						break;
					}
				}
			}
			
			if(t != 0)
			{
				for(j = 0; j < ns; j++)
				{
					m[i * ns + j] = m[i * ns + j] / t;
				}
			}
			
			l = 0;
			
			for(; l < nz; l++)
			{
				if(l != i)
				{
					t = m[l * ns + i];
					j = 0;
					
					for(; j < ns; j++)
					{
						m[l * ns + j] -= t * m[i * ns + j];
					}
				}
			}
		}
	}
}
