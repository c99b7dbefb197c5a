/*
 * Builds a ball-and-stick molecule of 20 physics atoms and animates it. Awake instantiates one
 * atom per atomPositions entry, then reads jointIndices three at a time to create a line renderer
 * and a ConfigurableJoint for each bond. Update kicks a random atom at slider-dependent intervals,
 * pulls every atom toward its rest position, makes atoms kinematic while paused, and moves each
 * bond line onto its two atoms.
 */
using UnityEngine;

public class VitamineBuilder : MonoBehaviour {
    public GameObject atom;
    public GameObject joint;
    public GameObject doubleJoint;
    public Material[] materials;
    public GameObject[] atoms;
    private LineRenderer[] jointLines;
    private float actualTime;
    private Vector3[] atomPositions = new Vector3[]
    {
        new Vector3(-0.07239f, 0.02884f, 0.11107f),
        new Vector3(-0.20449f, 0.05144f, 0.10867f),
        new Vector3(-0.22969f, 0.11184f, -0.02273f),
        new Vector3(-0.01059f, 0.07644f, -0.01913f),
        new Vector3(0.06341001f, -0.03226f, -0.09603f),
        new Vector3(0.18251f, -0.09096f, -0.02253f),
        new Vector3(0.05831f, 0.16124f, 0.00317f),
        new Vector3(-0.00659f, -0.11396f, -0.12533f),
        new Vector3(0.15221f, -0.16206f, 0.05737f),
        new Vector3(0.24801f, -0.01196f, 0.02047f),
        new Vector3(0.08661f, 0.01994f, 0.21747f),
        new Vector3(-0.38249f, 0.06744f, 0.16367f),
        new Vector3(0.33221f, -0.20826f, -0.07243001f),
        new Vector3(0.17311f, -0.03986f, -0.25543f),
        new Vector3(-0.30059f, 0.03084f, 0.20137f),
        new Vector3(-0.00149f, -0.02086f, 0.21517f),
        new Vector3(-0.11789f, 0.12674f, -0.09843f),
        new Vector3(-0.34319f, 0.14494f, -0.05493f),
        new Vector3(0.11331f, 0.02394f, -0.21523f),
        new Vector3(0.25971f, -0.16346f, -0.11623f)
    };
    /// <summary>
    /// Indexes materials and scales per atom, in the same order as atomPositions: 6 of type 0, 8 of
    /// type 1 and 6 of type 2.
    /// </summary>
    private int[] atomTypes = new int[]
    {
        0, 0, 0, 0, 0, 0, //Carbono
        1, 1, 1, 1, 1, 1, 1, 1, //Hidrogeno
        2, 2, 2, 2, 2, 2 //Oxygeno
    };
    /// <summary>
    /// One bond per triple (kind, atom a, atom b): kind 0 uses the joint prefab and any other value
    /// uses doubleJoint. The 60 entries give 20 bonds; for example, the first triple 1,0,1 is a
    /// double bond between atoms 0 and 1.
    /// </summary>
    private int[] jointIndices = new int[]
    {
        1, 0, 1, 0,
        0, 3, 0, 0,
        15, 0, 1, 2,
        0, 1, 14, 0,
        2, 16, 1, 2,
        17, 0, 3, 16,
        0, 3, 4, 0,
        3, 6, 0, 4,
        5, 0, 4, 18,
        0, 4, 7, 0,
        5, 19, 0, 5,
        8, 0, 5, 9,
        0, 10, 15, 0,
        11, 14, 0, 12,
        19, 0, 13, 18
    };
    /// <summary>
    /// Type 1 atoms are half size; the final scale is 0.1 times this.
    /// </summary>
    private float[] scales = new float[] { 1, 0.5f, 1 };

    public void Awake () {
        atoms = new GameObject[atomPositions.Length];
        for (int i = 0; i < atomPositions.Length; i++)
        {
            // The atom prefab needs a Rigidbody, since the joints and Update use go.rigidbody.
            GameObject go = Instantiate(atom, atomPositions[i], Quaternion.identity) as GameObject;
            go.renderer.material = materials[atomTypes[i]];
            go.transform.localScale = Vector3.one*scales[atomTypes[i]]*0.1f;
            go.transform.parent = transform;
            atoms[i] = go;
        }
        jointLines = new LineRenderer[jointIndices.Length/3];
        for (int i = 0; i < jointIndices.Length/3; i++)
        {
            GameObject go = Instantiate(jointIndices[i*3] == 0?joint:doubleJoint, Vector3.zero, Quaternion.identity) as GameObject;
            go.transform.parent = transform;
            jointLines[i] = go.GetComponent<LineRenderer>();
            // Double bonds are drawn twice as wide.
            if (jointIndices[i * 3] == 0)
            {
                jointLines[i].SetWidth(0.03f, 0.03f);
            }
            else
            {
                jointLines[i].SetWidth(0.06f, 0.06f);
            }
            // The joint sits on atom a and links to atom b's body, limiting their drift to 0.02
            // with spring 100.
            ConfigurableJoint cj = atoms[jointIndices[i*3+1]].AddComponent<ConfigurableJoint>();
            cj.anchor = Vector3.zero;
            cj.connectedBody = atoms[jointIndices[i * 3 + 2]].rigidbody;
            cj.xMotion = ConfigurableJointMotion.Limited;
            cj.yMotion = ConfigurableJointMotion.Limited;
            cj.zMotion = ConfigurableJointMotion.Limited;
            SoftJointLimit limit = new SoftJointLimit();
            limit.limit = 0.02f;
            limit.spring = 100;
            cj.linearLimit = limit;
        }
        // The atoms are already children, so they turn with the molecule.
        transform.eulerAngles = new Vector3(350, 43, 160);
    }

    public void Update () {
        actualTime+=Time.deltaTime;
        // The kick interval shrinks from 4 s at slider 0 to 1 s at slider 1 (2.5 s at 0.5). Each
        // impulse component is random in [-1,1] times the slider, so at slider 0 the kick has no
        // force.
        if (actualTime > Mathf.Lerp(4,1,TutorialSceneAnimation.sliderValue)) {
            actualTime = 0;
            atoms[Random.Range(0,atoms.Length)].rigidbody.AddForce(new Vector3(Random.value*2-1, Random.value*2-1, Random.value*2-1)*Tutorial.instance.slider.sliderValue, ForceMode.Impulse);
        }
        for (int i = 0; i < atoms.Length; i++)
        {
            // While paused, physics stops moving the atoms. Otherwise each atom is pushed with a
            // force proportional to its offset from its rest position in atomPositions.
            atoms[i].rigidbody.isKinematic = GlobalControl.isPaused;
            atoms[i].rigidbody.AddForce(atoms[i].transform.TransformDirection(atomPositions[i] - atoms[i].transform.localPosition));
        }
        // Lines are repositioned from the atoms' current transforms after the forces are applied.
        for (int i = 0; i < jointLines.Length; i++)
        {
            LineRenderer line = jointLines[i];
            line.SetPosition(0, atoms[jointIndices[i*3+1]].transform.position);
            line.SetPosition(1, atoms[jointIndices[i*3+2]].transform.position);
        }
	}
}
