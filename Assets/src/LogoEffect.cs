/*
 * Deforms a logo mesh each frame. LogoEffect merges the meshes of its children into one mesh in
 * Awake and wraps each vertex in a LogoEffectVert that keeps its original position, magnitude and
 * angle. Update asks every wrapper for a new position using the effect chosen by SetEffect and
 * writes the array back to the mesh. Both effects blend between the original and the displaced
 * position by the static effectStrength, which Update copies from the inspector field strength.
 */
using UnityEngine;

public class LogoEffectVert
{
    public float actualRadius;
    public float actualRad;
    public Vector3 actualPos;

    public float origRadius;
    public float origRad;
    public Vector3 origPos;

    public Vector3 center;

    private float i0, i1;

    public LogoEffectVert(Vector3 origPos, Vector3 center)
    {
        this.origPos = origPos;
        this.actualPos = new Vector3(origPos.x, origPos.y, origPos.z);
        this.origRadius = this.actualRadius = Vector3.Magnitude(origPos);
        this.origRad = this.actualRad = GeometrySupplier.VectorToRadian(origPos);
    }

    /// <summary>
    /// Shifts the vertex's angle by two eased sine terms and its distance by up to 0.5. The phases
    /// depend on origRadius, so vertices at different distances move out of step.
    /// </summary>
    public Vector3 Update1()
    {
        i0 = TransitionCS.Calc(TransitionCS.TYPES.back, 0, (Mathf.Sin(TutorialSceneAnimation.time + origRadius * 0.1f) + 1) * 0.5f);
        i1 = TransitionCS.Calc(TransitionCS.TYPES.cubic, 1, (Mathf.Sin(TutorialSceneAnimation.time * 0.7f + origRadius * 0.05f) + 1) * 0.5f);
        actualRad = origRad + (i0 * 2 - 1) + (i1 * 2 - 1);
        actualRadius = origRadius + Mathf.Sin(actualPos.y + TutorialSceneAnimation.time) * 0.5f;
        actualPos.z = origPos.z;
        GeometrySupplier.RadianToVector(ref actualPos, actualRad, actualRadius);
        // effectStrength 0 keeps the original position, 1 gives the full displacement, and 0.5
        // lands halfway.
        return Vector3.Lerp(origPos, actualPos, LogoEffect.effectStrength);
    }

    /// <summary>
    /// Waves the vertex: i1 is a wave along y of at most 0.25 that lowers y and pushes z, and i0
    /// adds a z offset that grows with x times y.
    /// </summary>
    public Vector3 Update2()
    {
        i0 = origPos.x * origPos.y * Mathf.Sin(TutorialSceneAnimation.time + origRadius) * 0.15f;
        i1 = Mathf.Sin(origPos.y * Mathf.Sin(TutorialSceneAnimation.time * 0.3f) * 2 + TutorialSceneAnimation.time * 5) * 0.25f;
        actualPos = new Vector3(origPos.x, origPos.y - i1, origPos.z + i0 + i1);
        return Vector3.Lerp(origPos, actualPos, LogoEffect.effectStrength);
    }
}
public class LogoEffect : MonoBehaviour
{
    public static float effectStrength = 0.5f;

    public Material mat1, mat2;
    public float strength = 0.5f;

    public static LogoEffect instance;

    private Mesh mesh;
    private Vector3[] meshVerts;
    public int vertCount;
    private LogoEffectVert[] vertInstances;
    public int effectIndex = 0;

    public void Awake()
    {
        instance = this;
        MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();
        CombineInstance[] combine = new CombineInstance[meshFilters.Length];
        int i = 0;
        while (i < meshFilters.Length)
        {
            combine[i].mesh = meshFilters[i].sharedMesh;
            combine[i].transform = meshFilters[i].transform.localToWorldMatrix;
            // GetComponentsInChildren also returns this object's own filter, so this loop
            // deactivates this object too; it is reactivated after the merge.
            meshFilters[i].gameObject.SetActive(false);
            i++;
        }
        transform.GetComponent<MeshFilter>().mesh = new Mesh();
        transform.GetComponent<MeshFilter>().mesh.CombineMeshes(combine);
        transform.gameObject.SetActive(true);

        renderer.material = mat1;

        mesh = GetComponent<MeshFilter>().mesh;
        // The vertex array is cached once and written back whole each frame, and the wrappers are
        // built from the merged vertices in the same order.
        meshVerts = mesh.vertices;
        vertCount = mesh.vertexCount;

        vertInstances = new LogoEffectVert[vertCount];
        for (i = 0; i < vertCount; i++)
        {
            vertInstances[i] = new LogoEffectVert(meshVerts[i], transform.position);
        }
    }

    public void SetEffect(int index)
    {
        // Any other index leaves the effect and material unchanged.
        switch (index)
        {
            case 0: this.effectIndex = 0; renderer.material = mat1; break;
            case 1: this.effectIndex = 1; renderer.material = mat2; break;
        }
    }

    public void Update()
    {
        // The copy runs before the pause check, so the static value follows the inspector even
        // while paused.
        effectStrength = strength;
        if (GlobalControl.isPaused)
        {
            return;
        }
        switch (effectIndex)
        {
            case 0:
                for (int i = 0; i < vertCount; i++)
                {
                    meshVerts[i] = vertInstances[i].Update1();
                }
                break;
            case 1:
                for (int i = 0; i < vertCount; i++)
                {
                    meshVerts[i] = vertInstances[i].Update2();
                }
                break;

        }
        mesh.vertices = meshVerts;
    }

}
