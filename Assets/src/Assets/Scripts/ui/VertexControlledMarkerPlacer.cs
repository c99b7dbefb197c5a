using UnityEngine;

public class VertexControlledMarkerPlacer : MonoBehaviour
{
	public VertexControlledMarker marker;
	public System.Action placeFunction;
	
	
	public void Update()
	{
		marker.forceScreenCoordinates = false;
		// Calculation where the mouse clicks in the world
		Ray mouseRay = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hitInfo = new RaycastHit();
		
		// Only a hit on a MeshCollider updates the marker. Hits on other collider types leave the
		// marker's mesh, vertex and close flag as they were last frame, but screen forcing stays
		// off.
		if(Physics.Raycast(mouseRay.origin, mouseRay.direction, out hitInfo))
		{
			// Hitting a collider
			
			// Is it a meshCollider?
			if(hitInfo.collider is MeshCollider)
			{
				// Yes it is a mesh collider
				marker.meshGameObject = hitInfo.collider.gameObject;

				Mesh mesh = (hitInfo.collider as MeshCollider).sharedMesh;
				
				// We need the hit mesh triangle's vertices
				int hitTriangleA = mesh.triangles[hitInfo.triangleIndex * 3];
				int hitTriangleB = mesh.triangles[hitInfo.triangleIndex * 3 + 1];
				int hitTriangleC = mesh.triangles[hitInfo.triangleIndex * 3 + 2];
				
				//and the actual vertices so we can determine the closest one 
				Vector3 vertexA = mesh.vertices[hitTriangleA];
				Vector3 vertexB = mesh.vertices[hitTriangleB];
				Vector3 vertexC = mesh.vertices[hitTriangleC];
				
				//calculate the 2D distances
				Vector2 mousePosition2D = Input.mousePosition;
				// Vertices are compared by their distance from the mouse in screen pixels, not in
				// world space.
				float distanceA = Vector2.Distance(Camera.main.WorldToScreenPoint(marker.meshGameObject.transform.TransformPoint(vertexA)), mousePosition2D);
				float distanceB = Vector2.Distance(Camera.main.WorldToScreenPoint(marker.meshGameObject.transform.TransformPoint(vertexB)), mousePosition2D);
				float distanceC = Vector2.Distance(Camera.main.WorldToScreenPoint(marker.meshGameObject.transform.TransformPoint(vertexC)), mousePosition2D);
				
				float minDistance = Mathf.Min(distanceA, distanceB, distanceC);
				
				//decide which vertex is closer to the hitpoint
				if(minDistance == distanceA)
				{
					marker.vertexNumber = hitTriangleA;
					// The marker is offset 0.1 along the vertex normal, in the mesh's local space.
					marker.distance = mesh.normals[hitTriangleA] * 0.1f;
				}
				else if(minDistance == distanceB)
				{
					marker.vertexNumber = hitTriangleB;
					marker.distance = mesh.normals[hitTriangleB] * 0.1f;
				}
				else
				{
					marker.vertexNumber = hitTriangleC;
					marker.distance = mesh.normals[hitTriangleC] * 0.1f;
				}
				marker.close = false;
			}
		}
	
		else
		{
			marker.close = true;
			marker.meshGameObject = null;
			marker.forceScreenCoordinates = true;
			// With nothing hit, the marker follows the cursor, drawn 3 pixels above it.
			marker.forcedScreenCoordinates = Input.mousePosition + new Vector3(0, 3, 0);
		}
		
		// check if the player places the marker
		if(Input.GetMouseButtonDown(0) && placeFunction != null)
		{
			placeFunction();
		}
	}
}
