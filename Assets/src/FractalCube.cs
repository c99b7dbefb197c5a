/*
 * Grows a cube fractal out of clones of its own game object and animates it. The scene's cube
 * still finds isBase true in Start and calls Init(0). Init clones the object into six children and
 * recurses: deeper nodes get five children, and nodes at maxDepth get none. Each frame every node
 * with children places them on its faces, scales them by the shared ratio and spins them. The root
 * alone tilts the whole tree, advances the shared time and sets rotationSpeed from the slider.
 */
using UnityEngine;

public class FractalCube : MonoBehaviour
{
    /// <summary>
    /// With 6 the deepest level holds 6 * 5^5 = 18750 leaf cubes, so each extra level multiplies
    /// the object count by about five.
    /// </summary>
    public static int maxDepth = 6;

    private Transform[] children;
    private int currentDepth;
    private bool isBase = true;
    private Vector3 baseRot = Vector3.zero;

    public static float ratio = 0.3f;
    public static float rotationSpeed = 1.0f;
    private float deg = 0;
    private static float time = 0;

    public void Start()
    {
        if (isBase)
        {
            Init(0);
        }
    }

    public void Init(int depth)
    {
        if (depth > 0)
        {
            isBase = false;
        }

        currentDepth = depth;
        if (depth < maxDepth)
        {
            // A child never gets a cube on the face toward its parent, so only the root fills all
            // six faces.
            children = new Transform[isBase ? 6 : 5];
            // All clones are made before any is parented; a clone made after an earlier one was
            // parented would copy that child along with it.
            for (int i = 0; i < children.Length; i++)
            {
                children[i] = (Instantiate(gameObject) as GameObject).transform;
            }

            for (int i = 0; i < children.Length; i++)
            {
                children[i].parent = transform;
            }

            // Init runs at once, before the clone's Start, so isBase is already false there and
            // the clone does not build a second tree.
            for (int i = 0; i < children.Length; i++)
            {
                children[i].GetComponent<FractalCube>().Init(currentDepth + 1);
            }
            // Turning each side child 90 degrees points its local up outward, and its own children
            // follow that frame.
            children[1].localEulerAngles = Vector3.forward * 90;
            children[2].localEulerAngles = Vector3.back * 90;
            children[3].localEulerAngles = Vector3.right * 90;
            children[4].localEulerAngles = Vector3.left * 90;
            if (isBase)
            {
                children[5].localEulerAngles = Vector3.left * 180;
            }
        }
    }

    public void Update()
    {
        if (GlobalControl.isPaused)
        {
            return;
        }
        if (children != null)
        {
            ratio = Mathf.Lerp(0.5f, 0.5f, (Mathf.Sin(time) * 0.5f + 0.5f));

            // With ratio 0.5, pad is 0.75: the parent's half size 0.5 plus the child's half size
            // 0.25, so faces touch.
            float pad = 0.5f + 0.5f * ratio;
            deg += rotationSpeed * Time.deltaTime;
            children[0].localPosition = Vector3.up * pad;
            children[1].localPosition = Vector3.left * pad;
            children[2].localPosition = Vector3.right * pad;
            children[3].localPosition = Vector3.forward * pad;
            children[4].localPosition = Vector3.back * pad;
            if (isBase)
            {
                children[5].localPosition = Vector3.down * pad;

                // The root tilts up to 100 degrees about x and y on slightly different periods.
                baseRot.x = Mathf.Sin(time) * 100;
                baseRot.y = Mathf.Cos(time * 0.9f) * 100;
                transform.eulerAngles = baseRot;

                // time is static and only the root advances it, so every node reads the same
                // clock.
                time += Time.deltaTime;
            }

            for (int i = 0; i < children.Length; i++)
            {
                children[i].localScale = Vector3.one * ratio;
            }

            children[0].RotateAroundLocal(Vector3.up, rotationSpeed * Time.deltaTime);
            children[1].RotateAroundLocal(Vector3.left, rotationSpeed * Time.deltaTime);
            children[2].RotateAroundLocal(Vector3.right, rotationSpeed * Time.deltaTime);
            children[3].RotateAroundLocal(Vector3.forward, rotationSpeed * Time.deltaTime);
            children[4].RotateAroundLocal(Vector3.back, rotationSpeed * Time.deltaTime);
            if (isBase)
            {
                children[5].RotateAroundLocal(Vector3.down, rotationSpeed * Time.deltaTime);
                // Slider values 0 to 1 map to a spin of 0.5 to 3, and since the speed is static
                // every node uses it.
                rotationSpeed = Mathf.Lerp(0.5f, 3f, Tutorial.instance.slider.sliderValue);
            }
        }
    }
}
