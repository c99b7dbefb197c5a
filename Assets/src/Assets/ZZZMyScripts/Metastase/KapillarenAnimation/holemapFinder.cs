/*
 * Copies the inspector tiling, hole map offset and hole map scale to this object's material every
 * frame, so edits show at once.
 */
using UnityEngine;

public class holemapFinder : MonoBehaviour
{
    public Vector2 mainTiling;
    public Vector2 offset;
    public Vector2 scale;

    private void Update()
    {
        renderer.material.SetTextureScale("_MainTex", mainTiling);
        renderer.material.SetTextureScale("_BumpMap", mainTiling);
        renderer.material.SetTextureOffset("_HoleMap", offset);
        renderer.material.SetTextureScale("_HoleMap", scale);
    }
}
