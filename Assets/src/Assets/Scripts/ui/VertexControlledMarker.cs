/*
 * Marker that follows one vertex of a mesh, offset by distance, placing its transform there before
 * the base Update projects it.
 */
using UnityEngine;

public class VertexControlledMarker : Marker
{
	public GameObject meshGameObject;
	public int vertexNumber;
	public Vector3 distance;
	
	private Vector3[] vertices;
	
	public override void Update ()
	{
		if(meshGameObject != null)
		{
			vertices = meshGameObject.GetComponent<MeshFilter>().sharedMesh.vertices;

			// The clamped index is written back, so an out-of-range number is corrected in place.
			vertexNumber = Mathf.Clamp(vertexNumber, 0, vertices.Length - 1);
		
			transform.position = meshGameObject.transform.TransformPoint(vertices[vertexNumber]) + distance;
		}

		base.Update ();
	}
}
