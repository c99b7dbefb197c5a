/*
 * Gathers many small camera-facing quads into one dynamic mesh held by a separate GameObject
 * created in Awake. Each frame, callers open a batch with StartBillboards or StartBillboardsFast,
 * append quads, and LateUpdate uploads vertices, UVs and triangles and then resets the count for
 * the next frame. Vertex and UV storage holds maxNumBillboards quads, and the triangle list is
 * built once, so only the first numBillboards*6 indices are submitted to limit what is drawn. The
 * 2048-step sine and cosine tables are static and shared by all instances.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class ParticleBillboards : MonoBehaviour {
	
	public Material	billboardMaterial;
	public int maxNumBillboards	= 5000;
	public int NumBillboardsRendered;
  
	/// <summary>
	/// Built by the first instance whose Start finds them missing; later instances reuse them.
	/// </summary>
	public static float[] sinusTab2048 = null;
	public static float[] cosinTab2048;
	private GameObject myGameObject;
	private Mesh myMesh;
	private Vector3 [] vertices;
	private Vector2 [] uvCoords;
	/// <summary>
	/// Corner offsets for 16 rotation steps, four per step.
	/// </summary>
	private Vector3 [] precalculatedQuads;
	private int [] triangles;
	private int numBillboards;
	/// <summary>
	/// For a camera with unit scale, the transpose of worldToLocal is its rotation into world
	/// space, so MultiplyVector turns a flat offset in the camera plane into a world offset that
	/// faces the camera.
	/// </summary>
	private Matrix4x4 matWorld;
	private Vector3 vecMax, vecMin;
	
	private int src;
	private int dst;
	private int intAngle;
	private float sin_Ry;
	private float cos_Ry;
	private float width;
	private float height;
	private float rotCenterX;
	private float rotCenterY;
	private float rx0;
	private float ry0;
	private float rx2;
	private float ry2;
	private Vector3 midPos;
	private float curBillboard_width;
	private float curBillboard_height;
	private float curBillboard_rotCenterX;
	private float curBillboard_rotCenterY;
	
	public void Awake () {
		myGameObject = new GameObject();
		myGameObject.name = "Billboard Mesh";
		myGameObject.AddComponent(typeof(MeshFilter));
		myGameObject.AddComponent(typeof(MeshRenderer));
		myGameObject.renderer.material = billboardMaterial;
		myMesh = (myGameObject.GetComponent(typeof(MeshFilter)) as MeshFilter).mesh;
		myMesh.Clear();
		myGameObject.transform.position = Vector3.zero;
		myGameObject.transform.rotation = Quaternion.identity;
		precalculatedQuads = new Vector3[64];
		vecMax = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
		vecMin = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
	}
	
	public void Start () {
		myGameObject.renderer.material = billboardMaterial;
		int idx;
		if (sinusTab2048 == null && cosinTab2048 == null) {
			sinusTab2048 = new float[2048];
			cosinTab2048 = new float[2048];
			float angleStep = Mathf.PI * 2.0f / 2048.0f;
			for (idx = 2047; idx >= 0; idx--) {
				sinusTab2048[idx] = Mathf.Sin(idx * angleStep);
				cosinTab2048[idx] = Mathf.Cos(idx * angleStep);
			}
		}
		// Each quad's corners 0,1,2,3 form triangles (0,1,3) and (3,1,2), so vertex order must
		// match the UV corner order.
		if (vertices == null && uvCoords == null && triangles == null) {
			vertices = new Vector3[maxNumBillboards * 4];
			uvCoords = new Vector2[maxNumBillboards * 4];
			triangles = new int[maxNumBillboards * 6];
			numBillboards = 0;
			int vertexIdx = 0;
			int triangleIdx = 0;
			for (idx = 0; idx < maxNumBillboards; idx++) {
				triangles[triangleIdx] = vertexIdx;
				triangles[triangleIdx + 1] = vertexIdx + 1;
				triangles[triangleIdx + 2] = vertexIdx + 3;
				triangles[triangleIdx + 3] = vertexIdx + 3;
				triangles[triangleIdx + 4] = vertexIdx + 1;
				triangles[triangleIdx + 5] = vertexIdx + 2;
				vertexIdx += 4;
				triangleIdx += 6;
			}
		}
	}
	
	public void StartBillboards () {
		if (numBillboards == 0) {
			// The camera matrix is captured only by the first caller after LateUpdate reset the
			// count, so all quads in one frame share it.
			matWorld = Camera.mainCamera.transform.worldToLocalMatrix.transpose;
		}
	}
	
	public void AddBillboard (Billboard billboard, Vector2[] uVTemplates) {
		// Masking with 2047 wraps the angle into the table, so 2050 reads entry 2.
		intAngle = (int)billboard.angle;
		intAngle &= 2047;
		sin_Ry = sinusTab2048[intAngle];
		cos_Ry = cosinTab2048[intAngle];
		// Corners relative to the pivot: width 0.1 and both centers 0.05 give x from -0.05 to 0.05
		// and y from 0.05 to -0.05, and each corner is then rotated in 2D by the table angle.
		rx0 = -billboard.rotCenterX;
		ry0 = billboard.rotCenterY;
		rx2 = billboard.width + rx0;
		ry2 = ry0 - billboard.height;
		midPos = billboard.pos;
		// Each quad owns four consecutive vertex and UV slots starting at numBillboards*4.
		dst = numBillboards << 2;
		vertices[dst]     = matWorld.MultiplyVector(new Vector3(rx0 * cos_Ry + ry0 * sin_Ry, ry0 * cos_Ry - rx0 * sin_Ry, 0.0f)) + midPos;
		vertices[dst + 1] = matWorld.MultiplyVector(new Vector3(rx2 * cos_Ry + ry0 * sin_Ry, ry0 * cos_Ry - rx2 * sin_Ry, 0.0f)) + midPos;
		vertices[dst + 2] = matWorld.MultiplyVector(new Vector3(rx2 * cos_Ry + ry2 * sin_Ry, ry2 * cos_Ry - rx2 * sin_Ry, 0.0f)) + midPos;
		vertices[dst + 3] = matWorld.MultiplyVector(new Vector3(rx0 * cos_Ry + ry2 * sin_Ry, ry2 * cos_Ry - rx0 * sin_Ry, 0.0f)) + midPos;
		src = billboard.billboardIndex << 2;
		uvCoords[dst]     = uVTemplates[src];
		uvCoords[dst + 1] = uVTemplates[src + 1];
		uvCoords[dst + 2] = uVTemplates[src + 2];
		uvCoords[dst + 3] = uVTemplates[src + 3];
		numBillboards++;
	}
	
	public void EndBillboards () {
	}
	
	public void StartBillboardsFast (float billboard_width, float billboard_height, float billboard_rotCenterX, float billboard_rotCenterY) {
		if (numBillboards == 0) {
			matWorld = Camera.mainCamera.transform.worldToLocalMatrix.transpose;
		}
		// The cache is rebuilt at the start of each frame and whenever a caller's size or pivot
		// differs from the cached one; quads already added keep their old shape.
		if (numBillboards == 0
			|| billboard_width != curBillboard_width
			|| billboard_height != curBillboard_height
			|| billboard_rotCenterX != curBillboard_rotCenterX
			|| billboard_rotCenterY != curBillboard_rotCenterY) {
			curBillboard_width = billboard_width;
			curBillboard_height = billboard_height;
			curBillboard_rotCenterX = billboard_rotCenterX;
			curBillboard_rotCenterY = billboard_rotCenterY;
			dst = 0;
			// Steps of 128 give 16 angles, 22.5 degrees apart.
			for (intAngle = 0; intAngle < 2048; intAngle += 128) {
				sin_Ry = sinusTab2048[intAngle];
				cos_Ry = cosinTab2048[intAngle];
				rx0 = -billboard_rotCenterX;
				ry0 = billboard_rotCenterY;
				rx2 = billboard_width + rx0;
				ry2 = ry0 - billboard_height;
				precalculatedQuads[dst]     = matWorld.MultiplyVector(new Vector3(rx0 * cos_Ry + ry0 * sin_Ry, ry0 * cos_Ry - rx0 * sin_Ry, 0.0f));
				precalculatedQuads[dst + 1] = matWorld.MultiplyVector(new Vector3(rx2 * cos_Ry + ry0 * sin_Ry, ry0 * cos_Ry - rx2 * sin_Ry, 0.0f));
				precalculatedQuads[dst + 2] = matWorld.MultiplyVector(new Vector3(rx2 * cos_Ry + ry2 * sin_Ry, ry2 * cos_Ry - rx2 * sin_Ry, 0.0f));
				precalculatedQuads[dst + 3] = matWorld.MultiplyVector(new Vector3(rx0 * cos_Ry + ry2 * sin_Ry, ry2 * cos_Ry - rx0 * sin_Ry, 0.0f));
				dst += 4;
			}
		}
	}
	
	public void AddBillboardFast (Billboard billboard, Vector2[] uVTemplates) {
		// angleIdx must be 0..15 to select one of the cached quads.
		src = billboard.angleIdx << 2;
		midPos = billboard.pos;
		dst = numBillboards << 2;
		vertices[dst]     = precalculatedQuads[src] + midPos;
		vertices[dst + 1] = precalculatedQuads[src + 1] + midPos;
		vertices[dst + 2] = precalculatedQuads[src + 2] + midPos;
		vertices[dst + 3] = precalculatedQuads[src + 3] + midPos;
		src = billboard.billboardIndex << 2;
		uvCoords[dst]     = uVTemplates[src];
		uvCoords[dst + 1] = uVTemplates[src + 1];
		uvCoords[dst + 2] = uVTemplates[src + 2];
		uvCoords[dst + 3] = uVTemplates[src + 3];
		numBillboards++;
	}
	
	public void EndBillboardsFast () {
	}
	
	public void LateUpdate () {
		// LateUpdate runs after every Update, so all quads for this frame are in; only the used
		// part of the triangle list is submitted.
		int [] visibleTriangles = new int[numBillboards * 6];
		System.Array.Copy(triangles, visibleTriangles, numBillboards * 6);
		myMesh.vertices = vertices;
		myMesh.uv = uvCoords;
		myMesh.triangles = visibleTriangles;
		myMesh.bounds.SetMinMax(vecMin, vecMax);
		NumBillboardsRendered = numBillboards;
		// Resetting the count lets the next frame's first Start call refresh the camera matrix and
		// cached quads.
		numBillboards = 0;
	}
}
