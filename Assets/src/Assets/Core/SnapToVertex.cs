/*
 * Each frame moves this object to a world-space vertex of another object's shared mesh plus
 * offset, first clamping and storing the vertex index into range.
 */
using UnityEngine;

public class SnapToVertex : MonoBehaviour {
	public GameObject meshLinkObject;
	public int vertexNr;
	public Vector3 offset = Vector3.zero;
	
	public void Update() {
		Vector3[] vertices  = meshLinkObject.GetComponent<MeshFilter>().sharedMesh.vertices;
		
		vertexNr = Mathf.Clamp( vertexNr, 0, vertices.Length - 1 );
		
		transform.position = meshLinkObject.transform.TransformPoint( vertices[ vertexNr ] ) + offset;
	}
}
