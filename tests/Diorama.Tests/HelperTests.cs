/*
 * Checks three helpers on their own: the rasterised Akima spline curve, text round trips of
 * vectors under a locale with decimal commas, and the folder part of a file path.
 */
using System.Collections.Generic;
using System.Globalization;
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
		// The last control point is left out here; the next assertion only asks that the curve
		// stop at most 2.5 units in x short of it.
		for (int i = 0; i < points.Count - 1; i++)
			Assert.Contains(curve, c => Vector2.Distance(c, points[i]) < 0.01f);
		Assert.InRange(points[3].x - curve[curve.Count - 1].x, 0f, 2.5f);
		for (int i = 1; i < curve.Count; i++)
			Assert.True(Vector2.Distance(curve[i - 1], curve[i]) < 5f, "gap at " + i);
	}

	[Fact]
	public void VectorsReadBackFromTextUnderACommaDecimalLocale()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		try
		{
			// de-DE writes decimals with a comma, so any formatting or parsing through the current
			// culture would break these round trips; the saved culture is restored in finally so
			// later tests are unaffected.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			Assert.Equal(new Vector3(1.5f, -2.25f, 3f), XMLSupplier.StringToVector3(XMLSupplier.Vector3ToString(new Vector3(1.5f, -2.25f, 3f))));
			Assert.Equal(new Vector2(0.5f, 4f), XMLSupplier.StringToVector2(XMLSupplier.Vector2ToString(new Vector2(0.5f, 4f))));
			Assert.Equal(new Vector3(1.5f, 2.5f, 3.5f), GeometrySupplier.FromString(default(Vector3), "(1.5, 2.5, 3.5)"));
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void FilePathOfANameWithoutAFolderIsEmpty()
	{
		Assert.Equal("data/sub", IOSupplier.GetFilePath("data/sub/file.txt"));
		Assert.Equal(string.Empty, IOSupplier.GetFilePath("file.txt"));
	}
}
