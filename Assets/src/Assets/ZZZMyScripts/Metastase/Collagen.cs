/*
 * Wraps one deformable mesh object and its Mega noise, modifier, point cache, renderer and
 * collider so a scene can reset it, drive its point cache time and run a frame-by-frame collapse.
 * The constructor caches the components once. Reset returns the material and modifiers to a hidden
 * starting state and arms the collapse at PRE_DELAY. Collapse is then called once per frame and
 * walks the COLLAPSE_STATES sequence: it ramps noise up, holds it, then ramps noise and the
 * selected fade property down to zero and hides the object. fadeNum chooses which material float
 * each fade read and write touches.
 */
using UnityEngine;

public class Collagen
{
    public GameObject gameObject;
    public Renderer renderer;
    public Material material;
    public MeshCollider collider;
    public MegaNoise noise;
    public MegaModifyObject modifyObject;
    public MegaPointCache pointCache;
    public float timeScale = 1.0f;
    public float collapsePreDelay = 0.0f;
    private MeshFilter meshFilter;
    public COLLAPSE_STATES state;
    /// <summary>
    /// These two set the peak of the deform ramp, which is noiseMaxStrength times
    /// noiseMaxStrengthMultiplier, e.g. 0.005 × 5 = 0.025 per axis.
    /// </summary>
    private float noiseFreq = 5.0f;
    private float noiseMaxStrength = 0.005f;
    public float noiseMaxStrengthMultiplier = 1.0f;
    /// <summary>
    /// Starts at 0, so the first SetPointCacheTime call rebuilds the collider; after that it counts
    /// down from 20 and rebuilds on every 21st call.
    /// </summary>
    private int colliderUpdateInFrames;

    public int fadeNum = 1; // 1=_fade, 2=_fade2

    // animation:
    private float deformTime;      // 0.0 - 1.0
    private float collapseTime;    // 0.0 - 1.0
    private float noiseStrength;
    /// <summary>
    /// Fade value captured as the collapse begins; the collapse scales it linearly down to zero.
    /// </summary>
    private float collapseStartFade;

    // Konstruktor
    public Collagen(GameObject gameObject)
    {
        this.gameObject = gameObject;

        modifyObject = gameObject.GetComponent<MegaModifyObject>();
        pointCache = gameObject.GetComponent<MegaPointCache>();
        noise = gameObject.GetComponent<MegaNoise>();

        renderer = gameObject.renderer;
        // renderer.material gives this renderer its own material instance, so fade, blend and
        // tiling changes stay on this object.
        material = renderer.material;
        collider = gameObject.GetComponent<MeshCollider>();
        collapsePreDelay = 0.0f;

        meshFilter = gameObject.GetComponent<MeshFilter>();

        // With a point cache, its inspector speed becomes the factor SetPointCacheTime multiplies
        // incoming times by; otherwise timeScale stays 1.
        if (pointCache)
        {
            timeScale = pointCache.speed;
        }
    }

    /// <summary>
    /// Hides the object with fade, blend and cutoff at zero. It turns off point cache
    /// self-animation so time moves only through SetPointCacheTime, then zeroes and disables the
    /// noise and puts the collapse back at PRE_DELAY. With collapsePreDelay at 0, the first
    /// Collapse call moves straight on. modifyObject and noise are used without checks here, so the
    /// object needs both components.
    /// </summary>
    public void Reset()
    {
        if (pointCache)
        {
            pointCache.animated = false;
            pointCache.time = 0.0f;
        }

        // A fadeNum other than 1 or 2 leaves both fade properties untouched.
        switch (fadeNum)
        {
            case 1:
                material.SetFloat("_fade", 0.0f);
                break;
            case 2:
                material.SetFloat("_fade2", 0.0f);
                break;
        }
        material.SetFloat("_blend", 0.0f);
        material.SetFloat("_Cutoff", 0.0f);
        DeActivateRenderer();
        modifyObject.enabled = true;
        noise.Strength = Vector3.zero;
        noise.ModEnabled = false;
        collapsePreDelay = 0.0f;
        state = COLLAPSE_STATES.PRE_DELAY;
    }

    public void SetFade(float fade)
    {
        switch (fadeNum)
        {
            case 1:
                material.SetFloat("_fade", fade);
                break;
            case 2:
                material.SetFloat("_fade2", fade);
                break;
        }
    }

    public void SetTiling(float tiling)
    {
        material.SetTextureScale("_MainTex", new Vector2(tiling, tiling));
        material.SetTextureScale("_BumpMap", new Vector2(tiling, tiling));
        // The dissolve texture repeats twice as often as the main and bump maps, e.g. tiling 1.5
        // gives 3.
        material.SetTextureScale("_DisolveTex", new Vector2(tiling*2, tiling*2));
    }

    public void SetPointCacheTime(float time)
    {
        if (pointCache)
        {
            // Example: time 2 with a point cache speed of 0.5 sets the cache to 1.
            pointCache.time = time*timeScale;
        }
        if (collider)
        {
            // Post-decrement compares the old value, so a counter of 0 fires and is reset to 20,
            // and the calls that see 20 down to 1 are skipped.
            if (colliderUpdateInFrames-- == 0)
            {
                colliderUpdateInFrames = 20;
                // Clearing sharedMesh before assigning it again makes the MeshCollider rebuild
                // from the currently deformed mesh.
                collider.sharedMesh = null;
                collider.sharedMesh = meshFilter.sharedMesh;
            }
        }
    }

    public void ActivateNoise()
    {
        noise.ModEnabled = true;
    }

    public void DeactivateNoise()
    {
        noise.ModEnabled = false;
    }

    public void SetPause(bool pause)
    {
        noise.Animate = !pause;
    }

    // Renderer an/ausschalten
    public void ActivateRenderer()
    {
        // Renderer and collider are toggled together, so hidden collagen also stops colliding.
        renderer.enabled = true;
        if (collider)
        {
            collider.enabled = true;
        }
    }
    public void DeActivateRenderer()
    {
        renderer.enabled = false;
        if (collider)
        {
            collider.enabled = false;
        }
    }

    public void ActivateModifier()
    {
        modifyObject.enabled = true;
    }
    public void DeActivateModifier()
    {
        modifyObject.enabled = false;
    }

    public void SetNoiseStrength(float strength)
    {
        if (noise)
        {
            noise.Strength = new Vector3(strength, strength, strength);
        }
    }

    /**
     * @return true => collapse is ready
     */
    public bool Collapse()
    {
        // Advances one step per call using Time.deltaTime, so it expects one call per frame. It
        // returns true only from a call made while already in LEERLAUF, so the call that finishes
        // the collapse still returns false.
        switch (state)
        {
            case COLLAPSE_STATES.PRE_DELAY:
                collapsePreDelay -= Time.deltaTime;
                if (collapsePreDelay <= 0.0f)
                {
                    // After Reset, collapsePreDelay is 0, so this wait lasts a single frame.
                    state = COLLAPSE_STATES.NOISE_START;
                }
                break;

            case COLLAPSE_STATES.NOISE_START:
                // NOISE_START takes one frame to enable the modifier and animated, non-fractal
                // noise at zero strength before the deform ramp.
                modifyObject.enabled = true;
                noise.ModEnabled = true;
                noise.Animate = true;
                noise.Strength = Vector3.zero;
                noise.Fractal = false;
                state = COLLAPSE_STATES.DEFORM;
                deformTime = 0.0f;
                break;

            case COLLAPSE_STATES.DEFORM:
                // At half of deltaTime per frame, deformTime reaches 1 after about two seconds.
                deformTime += Time.deltaTime * 0.5f;
                if (deformTime >= 1.0f)
                {
                    deformTime = 1.0f;
                    state = COLLAPSE_STATES.DELAY_FOR_COLLAPSE;
                    // Full noise is held for half a second before the collapse starts.
                    collapsePreDelay = 0.5f;
                    collapseTime = 0.0f;

                    switch (fadeNum)
                    {
                        case 1:
                            collapseStartFade = renderer.material.GetFloat("_fade");
                            break;
                        case 2:
                            collapseStartFade = renderer.material.GetFloat("_fade2");
                            break;
                    }
                }
                // This also runs on the clamping frame, so the strength lands exactly on the peak.
                noiseStrength = deformTime * noiseMaxStrength * noiseMaxStrengthMultiplier;
                noise.Strength = new Vector3(noiseStrength, noiseStrength, noiseStrength);
                noise.Freq = noiseFreq;
                break;


            case COLLAPSE_STATES.DELAY_FOR_COLLAPSE:
                if (collapsePreDelay > 0.0f)
                {
                    collapsePreDelay -= Time.deltaTime;
                }
                else
                {
                    // The fade is read again on leaving the delay, and this value is the one the
                    // collapse scales down.
                    state = COLLAPSE_STATES.COLLAPSE;

                    switch (fadeNum)
                    {
                        case 1:
                            collapseStartFade = renderer.material.GetFloat("_fade");
                            break;
                        case 2:
                            collapseStartFade = renderer.material.GetFloat("_fade2");
                            break;
                    }
                }
                break;


            case COLLAPSE_STATES.COLLAPSE:
                // At 0.08 per second the collapse takes about 12.5 seconds; at collapseTime 0.5
                // the noise is half its peak and the fade is half of collapseStartFade.
                collapseTime += Time.deltaTime * 0.08f;
                if (collapseTime >= 1.0f)
                {
                    collapseTime = 1.0f;
                    state = COLLAPSE_STATES.LEERLAUF;
                    noise.ModEnabled = false;
                    // The strength and fade writes below still run on this final frame with
                    // collapseTime 1, so both end at zero.
                    DeActivateRenderer();
                }
                noiseStrength = (1.0f - collapseTime) * noiseMaxStrength * noiseMaxStrengthMultiplier;
                noise.Strength = new Vector3(noiseStrength, noiseStrength, noiseStrength);
                switch (fadeNum)
                {
                    case 1:
                        renderer.material.SetFloat("_fade", (1.0f - collapseTime) * collapseStartFade);
                        break;
                    case 2:
                        renderer.material.SetFloat("_fade2", (1.0f - collapseTime) * collapseStartFade);
                        break;
                }
                break;

            case COLLAPSE_STATES.LEERLAUF:
                return true;
        }
        return false;
    }


    /// <summary>
    /// States run in declaration order from PRE_DELAY; LEERLAUF is the end state, and Reset leaves
    /// it.
    /// </summary>
    public enum COLLAPSE_STATES
    {
        PRE_DELAY,
        NOISE_START,
        DEFORM,
        DELAY_FOR_COLLAPSE,
        COLLAPSE,
        LEERLAUF
    }
}
