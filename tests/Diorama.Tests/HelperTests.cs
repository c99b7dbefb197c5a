using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class HelperTests
{
	[Fact]
	public void AkimaSplineRasterisesACurveThroughItsPoints()
	{
		List<Vector2> points = new List<Vector2> { new Vector2(0f, 0f), new Vector2(50f, 40f), new Vector2(100f, 0f), new Vector2(150f, 40f) };

		List<Vector2> curve = AkimaSpline.GetSpline(points);

		Assert.True(curve.Count > 20);
		Assert.Equal(0f, curve[0].x, 2);
		Assert.Equal(0f, curve[0].y, 2);
		for (int i = 0; i < points.Count - 1; i++)
			Assert.Contains(curve, c => Vector2.Distance(c, points[i]) < 0.01f);
		Assert.InRange(points[3].x - curve[curve.Count - 1].x, 0f, 2.5f);
		for (int i = 1; i < curve.Count; i++)
			Assert.True(Vector2.Distance(curve[i - 1], curve[i]) < 5f, "gap at " + i);
	}
}
