/*
 * Builds one dynamic mesh of camera-facing quads and rebuilds it each frame. Awake replaces any
 * child named "billboards" with a fresh container holding a MeshFilter/MeshRenderer object, and
 * Start fills 2048-entry sine/cosine tables and a fixed triangle index buffer. For each batch,
 * callers first call StartBillboards or StartBillboardsFast, which read the camera matrix only
 * while no quads are pending. They then add quads with AddBillboard or AddBillboardFast, and
 * LateUpdate uploads them and resets the count to zero. The Fast path copies one of 16 quads
 * precomputed at fixed angles.
 */
using UnityEngine;
using System.Collections.Generic;
using System;		
				
public class ParticleBillboardsCS : MonoBehaviour {
    /// <summary>
    /// Assigned to the renderer in Awake; its name also sets materialKind in Start.
    /// </summary>
    public Material billboardMaterial;
    // The name that the has internally, and that is shown in the MeshFilter
    public string meshName = "Billboard Mesh";
    public bool overrideRenderQueue = false;
    public int renderQueue;
    /// <summary>
    /// Sizes the vertex, UV and triangle arrays once in Start; changing it later does not resize
    /// them.
    /// </summary>
    public int maxNumBillboards = 5000;
    
    private GameObject myGameObject = null; // The gameobject that this script instantiates, containing the mesh that is the actual billboards
    private Mesh myMesh;
    private Vector3[] vertices;
    private Vector2[] uvCoords;
    private int[] triangles;
    private int numBillboards;
        
    private Matrix4x4 matWorld;
    
    
    /// <summary>
    /// Starts at int.MinValue so the first LateUpdate with the override enabled applies
    /// renderQueue.
    /// </summary>
    private int oldRenderQueue = int.MinValue;
        
    static float[] sinusTab2048 = null;
    private static float[] cosinTab2048;
    /// <summary>
    /// Sixteen precomputed angles times four corners.
    /// </summary>
    private Vector3[] precalculatedQuads;
    
    public GameObject GetBillboardGameObject() {
        return this.myGameObject;
    }
		
    // Called after the billboard class has been added
    public void Awake() {
				
	    // Code for destroying old billboard objects
	    Transform particleObject = transform;
	    List<Transform> toChange = new List<Transform>();
	    // Matching children are collected first and destroyed afterwards, so the child list is not
	    // changed while it is being enumerated.
	    foreach (Transform k in particleObject) {
	        if (k.gameObject.name == "billboards")
	        	toChange.Add(k);
	    }
				
	    foreach (Transform e in toChange) {
	        DestroyImmediate(e.gameObject);
	    }
				
	    // Create empty container object
	    GameObject container = new GameObject("billboards");
	    Transform containerTransform = container.transform;
	    containerTransform.parent = transform;
	
	    // Create billboard object with mesh filter and renderer
	    this.myGameObject = new GameObject();
	    this.myGameObject.name = meshName;
	    this.myGameObject.AddComponent(typeof(MeshFilter));
	    this.myGameObject.AddComponent(typeof(MeshRenderer));
	    this.myGameObject.transform.parent = containerTransform;
	    this.myGameObject.renderer.material = billboardMaterial;
	    // The same Mesh is kept in myMesh and rewritten by LateUpdate every frame.
	    this.myMesh = this.myGameObject.GetComponent<MeshFilter>().sharedMesh = new Mesh();
	    this.myMesh.Clear();
	    
	    // Position gameObject
	    this.myGameObject.transform.position = Vector3.zero;
	    this.myGameObject.transform.rotation = Quaternion.identity;
	
			precalculatedQuads = new Vector3[64];
    } //end Awake
    
		private int materialKind;
    /** Normal Start()-method */
    public virtual void Start() {
	    if(billboardMaterial.name.Equals("Erythrozyt")){
	    	materialKind = 0;
	    }else{
	    	materialKind = 1;
	    }
	    
			sinusTab2048 = new float[2048];
			cosinTab2048 = new float[2048];
	    
	    // Index i stands for i*pi/1024 radians, so 512 is pi/2, 1024 is pi and 2048 steps make a
	    // full turn.
	    float fx = (float)Math.PI/1024f;
		 	
	    for(int i = 2048 - 1; i >= 0; i--) {
		sinusTab2048[i] = Mathf.Sin(i*fx);
		cosinTab2048[i] = Mathf.Cos(i*fx);
	    }
	    
	    // Initialize mesh arrays
	    this.vertices = new Vector3[maxNumBillboards*4];
	    this.uvCoords = new Vector2[maxNumBillboards*4];
	    this.triangles = new int[maxNumBillboards*6];
	    this.numBillboards = 0;
	    // Generate triangles because they never change
		int numPoints = 0;
		int trianglesIdx = 0;
	    for(int i = 0; i < maxNumBillboards; i++) {
		// Corners are stored top-left, top-right, bottom-right, bottom-left, giving triangles
		// (0,1,3) and (3,1,2). For billboard 2, numPoints is 8, giving 8,9,11,11,9,10.
		this.triangles[trianglesIdx] = numPoints;
		this.triangles[trianglesIdx+1] = numPoints + 1;
		this.triangles[trianglesIdx+2] = numPoints + 3;
		this.triangles[trianglesIdx+3] = numPoints + 3;
		this.triangles[trianglesIdx+4] = numPoints + 1;
		this.triangles[trianglesIdx+5] = numPoints + 2;
		
		numPoints = numPoints + 4;
		trianglesIdx = trianglesIdx + 6;
	    }
    } //end Start

    public void StartBillboards() {
    	if (this.numBillboards == 0) 
	    	GetMatWorld();
    }

    private void GetMatWorld() {
		// MultiplyVector ignores translation, and for an unscaled camera the transposed rotation
		// is its inverse, so offsets in the camera's x/y plane become world directions. The
		// all-zero fallback collapses every corner onto the billboard position.
		if (Camera.main != null)
		    matWorld = Camera.main.transform.worldToLocalMatrix.transpose; // Requires camera to be tagged with MainCamera
		else if (Camera.current != null)
		    matWorld = Camera.current.transform.worldToLocalMatrix.transpose;
		else
		    matWorld = new Matrix4x4();
    }

    /** Adds a billboard given coordinates and dimensions. */
    public void AddBillboard (Billboard billboard, Vector2[] uVTemplates) {
	    
	    // The angle is in table steps (2048 per turn), truncated and wrapped by the mask: 2100.7
	    // becomes 2100 & 2047 = 52, and -1 becomes 2047.
	    int intAngle = (int)billboard.angle;
	    intAngle &= 2047;
	    float sin_Ry = sinusTab2048[intAngle], cos_Ry = cosinTab2048[intAngle];
	    // Calculate 4 points to make a quad, then transform these points taken
	    // into account the billboard's position and orientatio

	    float rx0 = -billboard.rotCenterX, ry0 = billboard.rotCenterY, rx2 = billboard.width + rx0, ry2 = ry0 - billboard.height;
	    // The offsets above are the top-left (rx0, ry0) and bottom-right (rx2, ry2) corners
	    // relative to the rotation centre. For width 2, height 1 and centre (1, 0.5), they are
	    // (-1, 0.5) and (1, -0.5), a quad centred on pos.
	    Vector3 midPos = billboard.pos;
	    // Callers must add at most maxNumBillboards quads between LateUpdate calls, since the
	    // arrays hold exactly that many.
	    int dstIdx = (this.numBillboards << 2);
	    // Each corner (x, y) is rotated to (x cos + y sin, y cos - x sin), turned into world
	    // directions and then offset by pos.
	    vertices[dstIdx + 0] = this.matWorld.MultiplyVector(new Vector3(rx0 * cos_Ry + ry0*sin_Ry, ry0*cos_Ry - rx0*sin_Ry, 0.0f)) + midPos;
	    vertices[dstIdx + 1] = this.matWorld.MultiplyVector(new Vector3(rx2 * cos_Ry + ry0*sin_Ry, ry0*cos_Ry - rx2*sin_Ry, 0.0f)) + midPos;
		vertices[dstIdx + 2] = this.matWorld.MultiplyVector(new Vector3(rx2 * cos_Ry + ry2*sin_Ry, ry2*cos_Ry - rx2*sin_Ry, 0.0f)) + midPos;		
		vertices[dstIdx + 3] = this.matWorld.MultiplyVector(new Vector3(rx0 * cos_Ry + ry2*sin_Ry, ry2*cos_Ry - rx0*sin_Ry, 0.0f)) + midPos;
	
	    // UV coordinates
	    int srcIdx = (billboard.billboardIndex << 2);
	    // uVTemplates holds four UVs per template; billboardIndex 3 reads entries 12 to 15.
	    uvCoords[dstIdx + 0] = uVTemplates[srcIdx + 0];
	    uvCoords[dstIdx + 1] = uVTemplates[srcIdx + 1];
	    uvCoords[dstIdx + 2] = uVTemplates[srcIdx + 2];
	    uvCoords[dstIdx + 3] = uVTemplates[srcIdx + 3];
	    this.numBillboards++;
    }
    
    public void StartBillboardsFast(float billboard_width, float billboard_height, float billboard_rotCenterX, float billboard_rotCenterY) {
		// The quad size is fixed here for the whole batch; AddBillboardFast ignores the
		// billboard's own width and height.
		if (this.numBillboards == 0) {
	    	GetMatWorld();
	    	// Calculate quads and store them to be added later
	    	int dstIdx = 0;
		    // Angles 0, 128, ..., 1920 are steps of pi/8, and quad k is stored at entries 4k to
		    // 4k+3.
		    for (int intAngle = 0; intAngle < 2048; intAngle += 128) {
			    float sin_Ry = sinusTab2048[intAngle], cos_Ry = cosinTab2048[intAngle];
			    // Calculate 4 points to make a quad, then transform these points taken
			    // into account the billboard's position and orientatio
			    float rx0 = -billboard_rotCenterX, ry0 = billboard_rotCenterY, rx2 = billboard_width + rx0, ry2 = ry0 - billboard_height;
			    precalculatedQuads[dstIdx + 0] = this.matWorld.MultiplyVector(new Vector3(rx0 * cos_Ry + ry0*sin_Ry, ry0*cos_Ry - rx0*sin_Ry, 0.0f));
			    precalculatedQuads[dstIdx + 1] = this.matWorld.MultiplyVector(new Vector3(rx2 * cos_Ry + ry0*sin_Ry, ry0*cos_Ry - rx2*sin_Ry, 0.0f));
				precalculatedQuads[dstIdx + 2] = this.matWorld.MultiplyVector(new Vector3(rx2 * cos_Ry + ry2*sin_Ry, ry2*cos_Ry - rx2*sin_Ry, 0.0f));		
				precalculatedQuads[dstIdx + 3] = this.matWorld.MultiplyVector(new Vector3(rx0 * cos_Ry + ry2*sin_Ry, ry2*cos_Ry - rx0*sin_Ry, 0.0f));
				dstIdx += 4;
		    }
		}
    }

    public void AddBillboardFast (Billboard billboard, Vector2[] uVTemplates) {
	    // angleIdx must be 0 to 15 to pick a precomputed quad; for example, 5 reads entries 20 to
	    // 23 (table angle 640).
	    int srcIdx = (billboard.angleIdx << 2);
	    Vector3 midPos = billboard.pos;
	    int dstIdx = (this.numBillboards << 2);
	    vertices[dstIdx + 0] = precalculatedQuads[srcIdx + 0] + midPos;
	    vertices[dstIdx + 1] = precalculatedQuads[srcIdx + 1] + midPos;
		vertices[dstIdx + 2] = precalculatedQuads[srcIdx + 2] + midPos;
		vertices[dstIdx + 3] = precalculatedQuads[srcIdx + 3] + midPos;
	    // UV coordinates
	    srcIdx = (billboard.billboardIndex << 2);
	    uvCoords[dstIdx + 0] = uVTemplates[srcIdx + 0];
	    uvCoords[dstIdx + 1] = uVTemplates[srcIdx + 1];
	    uvCoords[dstIdx + 2] = uVTemplates[srcIdx + 2];
	    uvCoords[dstIdx + 3] = uVTemplates[srcIdx + 3];
	    this.numBillboards++;
    }
    
    // Called when all billboards are added, to rebuild the mesh
    public void LateUpdate() {
	    // Only the first numBillboards*6 indices are uploaded, so vertex slots left over from
	    // earlier frames are not referenced.
	    int[] list = new int[this.numBillboards * 6];
	    System.Array.Copy(this.triangles,list, this.numBillboards * 6);
	    // Update mesh geometry
	    this.myMesh.vertices = this.vertices;
	    this.myMesh.uv = this.uvCoords;
	    this.myMesh.triangles = list;
	    // The vertices are placed at arbitrary world positions and the bounds are never
	    // recalculated, so huge bounds keep the mesh from being culled.
	    Bounds bounds = new Bounds(Vector3.zero, new Vector3(2e9f, 2e9f, 2e9f));
	    myMesh.bounds = bounds;
	    // Zeroing the count lets the next StartBillboards or StartBillboardsFast call refresh the
	    // camera matrix.
	    this.numBillboards = 0;
        // Writes only when the override is on and the value changed, because renderer.material
        // hands back the renderer's own material instance.
        if(overrideRenderQueue && this.renderQueue != oldRenderQueue) {
            oldRenderQueue = this.renderQueue;
            this.myGameObject.renderer.material.renderQueue = renderQueue;
        }
    }
		public Renderer[] fixTransparencies;
		
		int src, dst;
		int intAngle;
		float sin_Ry, cos_Ry;
		float width, height, rotCenterX, rotCenterY;
		float rx0, ry0, rx2, ry2;
		Vector3 midPos;	
}//end class
