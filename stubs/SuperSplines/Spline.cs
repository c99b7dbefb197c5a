// Stands in for SuperSplines (Asset Store): a spline through the child transforms of its GameObject, in child order.
// The curve is a Catmull-Rom (Hermite) curve through the nodes; the parameter runs from 0 at the first node to 1 at
// the last, spread over the segments by their length.
using System.Collections.Generic;
using UnityEngine;

public class Spline : MonoBehaviour
{
	// Position at parameter t; beyond 0..1 the path goes on in a straight line along the first or last segment.
	public Vector3 GetPositionOnSplineWithOverflow(float t)
	{
		Vector3[] nodes = GetNodes();
		if (nodes.Length == 0)
		{
			return transform.position;
		}
		if (nodes.Length == 1)
		{
			return nodes[0];
		}

		int last = nodes.Length - 1;
		if (t < 0f)
		{
			return nodes[0] + Direction(nodes[1] - nodes[0]) * (t * GetLength(nodes));
		}
		if (t > 1f)
		{
			return nodes[last] + Direction(nodes[last] - nodes[last - 1]) * ((t - 1f) * GetLength(nodes));
		}

		int segment;
		float u;
		Locate(nodes, t, out segment, out u);
		Vector3 p0, p1, p2, p3;
		GetControlPoints(nodes, segment, out p0, out p1, out p2, out p3);

		return 0.5f * (2f * p1
			+ (p2 - p0) * u
			+ (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u)
			+ (3f * p1 - p0 - 3f * p2 + p3) * (u * u * u));
	}

	// Orientation at parameter t (clamped to 0..1): looking along the curve, without roll.
	public Quaternion GetOrientationOnSpline(float t)
	{
		Vector3[] nodes = GetNodes();
		if (nodes.Length < 2)
		{
			return transform.rotation;
		}

		int segment;
		float u;
		Locate(nodes, Mathf.Clamp01(t), out segment, out u);
		Vector3 p0, p1, p2, p3;
		GetControlPoints(nodes, segment, out p0, out p1, out p2, out p3);

		Vector3 tangent = 0.5f * ((p2 - p0)
			+ (2f * p0 - 5f * p1 + 4f * p2 - p3) * (2f * u)
			+ (3f * p1 - p0 - 3f * p2 + p3) * (3f * u * u));
		if (tangent.sqrMagnitude == 0f)
		{
			tangent = nodes[segment + 1] - nodes[segment];
		}
		if (tangent.sqrMagnitude == 0f)
		{
			return transform.rotation;
		}

		float horizontal = Mathf.Sqrt(tangent.x * tangent.x + tangent.z * tangent.z);
		Quaternion orientation = Quaternion.identity;
		orientation.eulerAngles = new Vector3(
			-Mathf.Atan2(tangent.y, horizontal) * Mathf.Rad2Deg,
			Mathf.Atan2(tangent.x, tangent.z) * Mathf.Rad2Deg,
			0f);
		return orientation;
	}

	private Vector3[] GetNodes()
	{
		List<Vector3> nodes = new List<Vector3>();
		foreach (Transform node in transform)
		{
			nodes.Add(node.position);
		}
		return nodes.ToArray();
	}

	private static float GetLength(Vector3[] nodes)
	{
		float length = 0f;
		for (int i = 0; i < nodes.Length - 1; i++)
		{
			length += (nodes[i + 1] - nodes[i]).magnitude;
		}
		return length;
	}

	private static Vector3 Direction(Vector3 v)
	{
		float magnitude = v.magnitude;
		return magnitude > 0f ? v / magnitude : Vector3.zero;
	}

	// Finds the segment that holds parameter t (0..1 over the whole length) and the local parameter u (0..1) in it.
	private static void Locate(Vector3[] nodes, float t, out int segment, out float u)
	{
		int segments = nodes.Length - 1;
		float length = GetLength(nodes);
		segment = 0;
		u = 0f;
		if (length <= 0f)
		{
			return;
		}

		float distance = t * length;
		for (int i = 0; i < segments; i++)
		{
			float segmentLength = (nodes[i + 1] - nodes[i]).magnitude;
			if (distance <= segmentLength || i == segments - 1)
			{
				segment = i;
				u = segmentLength > 0f ? Mathf.Clamp01(distance / segmentLength) : 0f;
				return;
			}
			distance -= segmentLength;
		}
	}

	// The four points of a segment; at the ends the missing neighbour is mirrored, so the curve leaves the
	// first node and reaches the last one along the straight segment direction.
	private static void GetControlPoints(Vector3[] nodes, int segment, out Vector3 p0, out Vector3 p1, out Vector3 p2, out Vector3 p3)
	{
		int last = nodes.Length - 1;
		p1 = nodes[segment];
		p2 = nodes[segment + 1];
		p0 = segment > 0 ? nodes[segment - 1] : 2f * p1 - p2;
		p3 = segment + 1 < last ? nodes[segment + 2] : 2f * p2 - p1;
	}
}
